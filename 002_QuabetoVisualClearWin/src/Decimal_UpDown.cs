namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class Decimal_UpDown : NumericUpDown
	{
		internal Dialog Dlg = null;
		internal bool autoRefresh;
		public Pivot Pivoting { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		internal void RegistryTransfer(bool load) { throw new NotImplementedException(); }
		unsafe internal double* pValue = null;
		unsafe internal int* pIntValue = null;
	}
}
