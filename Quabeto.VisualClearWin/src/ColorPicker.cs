namespace Quabeto.VisualClearWin
{
	using System.Drawing;

	/// <summary>
	/// Holds the colour that Color_Picker's property grid edits with its colour editor.
	/// </summary>
	public class ColorPicker : System.ComponentModel.Component
	{
		private Color colour;

		public ColorPicker(System.ComponentModel.IContainer container)
		{
			container.Add(this);
		}

		public Color Colour
		{
			get { return colour; }
			set { colour = value; }
		}
	}
}
