/*
 * Declares document-window test forms. DocForm builds a File and Window main menu, a status bar
 * with one panel, and open and save dialogs. SdiForm, MdiForm and TabForm derive from it; each
 * adds its own main control and then the inherited status bar. ChildForm, TabChildForm and
 * TabPlainChildForm are separate forms. TabChildForm's Main_Menu carries callback names and an
 * image list, while TabPlainChildForm uses a plain MainMenu.
 */
using System.Drawing;
using System.Windows.Forms;
using Quabeto.VisualClearWin;

namespace TestForms
{
	/// <summary>A document window's menus, status bar and file dialogs, as a designer lays them out.</summary>
	public class DocForm : Form
	{
		public MainMenu mainMenu = new MainMenu();
		/// <summary>
		/// Captions such as "New|Makes a document" keep the bar and the text after it inside the
		/// MenuItem text; nothing here splits them.
		/// </summary>
		public MenuItem File = new MenuItem("File"), File_New = new MenuItem("New|Makes a document"),
			File_Open = new MenuItem("Open"), File_Save = new MenuItem("Save"), File_SaveAs = new MenuItem("Save As"),
			File_Close = new MenuItem("Close"), File_CloseAll = new MenuItem("Close All"), File_RecentFiles3 = new MenuItem("Recent"),
			Window = new MenuItem("Window"), Window_Cascade = new MenuItem("Cascade"), Window_TileVertical = new MenuItem("Tile");
		/// <summary>
		/// DocForm never adds the status bar to Controls; each derived form adds it after its own
		/// main control.
		/// </summary>
		public StatusBar statusBar = new StatusBar();
		public StatusBarPanel statusPanel = new StatusBarPanel();
		public OpenFileDialog openFileDialog = new OpenFileDialog();
		public SaveFileDialog saveFileDialog = new SaveFileDialog();

		public DocForm()
		{
			File.MenuItems.AddRange(new MenuItem[] { File_New, File_Open, File_Save, File_SaveAs, File_Close, File_CloseAll, File_RecentFiles3 });
			Window.MenuItems.AddRange(new MenuItem[] { Window_Cascade, Window_TileVertical });
			mainMenu.MenuItems.AddRange(new MenuItem[] { File, Window });
			Menu = mainMenu;
			statusBar.Name = "statusBar";
			statusBar.ShowPanels = true;
			statusBar.Panels.Add(statusPanel);
			Size = new Size(500, 400);
		}
	}

	public class SdiForm : DocForm
	{
		public Context_Menu contextMenu = new Context_Menu();
		public MenuItem Ctx_Copy = new MenuItem("Copy|Copies");
		public Text_Box textBox = new Text_Box();
		public StatusBarPanel Tip_Panel = new StatusBarPanel();

		public SdiForm()
		{
			statusBar.Panels.Add(Tip_Panel);
			contextMenu.MenuItems.Add(Ctx_Copy);
			// Ctx_Copy is added to the context menu before SetCallback ties it to the name
			// "SelectAll".
			contextMenu.SetCallback(Ctx_Copy, "SelectAll");
			textBox.Name = "textBox";
			textBox.Text = "some text";
			textBox.ContextMenu = contextMenu;
			Controls.Add(textBox);
			Controls.Add(statusBar);
			AllowDrop = true;
			Name = "SdiForm";
		}
	}

	public class MdiForm : DocForm
	{
		public ToolBar toolBar = new ToolBar();

		public MdiForm()
		{
			toolBar.Name = "toolBar";
			Controls.Add(toolBar);
			Controls.Add(statusBar);
			IsMdiContainer = true;
			AllowDrop = true;
			Name = "MdiForm";
		}
	}

	public class ChildForm : Form
	{
		public ToolBar childBar = new ToolBar();

		public ChildForm()
		{
			childBar.Name = "childBar";
			Controls.Add(childBar);
			Name = "ChildForm";
		}
	}

	public class TabForm : DocForm
	{
		public Tab_Control tabs = new Tab_Control();

		public TabForm()
		{
			tabs.Name = "tabs";
			// This IsMdiContainer belongs to Tab_Control, not the form. Adding tabs before the
			// status bar matters because docking works from the back of the z-order: the status
			// bar, added last, takes its edge first, and the Fill-docked tabs take the space that
			// remains.
			tabs.IsMdiContainer = true;
			tabs.Dock = DockStyle.Fill;
			Controls.Add(tabs);
			Controls.Add(statusBar);
			AllowDrop = true;
			Name = "TabForm";
		}
	}

	/// <summary>A tabbed child: its page and a Main_Menu whose items carry callback names and images.</summary>
	public class TabChildForm : Form
	{
		public Main_Menu docMenu = new Main_Menu();
		public MenuItem Doc = new MenuItem("Doc"), Doc_Close = new MenuItem("Close|Closes the page"), Doc_List = new MenuItem("Windows");
		public TabControl tabControl = new TabControl();
		public TabPage page = new TabPage("page");
		public ImageList images = new ImageList();

		public TabChildForm()
		{
			// A 16 by 16 solid red bitmap is the image list's only image, at index 0; the Graphics
			// used to paint it is disposed straight away.
			Bitmap red = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
			images.Images.Add(red);
			docMenu.ImageList = images;
			Doc.MenuItems.AddRange(new MenuItem[] { Doc_Close, Doc_List });
			docMenu.MenuItems.Add(Doc);
			// Only the two leaf items get callback names, and only after they are in the menu
			// tree; Doc itself gets none.
			docMenu.SetCallback(Doc_Close, "Close");
			docMenu.SetCallback(Doc_List, "Windows");
			Menu = docMenu;
			tabControl.Name = "tabControl";
			tabControl.TabPages.Add(page);
			Controls.Add(tabControl);
			Name = "TabChildForm";
		}
	}

	/// <summary>A tabbed child with a plain menu: a tipped item and its own Close.</summary>
	public class TabPlainChildForm : Form
	{
		public MainMenu docMenu = new MainMenu();
		public MenuItem Doc = new MenuItem("Doc"), Doc_Open = new MenuItem("Open|Opens a file"), Doc_Close = new MenuItem("Close");
		public TabControl tabControl = new TabControl();

		public TabPlainChildForm()
		{
			Doc.MenuItems.AddRange(new MenuItem[] { Doc_Open, Doc_Close });
			docMenu.MenuItems.Add(Doc);
			Menu = docMenu;
			// Unlike TabChildForm, neither this tab control nor its page is given a Name.
			tabControl.TabPages.Add(new TabPage("plain"));
			Controls.Add(tabControl);
			Name = "TabPlainChildForm";
		}
	}
}
