using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	/// <summary>
	/// A text box that holds a double within Minimum..Maximum. Typed text that is empty, not a
	/// number or out of range is not taken: Value and the linked variable keep their last value.
	/// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.TextBox))]
	public class Double_Box : System.Windows.Forms.TextBox
	{
		private System.ComponentModel.Container components = null;

		internal Dialog Dlg = null;
		internal bool autoRefresh;
unsafe internal double* pValue = null;

		private double val = 0;
		private double minimum = double.MinValue;
		private double maximum = double.MaxValue;
		private bool persists = false;

		public Double_Box()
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
			this.TextChanged += new System.EventHandler(this.ControlTextChanged);
		}

		private void ControlTextChanged(object sender, System.EventArgs e)
		{
			double d;
			if (double.TryParse(Text, out d) && d >= minimum && d <= maximum)
			{
				val = d;
				Link();
			}
		}

		private unsafe void Link()
		{
			if ((int) pValue != 0)
			{
				*pValue = val;
				Dlg.RefreshDouble(pValue);
			}
		}

		[Category("Data"), Description("The current double value."), DefaultValue(0.0)]
		public double Value
		{
			get { return val; }

			set {
				// Values are clamped to Minimum..Maximum, like Double_UpDown.Value.
				if (value > maximum) val = maximum;
				else if (value < minimum) val = minimum;
				else val = value;
				// "R" round-trips, so the text read back gives the same double.
				Text = val.ToString("R");
			}
		}

		// As in the WinForms controls, a bound set past the other one moves the other one with it.
		[Category("Data"), Description("The upper limit for permitted values."), DefaultValue(double.MaxValue)]
		public double Maximum
		{
			get { return maximum; }
			set { maximum = value; if (minimum > value) minimum = value; }
		}

		[Category("Data"), Description("The lower limit for permitted values."), DefaultValue(double.MinValue)]
		public double Minimum
		{
			get { return minimum; }
			set { minimum = value; if (maximum < value) maximum = value; }
		}

		internal void RegistryTransfer(bool load)
		{
			if (! persists) return;
			// The text is stored, as Double_UpDown does; loading it goes through the same checks as
			// typed text.
			string s = Text;

			if (load)
			{
				Dlg.RegistryItemTransfer(Name, ref s, load);
				Text = s;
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
