/*
 * Builds a test form with a three-page Tab_Control and two Double_UpDown controls stacked below
 * it, which differ only in that Strict_UpDown has AutoCorrect turned off.
 */
using System.Windows.Forms;
using Quabeto.VisualClearWin;

namespace TestForms
{
	public class ControlResourcesForm : Form
	{
		public Tab_Control Tabs;
		public Double_UpDown Dbl_UpDown, Strict_UpDown;

		public ControlResourcesForm()
		{
			Tabs = new Tab_Control();
			Tabs.Name = "Tabs";
			Tabs.TabPages.AddRange(new[] { new TabPage("a"), new TabPage("b"), new TabPage("c") });
			Dbl_UpDown = new Double_UpDown();
			Dbl_UpDown.Name = "Dbl_UpDown";
			Dbl_UpDown.Top = 120;
			Strict_UpDown = new Double_UpDown();
			Strict_UpDown.Name = "Strict_UpDown";
			Strict_UpDown.Top = 150;
			Strict_UpDown.AutoCorrect = false;
			Controls.AddRange(new Control[] { Tabs, Dbl_UpDown, Strict_UpDown });
			Name = "ControlResourcesForm";
		}
	}
}
