using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	/// <summary>
	/// Without MultiSelect, pValue is the selected index (-1 for none). With MultiSelect, pValue
	/// is an array with one entry per item, non-zero where it is selected.
	/// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.ListView))]
	public class List_View : System.Windows.Forms.ListView
	{
		private System.ComponentModel.Container components = null;

		internal Dialog Dlg = null;
		internal bool autoRefresh;
unsafe internal int* pValue = null;
		private bool setting = false;

		private Pivot pivoted = Pivot.None;

		public List_View()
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
			// While SetArray or Val sets the items one by one, nothing is written.
			if ((int) pValue != 0 && ! setting)
			{
				if (! MultiSelect)
				{
					*pValue = Val;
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
			get { return SelectedIndices.Count == 0 ? -1 : SelectedIndices[0]; }

			set {
				// An index out of range clears the selection, and the variable then gets -1.
				setting = true;
				for (int i = 0; i < Items.Count; i++) if (Items[i].Selected != (i == value)) Items[i].Selected = i == value;
				setting = false;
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
			for (int i = 0; i < Items.Count; i++) if (Items[i].Selected != (p[i] != 0)) Items[i].Selected = p[i] != 0;
			setting = false;
			if (p != pValue) Link();
		}

		internal unsafe void GetArray(int* p)
		{
			for (int i = 0; i < Items.Count; i++) p[i] = Items[i].Selected ? 1 : 0;
		}

		[Category("Data"), Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized."), DefaultValue(Pivot.None)]
		public Pivot Pivoting
		{
			get { return pivoted; }
			set { pivoted = value; }
		}
	}
}
