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
		private bool linking = false;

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
			Link(e);
		}

		/// <summary>
		/// ItemCheck comes before the item changes, so its new state is taken from the event, and
		/// SetArray leaves this box alone while the refresh that follows runs.
		/// </summary>
		private unsafe void Link(ItemCheckEventArgs e)
		{
			if ((int) pValue != 0)
			{
				GetArray(pValue);
				pValue[e.Index] = e.NewValue == CheckState.Unchecked ? 0 : 1;
				linking = true;
				Dlg.RefreshIntegerArray(pValue);
				linking = false;
			}
		}

		/// <summary>
		/// Checks each item whose entry in p is non-zero; null takes the linked array. The entries
		/// are read first, because each change in the checks writes the linked array.
		/// </summary>
		internal unsafe void SetArray(int* p)
		{
			if (linking) return;
			if (p == null) p = pValue;
			bool[] check = new bool[Items.Count];
			for (int i = 0; i < check.Length; i++) check[i] = p[i] != 0;
			for (int i = 0; i < check.Length; i++) if (GetItemChecked(i) != check[i]) SetItemChecked(i, check[i]);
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
