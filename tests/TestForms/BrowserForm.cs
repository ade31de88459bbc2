/*
 * Builds a browser-style test form with an Explorer_Box below a row of six named buttons; no
 * events are wired.
 */
using System.Windows.Forms;
using Quabeto.VisualClearWin;

namespace TestForms
{
	public class BrowserForm : Form
	{
		public Explorer_Box Web_Box;
		public Button Back_Button, Forward_Button, Refresh_Button, Stop_Button, Print_Button, Htm_Button;

		public BrowserForm()
		{
			Web_Box = new Explorer_Box();
			Web_Box.Name = "Web_Box";
			Web_Box.SetBounds(0, 30, 200, 100);
			Controls.Add(Web_Box);
			Back_Button = NewButton("Back_Button");
			Forward_Button = NewButton("Forward_Button");
			Refresh_Button = NewButton("Refresh_Button");
			Stop_Button = NewButton("Stop_Button");
			Print_Button = NewButton("Print_Button");
			Htm_Button = NewButton("Htm_Button");
			Name = "BrowserForm";
			Text = "Browser";
		}

		Button NewButton(string name)
		{
			Button b = new Button();
			b.Name = name;
			// Left comes from the control count before the add, and Web_Box is already in, so
			// Back_Button sits at 40, Forward_Button at 80, up to Htm_Button at 240.
			b.Left = Controls.Count * 40;
			Controls.Add(b);
			return b;
		}
	}
}
