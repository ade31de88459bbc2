using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	/// <summary>
	/// With SelectionMode One, pValue is the selected index (-1 for none). With a multiple
	/// SelectionMode, pValue is an array with one entry per item, non-zero where it is selected.
	/// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.ListBox))]
	public class List_Box : System.Windows.Forms.ListBox
	{
		private System.ComponentModel.Container components = null;

		internal Dialog Dlg = null;
		internal bool autoRefresh;
unsafe internal int* pValue = null;
		private bool setting = false;

		private Pivot pivoted = Pivot.None;

		public List_Box()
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
		}

		private void ControlSelectedIndexChanged(object sender, System.EventArgs e)
		{
			Link();
		}

		private unsafe void Link()
		{
			// While SetArray sets the items one by one, nothing is written.
			if ((int) pValue != 0 && ! setting)
			{
				if (SelectionMode == SelectionMode.One)
				{
					*pValue = SelectedIndex;
					Dlg.RefreshInteger(pValue);
				}
				else
				{
					GetArray(pValue);
					Dlg.RefreshIntegerArray(pValue);
				}
			}
		}

		internal int Val
		{
			set {
				// An index out of range clears the selection, and the variable then gets -1.
				if (value >= Items.Count || value < 0) SelectedIndex = -1;
				else SelectedIndex = value;
				Link();
			}
		}

		/// <summary>
		/// Selects each item whose entry in p is non-zero; null takes the linked array. An array
		/// other than the linked one is then written to the linked one.
		/// </summary>
		internal unsafe void SetArray(int* p)
		{
			if (p == null) p = pValue;
			setting = true;
			for (int i = 0; i < Items.Count; i++) if (GetSelected(i) != (p[i] != 0)) SetSelected(i, p[i] != 0);
			setting = false;
			if (p != pValue) Link();
		}

		internal unsafe void GetArray(int* p)
		{
			for (int i = 0; i < Items.Count; i++) p[i] = GetSelected(i) ? 1 : 0;
		}

		[Category("Data"), Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized."), DefaultValue(Pivot.None)]
		public Pivot Pivoting
		{
			get { return pivoted; }
			set { pivoted = value; }
		}
	}
}
