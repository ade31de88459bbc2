using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	/// <summary>
	/// pValue is an array with one entry per item, non-zero where it is checked.
	/// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.CheckedListBox))]
	public class CheckedList_Box : System.Windows.Forms.CheckedListBox
	{
		private System.ComponentModel.Container components = null;

		internal Dialog Dlg = null;
		internal bool autoRefresh;
unsafe internal int* pValue = null;
		private bool busy = false;

		private Pivot pivoted = Pivot.None;

		public CheckedList_Box()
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
			this.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ControlItemCheck);
		}

		private void ControlItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (! busy) Link(e.Index, e.NewValue != CheckState.Unchecked);
		}

		/// <summary>
		/// ItemCheck comes before the item changes, so the new state of item index is passed in
		/// (index -1 for none). SetArray leaves this box alone while the refresh runs.
		/// </summary>
		private unsafe void Link(int index, bool check)
		{
			if ((int) pValue != 0)
			{
				GetArray(pValue);
				if (index >= 0) pValue[index] = check ? 1 : 0;
				busy = true;
				Dlg.RefreshIntegerArray(pValue);
				busy = false;
			}
		}

		/// <summary>
		/// Checks each item whose entry in p is non-zero; null takes the linked array. An array
		/// other than the linked one is then written to the linked one.
		/// </summary>
		internal unsafe void SetArray(int* p)
		{
			if (busy) return;
			if (p == null) p = pValue;
			busy = true;
			for (int i = 0; i < Items.Count; i++) if (GetItemChecked(i) != (p[i] != 0)) SetItemChecked(i, p[i] != 0);
			busy = false;
			if (p != pValue) Link(-1, false);
		}

		internal unsafe void GetArray(int* p)
		{
			for (int i = 0; i < Items.Count; i++) p[i] = GetItemChecked(i) ? 1 : 0;
		}

		[Category("Data"), Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized."), DefaultValue(Pivot.None)]
		public Pivot Pivoting
		{
			get { return pivoted; }
			set { pivoted = value; }
		}
	}
}
