/*
 * Keeps up to two native variables in step with a ComboBox. The selected index goes to an int on
 * each SelectedIndexChanged, and the text goes through the Dialog into a byte buffer of Length on
 * each TextChanged.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	/// <summary>
	/// A ComboBox with an index link in pValue and a text link in pText; the same box can hold both.
	/// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.ComboBox))]
	public class Combo_Box : System.Windows.Forms.ComboBox
	{
		private System.ComponentModel.Container components = null;

		internal Dialog Dlg = null;
		internal bool autoRefresh;
		internal bool autoRefreshText;
unsafe internal int* pValue = null;
unsafe internal byte* pText = null;
		internal int Length;

		private Pivot pivoted = Pivot.None;
		private bool persists = false;

		public Combo_Box()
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
			this.SelectedIndexChanged += new System.EventHandler(this.ControlSelectedIndexChanged);
			this.TextChanged += new System.EventHandler(this.ControlTextChanged);
		}

		private void ControlSelectedIndexChanged(object sender, System.EventArgs e)
		{
			Link();
		}

		private unsafe void ControlTextChanged(object sender, System.EventArgs e)
		{
			// Casting the pointer to int and comparing it with zero is the null test, so while
			// unlinked, text edits reach nothing.
			if ((int) pText != 0)
			{
			    Dlg.RefreshText(this, pText, Length);
			}
		}

		private unsafe void Link()
		{
			if ((int) pValue != 0)
			{
				*pValue = SelectedIndex;
				Dlg.RefreshInteger(pValue);
			}
		}

		internal int Val
		{
			set {
				// An index out of range clears the selection, and the variable then gets -1.
				if (value >= Items.Count || value < 0) SelectedIndex = -1;
				else SelectedIndex = value;
				// Link is called even when the index was already that value and no event fired, so
				// the variable is rewritten every time Val is set.
				Link();
			}
		}

		[Category("Data"), Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized."), DefaultValue(Pivot.None)]
		public Pivot Pivoting
		{
			get { return pivoted; }
			set { pivoted = value; }
		}

		internal void RegistryTransfer(bool load)
		{
			if (! persists) return;
			// Only the Text is kept in the registry, never SelectedIndex, so on load the index
			// follows from whatever setting Text does.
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
