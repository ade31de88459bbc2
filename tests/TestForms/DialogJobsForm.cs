/*
 * Declares three test forms. The first is a 600 by 400 resizable form with one of each of the
 * following: buttons, check and radio boxes, plain and rich text boxes, list and tree views, a
 * combo box, a tool bar, a status bar, a timer and the file, font and colour dialogs. The second
 * form holds only a File menu. The third is a small fixed-border form with one OK button. Every
 * control and tool bar button is given a Name.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quabeto.VisualClearWin;

namespace TestForms
{
	/// <summary>A resizable form with one of each existing control that the Dialog's jobs act on.</summary>
	public class DialogJobsForm : Form
	{
		/// <summary>
		/// Disposing this container disposes the Timer created with it; the controls are owned
		/// through Controls instead.
		/// </summary>
		public IContainer components = new Container();
		public Button Go_Button, Quit_Button;
		public CheckBox Check;
		public RadioButton Radio;
		public Radio_Button Option;
		public TextBox Plain_Box;
		public Text_Box Edit_Box;
		public RichText_Box Rich_Box;
		public ListView List;
		public TreeView Plain_Tree;
		public Tree_View Tree;
		public ComboBox Font_Combo;
		public ToolBar Tools;
		public ToolBarButton Tool_Bold, Tool_Plain;
		public StatusBar Status;
		public StatusBarPanel Status_Panel;
		public Timer Clock;
		public FontDialog Font_Dialog;
		public ColorDialog Colour_Dialog;
		public OpenFileDialog Open_Dialog;
		public SaveFileDialog Save_Dialog;

		/// <summary>
		/// Names, positions and parents a control and returns the same instance typed as T, so each
		/// constructor line can create, add and assign a field at once.
		/// </summary>
		static T Add<T>(Control parent, T c, string name, int x, int y, int w, int h) where T : Control
		{
			c.Name = name; c.SetBounds(x, y, w, h); parent.Controls.Add(c); return c;
		}

		public DialogJobsForm()
		{
			Name = "DialogJobsForm";
			Text = "Jobs";
			ClientSize = new Size(600, 400);
			Go_Button = Add(this, new Button(), "Go_Button", 0, 0, 60, 20);
			Quit_Button = Add(this, new Button(), "Quit_Button", 60, 0, 60, 20);
			Check = Add(this, new CheckBox(), "Check", 120, 0, 60, 20);
			Radio = Add(this, new RadioButton(), "Radio", 180, 0, 60, 20);
			Option = Add(this, new Radio_Button(), "Option", 240, 0, 60, 20);
			// Multiline is set before Add applies the bounds, so the 60-pixel height applies to a
			// multiline box rather than one sized to a single line of text.
			Plain_Box = Add(this, new TextBox { Multiline = true }, "Plain_Box", 0, 30, 150, 60);
			Edit_Box = Add(this, new Text_Box { Multiline = true }, "Edit_Box", 150, 30, 150, 60);
			Rich_Box = Add(this, new RichText_Box(), "Rich_Box", 300, 30, 150, 60);
			// Rich_Box and Tree are the only controls given a Pivoting value here: Horizontal and
			// Full.
			Rich_Box.Pivoting = Pivot.Horizontal;
			Rich_Box.Font = new Font("DejaVu Sans", 10);
			List = Add(this, new ListView(), "List", 0, 100, 100, 60);
			Plain_Tree = Add(this, new TreeView(), "Plain_Tree", 100, 100, 100, 100);
			Tree = Add(this, new Tree_View(), "Tree", 200, 100, 100, 100);
			Tree.Pivoting = Pivot.Full;
			Font_Combo = Add(this, new ComboBox(), "Font_Combo", 450, 100, 120, 20);
			// Both buttons are toggle buttons, so each keeps a pushed state between clicks.
			Tool_Bold = new ToolBarButton { Name = "Tool_Bold", Style = ToolBarButtonStyle.ToggleButton };
			Tool_Plain = new ToolBarButton { Name = "Tool_Plain", Style = ToolBarButtonStyle.ToggleButton };
			// The tool bar and status bar get no bounds and are added straight to Controls,
			// docking by their own defaults.
			Tools = new ToolBar { Name = "Tools" };
			Tools.Buttons.AddRange(new ToolBarButton[] { Tool_Bold, Tool_Plain });
			Controls.Add(Tools);
			Status_Panel = new StatusBarPanel { Name = "Status_Panel", Text = "Ready" };
			Status = new StatusBar { Name = "Status", ShowPanels = true };
			Status.Panels.Add(Status_Panel);
			Controls.Add(Status);
			Clock = new Timer(components);
			Font_Dialog = new FontDialog();
			Colour_Dialog = new ColorDialog();
			Open_Dialog = new OpenFileDialog();
			Save_Dialog = new SaveFileDialog();
		}
	}

	/// <summary>A form with a menu and a checked list, never shown.</summary>
	public class DialogJobsMenuForm : Form
	{
		public MainMenu Menu_Bar;
		public MenuItem File_Menu, File_Exit, Edit_Item;

		/// <summary>
		/// The menu is built from the leaves up: the items first, then File holding them, then the
		/// bar, which becomes the form's Menu last.
		/// </summary>
		public DialogJobsMenuForm()
		{
			Name = "DialogJobsMenuForm";
			File_Exit = new MenuItem("Exit");
			Edit_Item = new MenuItem("Edit");
			File_Menu = new MenuItem("File", new MenuItem[] { File_Exit, Edit_Item });
			Menu_Bar = new MainMenu(new MenuItem[] { File_Menu });
			Menu = Menu_Bar;
		}
	}

	/// <summary>A small modal form for ShowDialog, DisplayDialog and owned dialogs.</summary>
	public class DialogJobsSmallForm : Form
	{
		public Button Ok_Exit;

		public DialogJobsSmallForm()
		{
			Name = "DialogJobsSmallForm";
			Text = "Small";
			// FixedDialog gives the form a border the user cannot drag to resize.
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Ok_Exit = new Button { Name = "Ok_Exit", Text = "OK" };
			Controls.Add(Ok_Exit);
		}
	}
}
