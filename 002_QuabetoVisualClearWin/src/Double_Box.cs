namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class Double_Box : Control
	{
		internal Dialog Dlg = null;
		internal bool autoRefresh;
		public Pivot Pivoting { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		internal void RegistryTransfer(bool load) { throw new NotImplementedException(); }
		unsafe internal double* pValue = null;
		public double Value { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public double Maximum { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public double Minimum { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	}
}
