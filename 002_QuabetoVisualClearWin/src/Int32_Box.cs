namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class Int32_Box : Control
	{
		internal Dialog Dlg = null;
		internal bool autoRefresh;
		public Pivot Pivoting { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		internal void RegistryTransfer(bool load) { throw new NotImplementedException(); }
		unsafe internal int* pValue = null;
		public int Value { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Maximum { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Minimum { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	}
}
