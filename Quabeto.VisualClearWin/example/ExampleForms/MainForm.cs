/*
 * Builds the example window in designer style: a File menu and a toolbar that each offer Add and
 * Exit, a status bar whose one panel stretches across it, a track bar up to 100 with a tick every
 * 10, two step radio buttons, a text box and an Add button, all at fixed points.
 */
using System.Windows.Forms;

namespace ExampleForms
{
	/// <summary>
	/// The example's form, laid out as a designer makes it. The program names its controls by
	/// these field names. Menu items and toolbar buttons named like x_Method (File_Exit,
	/// Tool_Exit) run the library's standard callback Method; AddItem and AddTool have no '_' and
	/// are left for the program to hook.
	/// </summary>
	public class MainForm : Form
	{
		public MainMenu Menu_Bar;
		public MenuItem FileMenu;
		public MenuItem AddItem;
		public MenuItem File_Exit;
		public ToolBar Tool_Bar;
		public ToolBarButton AddTool;
		public ToolBarButton Tool_Exit;
		public StatusBar Status_Bar;
		public StatusBarPanel Main_Panel;
		public Quabeto.VisualClearWin.Track_Bar Count_Bar;
		public Quabeto.VisualClearWin.Radio_Button Step1_Radio;
		public Quabeto.VisualClearWin.Radio_Button Step10_Radio;
		public Quabeto.VisualClearWin.Text_Box Message_Box;
		public Button Add_Button;

		public MainForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.Menu_Bar = new MainMenu();
			this.FileMenu = new MenuItem();
			this.AddItem = new MenuItem();
			this.File_Exit = new MenuItem();
			this.Tool_Bar = new ToolBar();
			this.AddTool = new ToolBarButton();
			this.Tool_Exit = new ToolBarButton();
			this.Status_Bar = new StatusBar();
			this.Main_Panel = new StatusBarPanel();
			this.Count_Bar = new Quabeto.VisualClearWin.Track_Bar();
			this.Step1_Radio = new Quabeto.VisualClearWin.Radio_Button();
			this.Step10_Radio = new Quabeto.VisualClearWin.Radio_Button();
			this.Message_Box = new Quabeto.VisualClearWin.Text_Box();
			this.Add_Button = new Button();
			this.SuspendLayout();
			//
			// Menu_Bar: the text after '|' is the item's tip in the status bar.
			//
			this.Menu_Bar.MenuItems.AddRange(new MenuItem[] { this.FileMenu });
			this.FileMenu.Text = "&File";
			this.FileMenu.MenuItems.AddRange(new MenuItem[] { this.AddItem, this.File_Exit });
			this.AddItem.Text = "&Add|Adds the step to the count";
			this.File_Exit.Text = "E&xit|Closes the form";
			//
			// Tool_Bar
			//
			this.Tool_Bar.Buttons.AddRange(new ToolBarButton[] { this.AddTool, this.Tool_Exit });
			this.Tool_Bar.ShowToolTips = true;
			this.Tool_Bar.TextAlign = ToolBarTextAlign.Right;
			this.AddTool.Text = "Add";
			this.Tool_Exit.Text = "Exit";
			//
			// Status_Bar
			//
			this.Status_Bar.Panels.AddRange(new StatusBarPanel[] { this.Main_Panel });
			this.Status_Bar.ShowPanels = true;
			this.Main_Panel.AutoSize = StatusBarPanelAutoSize.Spring;
			this.Main_Panel.Text = "Ready";
			//
			// Count_Bar
			//
			this.Count_Bar.Location = new System.Drawing.Point(12, 40);
			this.Count_Bar.Maximum = 100;
			this.Count_Bar.Name = "Count_Bar";
			this.Count_Bar.Size = new System.Drawing.Size(336, 45);
			this.Count_Bar.TickFrequency = 10;
			//
			// Step1_Radio, Step10_Radio
			//
			this.Step1_Radio.Location = new System.Drawing.Point(12, 90);
			this.Step1_Radio.Name = "Step1_Radio";
			this.Step1_Radio.Size = new System.Drawing.Size(90, 24);
			this.Step1_Radio.Text = "Step 1";
			this.Step10_Radio.Location = new System.Drawing.Point(110, 90);
			this.Step10_Radio.Name = "Step10_Radio";
			this.Step10_Radio.Size = new System.Drawing.Size(90, 24);
			this.Step10_Radio.Text = "Step 10";
			//
			// Message_Box
			//
			this.Message_Box.Location = new System.Drawing.Point(12, 122);
			this.Message_Box.Name = "Message_Box";
			this.Message_Box.Size = new System.Drawing.Size(336, 20);
			//
			// Add_Button
			//
			this.Add_Button.Location = new System.Drawing.Point(12, 152);
			this.Add_Button.Name = "Add_Button";
			this.Add_Button.Size = new System.Drawing.Size(90, 26);
			this.Add_Button.Text = "Add";
			//
			// MainForm
			//
			this.ClientSize = new System.Drawing.Size(360, 215);
			this.Controls.AddRange(new Control[] { this.Add_Button, this.Message_Box, this.Step10_Radio,
				this.Step1_Radio, this.Count_Bar, this.Status_Bar, this.Tool_Bar });
			this.Menu = this.Menu_Bar;
			this.Name = "MainForm";
			this.Text = "Quabeto example";
			this.ResumeLayout(false);
		}
	}
}
