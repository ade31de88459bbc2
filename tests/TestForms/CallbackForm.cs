using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Quabeto.VisualClearWin;

namespace TestForms
{
	public class CallbackForm : Form
	{
		public Button Go_Button;
		public Text_Box Name_Box;
		public Timer Tick_Timer;
		public ContextMenu Pop_Menu;
		public MenuItem Go_Item;
		public Radio_Button Pick_Radio;
		public Track_Bar Level_Track;
		public ToolBar Tool_Bar;
		public ToolBarButton Edit_Cut, Edit_SelectAll;
		public PrintDocument Print_Document;
		public PrintDialog Print_Dialog;
		public MenuItem File_Print;

		public CallbackForm()
		{
			Go_Button = new Button { Name = "Go_Button", Text = "Go", Top = 40 };
			// At 20pt, PrintText spreads the printing test's 40 lines over two pages.
			Name_Box = new Text_Box { Name = "Name_Box", Top = 70, Multiline = true, Font = new Font("Microsoft Sans Serif", 20) };
			Tick_Timer = new Timer { Interval = 10 };
			Go_Item = new MenuItem("Go");
			// Not attached to the form: the final menu pass gives attached items tips (mnData).
			Pop_Menu = new ContextMenu(new MenuItem[] { Go_Item });
			Pick_Radio = new Radio_Button { Name = "Pick_Radio", Top = 100 };
			Level_Track = new Track_Bar { Name = "Level_Track", Top = 130 };
			Edit_Cut = new ToolBarButton("Cut");
			Edit_SelectAll = new ToolBarButton("Select all");
			Tool_Bar = new ToolBar { Name = "Tool_Bar" };
			// Cut comes first, so the clicked button is found by its index in the toolbar's Tag.
			Tool_Bar.Buttons.AddRange(new ToolBarButton[] { Edit_Cut, Edit_SelectAll });
			Print_Document = new PrintDocument();
			Print_Dialog = new PrintDialog { Document = Print_Document };
			File_Print = new MenuItem("Print");
			Menu = new MainMenu(new MenuItem[] { new MenuItem("File", new MenuItem[] { File_Print }) });
			Controls.AddRange(new Control[] { Tool_Bar, Go_Button, Name_Box, Pick_Radio, Level_Track });
			Name = "CallbackForm";
			Text = "Callbacks";
		}
	}

	public class CallbackMdiForm : Form
	{
		public CallbackMdiForm()
		{
			IsMdiContainer = true;
			Name = "CallbackMdiForm";
			Text = "Frame";
		}
	}

	/// <summary>A main menu with a wired item and an item that has no callback.</summary>
	public class UnwiredMenuForm : Form
	{
		public MainMenu mainMenu = new MainMenu();
		public MenuItem File_Exit = new MenuItem("Exit"), Idle = new MenuItem("Idle");

		public UnwiredMenuForm()
		{
			mainMenu.MenuItems.AddRange(new MenuItem[] { File_Exit, Idle });
			Menu = mainMenu;
			Name = "UnwiredMenuForm";
		}
	}
}
