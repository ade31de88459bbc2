using System.Windows.Forms;

namespace TestForms
{
	public class CallbackForm : Form
	{
		public Button Go_Button;
		public Quabeto.VisualClearWin.Text_Box Name_Box;

		public CallbackForm()
		{
			Go_Button = new Button();
			Go_Button.Name = "Go_Button";
			Go_Button.Text = "Go";
			Name_Box = new Quabeto.VisualClearWin.Text_Box();
			Name_Box.Name = "Name_Box";
			Name_Box.Top = 40;
			Controls.Add(Go_Button);
			Controls.Add(Name_Box);
			Name = "CallbackForm";
			Text = "Callbacks";
		}
	}
}
