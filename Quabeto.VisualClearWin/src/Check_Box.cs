/*
 * Mirrors a CheckBox's state into a linked native integer, 1 when checked and 0 when not, on every
 * CheckedChanged. When Persists is set, it can also save or load that state under its own Name
 * through the owning Dialog.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	[ToolboxBitmap(typeof(CheckBox))]
	public class Check_Box : System.Windows.Forms.CheckBox
	{
		/// <summary>
		/// Null until linked. While null, checking changes nothing in native memory.
		/// </summary>
		internal unsafe int* pValue;
		internal Dialog Dlg = null;
		internal bool autoRefresh;
		private System.ComponentModel.Container components = null;
		private bool persists = false;

		public Check_Box()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs on each CheckedChanged. When linked, it writes the new state and then calls the
		/// dialog's RefreshInteger on the same address, so Dlg must be set whenever pValue is.
		/// </summary>
		unsafe private void Link()
		{
			if (pValue != null)
			{
				*pValue = Checked?1:0;
				Dlg.RefreshInteger(pValue);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.CheckedChanged += new System.EventHandler(this.ControlCheckedChanged);
		}

		internal void RegistryTransfer(bool load)
		{
			if(!persists) return;

			// On load, any non-zero value checks the box.
			int i = Checked?1:0;

			if (load)
			{
				Dlg.RegistryItemTransfer(this.Name, ref i, load);
				Checked = (i==0)?false:true;
			}
			else
				Dlg.RegistryItemTransfer(this.Name, ref i, load);
		}

		[Category("Data")]
		[Description("Set to true to save and load dynamic data using the Registry.")]
		[DefaultValue(false)]
		public bool Persists
		{
			get { return persists; }
			set { persists = value; }
		}

		private void ControlCheckedChanged(object sender, System.EventArgs e)
		{
			Link();
		}
	}
}
