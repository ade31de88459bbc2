namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class ColorPicker : System.ComponentModel.Component
	{
		public ColorPicker(System.ComponentModel.IContainer container) { container.Add(this); }
		public Color Colour { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	}
}
