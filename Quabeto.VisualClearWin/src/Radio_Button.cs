using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Quabeto.VisualClearWin
{
	[ToolboxBitmap(typeof(RadioButton))]
	public class Radio_Button : System.Windows.Forms.RadioButton
	{
		/// <summary>
		/// Null until linked. While null, checking changes nothing in native memory.
		/// </summary>
		internal unsafe int* pValue;
		internal Dialog Dlg = null;
		internal bool autoRefresh;
		private System.ComponentModel.Container components = null;
		private bool persists = false;

		public Radio_Button()
		{
			InitializeComponent();
		}

		/////////////////////////////////////////////////////
		/// <summary> Internal - 
		/// performs the two directional link
		/// </summary>
		/// 

		unsafe private void Link()
		{
			///////////////////////////////////////////
			// check pValue
			///////////////////////////////////////////
			// Dlg must be set whenever pValue is non-null, because RefreshInteger is called on it.
			if(pValue != null)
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
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.CheckedChanged += new System.EventHandler(this.ControlCheckedChanged);
		}
		#endregion

		/// <summary>
		/// Call in Dialog Constructor for OnInitDialog()
		/// </summary>
		/// 
		internal void RegistryTransfer(bool load)
		{
			// Without Persists, nothing is read from or written to the registry.
			if(!persists) return;

			// Pre-filled with the current state, so a save writes it. On load, any non-zero value
			// checks the button.
			int i = Checked?1:0;

			if (load)
			{
				Dlg.RegistryItemTransfer(this.Name, ref i, load);
				Checked = (i==0)?false:true;
			}
			else
				Dlg.RegistryItemTransfer(this.Name, ref i, load);
		}

		/////////////////////////////////////////////////////////////////////////
		// Public Properties represent those associated with the system
		/////////////////////////////////////////////////////////////////////////

		#region Public properties associated on registry = 

		[Category("Data")]
		[Description("Set to true to save and load dynamic data using the Registry.")]
		[DefaultValue(false)]
		public bool Persists
		{
			get
			{
				return persists;
			}
			set
			{
				persists = value;
			}
		}
		#endregion

		private void ControlCheckedChanged(object sender, System.EventArgs e)
		{	
			// Also fires when the button is unchecked because another in its group was selected,
			// so 0 is written too.
			Link();
		}


	}
}
