/*
 * Builds a drawing test form with a white, single-bordered 200 by 150 Drawing_Panel in a 220 by
 * 170 client area, plus save and open dialogs and a PrintDocument that are created but not wired
 * to anything.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Quabeto.VisualClearWin;

namespace TestForms
{
	public class DrawingForm : Form
	{
		public Drawing_Panel Draw_Panel;
		public SaveFileDialog Save_Dialog;
		public OpenFileDialog Open_Dialog;
		public PrintDocument Print_Document;

		public DrawingForm()
		{
			Draw_Panel = new Drawing_Panel();
			Draw_Panel.Name = "Draw_Panel";
			Draw_Panel.BorderStyle = BorderStyle.FixedSingle;
			Draw_Panel.BackColor = Color.White;
			Draw_Panel.Size = new Size(200, 150);
			Save_Dialog = new SaveFileDialog();
			Open_Dialog = new OpenFileDialog();
			Print_Document = new PrintDocument();
			Controls.Add(Draw_Panel);
			ClientSize = new Size(220, 170);
			Name = "DrawingForm";
			Text = "Drawing";
		}
	}
}
