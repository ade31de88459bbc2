namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class Group_Box : GroupBox
	{
		public Pivot Pivoting { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	}
}
