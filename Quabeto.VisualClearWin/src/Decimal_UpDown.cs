/*
 * Copies every new Value of a NumericUpDown into a linked int, a linked double, or both, and tells
 * the Dialog after each write. With Persists set, it saves Value as a string under its Name and
 * parses it back on load.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	/// <summary>
	/// A NumericUpDown that may be linked to an integer (pIntValue) or to a double (pValue).
	/// </summary>
	[ToolboxBitmap(typeof(NumericUpDown))]
	public class Decimal_UpDown : System.Windows.Forms.NumericUpDown
	{
		private System.ComponentModel.Container components = null;

		internal Dialog Dlg = null;
		internal bool autoRefresh;
unsafe internal double* pValue = null;
unsafe internal int* pIntValue = null;

		private bool persists = false;

		public Decimal_UpDown()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
				    components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.ValueChanged += new System.EventHandler(this.ControlValueChanged);
		}

		private void ControlValueChanged(object sender, System.EventArgs e)
		{
			Link();
		}

		private unsafe void Link()
		{
			if (pIntValue != null)
			{
				*pIntValue = (int)Value;
				Dlg.RefreshInteger(pIntValue);
			}
			if (pValue != null)
			{
				*pValue = (double)Value;
				Dlg.RefreshDouble(pValue);
			}
		}

		internal void RegistryTransfer(bool load)
		{
			if (! persists) return;
			string s = Value.ToString();

			if (load)
			{
				Dlg.RegistryItemTransfer(Name, ref s, load);
				// decimal.Parse reads with the current culture, as ToString wrote it; a string
				// that does not parse, or a value outside Minimum and Maximum, makes this throw.
				Value = decimal.Parse(s);
			}
			else Dlg.RegistryItemTransfer(Name, ref s, load);
		}

		[Category("Data"),  Description("Set to true to save and load dynamic data using the Registry."), DefaultValue(false)]
		public bool Persists
		{
			get { return persists; }
			set { persists = value; }
		}
	}
}
