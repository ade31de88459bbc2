using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	/// <summary>
	/// A text box that holds an integer within Minimum..Maximum. Typed text that is empty, not a
	/// number or out of range is not taken: Value and the linked variable keep their last value.
	/// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.TextBox))]
	public class Int32_Box : System.Windows.Forms.TextBox
	{
		private System.ComponentModel.Container components = null;

		internal Dialog Dlg = null;
		internal bool autoRefresh;
unsafe internal int* pValue = null;

		private int val = 0;
		private int minimum = int.MinValue;
		private int maximum = int.MaxValue;
		private bool persists = false;

		public Int32_Box()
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
			int i;
			if (int.TryParse(Text, out i) && i >= minimum && i <= maximum)
			{
				val = i;
				Link();
			}
		}

		private unsafe void Link()
		{
			if ((int) pValue != 0)
			{
				*pValue = val;
				Dlg.RefreshInteger(pValue);
			}
		}

		[Category("Data"), Description("The current integer value."), DefaultValue(0)]
		public int Value
		{
			get { return val; }

			set {
				// Values are clamped to Minimum..Maximum, like Track_Bar.Val.
				if (value > maximum) val = maximum;
				else if (value < minimum) val = minimum;
				else val = value;
				Text = val.ToString();
			}
		}

		// As in the WinForms controls, a bound set past the other one moves the other one with it.
		[Category("Data"), Description("The upper limit for permitted values."), DefaultValue(int.MaxValue)]
		public int Maximum
		{
			get { return maximum; }
			set { maximum = value; if (minimum > value) minimum = value; }
		}

		[Category("Data"), Description("The lower limit for permitted values."), DefaultValue(int.MinValue)]
		public int Minimum
		{
			get { return minimum; }
			set { minimum = value; if (maximum < value) maximum = value; }
		}

		internal void RegistryTransfer(bool load)
		{
			if (! persists) return;
			int i = Value;

			if (load)
			{
				Dlg.RegistryItemTransfer(Name, ref i, load);
				Value = i;
			}
			else Dlg.RegistryItemTransfer(Name, ref i, load);
		}

		[Category("Data"),  Description("Set to true to save and load dynamic data using the Registry."), DefaultValue(false)]
		public bool Persists
		{
			get { return persists; }
			set { persists = value; }
		}
	}
}
