namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class Combo_Box : ComboBox
	{
		internal Dialog Dlg = null;
		internal bool autoRefresh;
		public Pivot Pivoting { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		internal void RegistryTransfer(bool load) { throw new NotImplementedException(); }
		unsafe internal int* pValue = null;
		unsafe internal byte* pText = null;
		internal int Length;
		internal bool autoRefreshText;
		public int Val { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	}
}
