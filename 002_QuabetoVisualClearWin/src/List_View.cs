namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class List_View : ListView
	{
		internal Dialog Dlg = null;
		internal bool autoRefresh;
		public Pivot Pivoting { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		internal void RegistryTransfer(bool load) { throw new NotImplementedException(); }
		unsafe internal int* pValue = null;
		public int Val { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		unsafe internal void SetArray(int* p) { throw new NotImplementedException(); }
		unsafe internal void GetArray(int* p) { throw new NotImplementedException(); }
	}
}
