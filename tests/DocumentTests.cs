/*
 * Tests the document jobs of single-document, multi-document and tabbed forms: new, open by drop
 * or dialog, save, recent files, closing with a modified prompt, window layout, and menu
 * accelerators, tips and images. Routines registered with RTLibrary1 under numbers play the
 * Fortran callbacks and record the #FileName and other data they see. F reads form fields by
 * reflection, Raise and Drop call protected event methods, and Answer replies to the next modal
 * dialog from a timer, so it must be armed before the click that opens one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Quabeto.Fortran;
using Quabeto.VisualClearWin;
using Xunit;

namespace Quabeto.Tests
{
	public class DocumentTests
	{
		/// <summary>
		/// Takes in non-public instance members so the protected On methods can be found.
		/// </summary>
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>
		/// Reads a public field of the dialog's form, such as a menu item, by name; a wrong T
		/// throws on the cast.
		/// </summary>
		static T F<T>(Dialog d, string name) { return (T)d.GetForm().GetType().GetField(name).GetValue(d.GetForm()); }

		static void Raise(object target, string method, EventArgs e) { target.GetType().GetMethod(method, Any).Invoke(target, new object[] { e }); }

		/// <summary>
		/// Raises a drop on the form carrying the paths as a FileDrop list, as dragged files would.
		/// </summary>
		static void Drop(Dialog d, params string[] files)
		{
			Raise(d.GetForm(), "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
		}

		/// <summary>Answers the next message box or file dialog as a user would: types the file name beside its label, then clicks the button.</summary>
		static void Answer(string button, string fileName = null)
		{
			// Picks any modal form among those open, at the first tick that finds one.
			Timer t = new Timer();
			t.Interval = 200;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f.Modal)
					{
						// Disposed before answering, so one Answer replies to a single dialog
						// only.
						t.Dispose();
						Control label = null;
						foreach (Control c in f.Controls) if (c.Text == "File name:") label = c;
						// The file name box is the combo box within 10 pixels of the File name:
						// label's top.
						foreach (Control c in f.Controls) if (c is ComboBox && Math.Abs(c.Top - label.Top) < 10) c.Text = fileName;
						foreach (Control c in f.Controls) if (c is Button && c.Text == button) ((Button)c).PerformClick();
						return;
					}
			};
			t.Start();
		}

		[Fact]
		public void SdiDocumentNewOpenSaveSaveAsRecentAndClose()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.SdiForm");
			List<string> seen = new List<string>();
			RTLibrary1.Register(501, () => { seen.Add("C " + dlg.GetStringData("#FileName") + " " + dlg.GetStringData("#FileType")); return 0; });
			RTLibrary1.Register(502, () => { seen.Add("O " + dlg.GetStringData("#FileName")); return 0; });
			RTLibrary1.Register(503, () => { seen.Add("S " + dlg.GetStringData("#FileName")); return 0; });
			dlg.OnEvent("Create_Child", 501); dlg.OnEvent("Open_Child", 502); dlg.OnEvent("Save_Child", 503);
			dlg.Show();
			Form form = dlg.GetForm();
			// A unique name, so Save As writes a file no other run uses.
			string b = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vcw" + Guid.NewGuid().ToString("N") + ".dat");
			Drop(dlg, @"C:\docs\a.txt");
			F<MenuItem>(dlg, "File_Save").PerformClick();
			F<MenuItem>(dlg, "File_New").PerformClick();
			// A new document is titled Untitled1.
			Assert.Equal("Untitled1", form.Text);
			// Armed before File_SaveAs so the save dialog it opens gets b.
			Answer("Save", b);
			F<MenuItem>(dlg, "File_SaveAs").PerformClick();
			MenuItem recent = F<MenuItem>(dlg, "File_RecentFiles3");
			recent.MenuItems[0].PerformClick();
			// Create sees the extension as #FileType for a named file and [New] for File_New,
			// while #FileName still holds the last name; each open follows its create.
			Assert.Equal(new[] { "C C:\\docs\\a.txt txt", "O C:\\docs\\a.txt", "S C:\\docs\\a.txt", "C C:\\docs\\a.txt [New]", "S " + b, "C C:\\docs\\a.txt txt", "O C:\\docs\\a.txt" }, seen);
			Assert.Equal("a.txt", form.Text);
			Assert.Equal(new[] { b, @"C:\docs\a.txt" }, new[] { recent.MenuItems[0].Text, recent.MenuItems[1].Text });
			// A modified document makes File_Close ask first: Cancel keeps the form, Yes saves to
			// a.txt through routine 503 and closes it.
			dlg.SetIntegerData("#Modified", 1);
			Answer("Cancel");
			F<MenuItem>(dlg, "File_Close").PerformClick();
			Assert.False(form.IsDisposed);
			Answer("Yes");
			F<MenuItem>(dlg, "File_Close").PerformClick();
			Assert.True(form.IsDisposed);
			Assert.Equal("S C:\\docs\\a.txt", seen[seen.Count - 1]);
		}

		[Fact]
		public void MdiContainerOpensEachFileOnceArrangesAndClosesAll()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.MdiForm");
			List<string> seen = new List<string>();
			RTLibrary1.Register(511, () => { Dialog d = dlg.CreateMdiChild("TestForms.ChildForm"); d.OnEvent("Save_Child", 512); d.Show(); return 0; });
			RTLibrary1.Register(512, () => { seen.Add(dlg.GetActiveMdiChild().GetStringData("#FileName")); return 0; });
			dlg.OnEvent("Create_Child", 511);
			dlg.Show();
			Form form = dlg.GetForm();
			F<MenuItem>(dlg, "File_New").PerformClick();
			Drop(dlg, @"C:\d\a.txt");
			F<MenuItem>(dlg, "File_New").PerformClick();
			Drop(dlg, @"C:\D\A.TXT");
			// The second drop names the open file in other case and finds its child instead of
			// making one, so three remain: two untitled and a.txt.
			Assert.Equal(3, form.MdiChildren.Length);
			string c = System.IO.Path.GetTempFileName();
			Answer("Open", c);
			F<MenuItem>(dlg, "File_Open").PerformClick();
			Assert.Equal(c, dlg.GetActiveMdiChild().GetStringData("#FileName"));
			// Dropping A.TXT again activates the child already holding it, titled as first opened.
			Drop(dlg, @"C:\D\A.TXT");
			Dialog a = dlg.GetActiveMdiChild();
			Assert.Equal("a.txt", a.GetForm().Text);
			// The active child's own toolbar shows while the container's hides.
			Assert.True(F<ToolBar>(a, "childBar").Visible);
			Assert.False(F<ToolBar>(dlg, "toolBar").Visible);
			// File_Save saves the active child; its name is recorded in the case first dropped.
			F<MenuItem>(dlg, "File_Save").PerformClick();
			Assert.Equal(new[] { @"C:\d\a.txt" }, seen);
			F<MenuItem>(dlg, "Window_TileVertical").PerformClick();
			// Tiling vertically gives each of the four children its own left edge.
			Assert.Equal(4, new HashSet<int>(Array.ConvertAll(form.MdiChildren, f => f.Left)).Count);
			F<MenuItem>(dlg, "Window_Cascade").PerformClick();
			Assert.True(new HashSet<int>(Array.ConvertAll(form.MdiChildren, f => f.Top)).Count > 1);
			a.Progress(true); a.Progress(true);
			ProgressBar bar = (ProgressBar)F<StatusBar>(dlg, "statusBar").Controls[0];
			// After two Progress(true) calls the bar's Value equals one Step; Progress(false)
			// removes it.
			Assert.Equal(bar.Step, bar.Value);
			a.Progress(false);
			Assert.Empty(F<StatusBar>(dlg, "statusBar").Controls);
			// Only a is modified, so closing all asks once; No discards, every child closes, the
			// container's toolbar returns and a.txt heads the recent files.
			a.SetIntegerData("#Modified", 1);
			Answer("No");
			F<MenuItem>(dlg, "File_CloseAll").PerformClick();
			Assert.Empty(form.MdiChildren);
			Assert.Equal(new[] { true, false }, new[] { F<ToolBar>(dlg, "toolBar").Visible, F<ToolBar>(a, "childBar").Visible });
			Assert.Equal(@"C:\d\a.txt", F<MenuItem>(dlg, "File_RecentFiles3").MenuItems[0].Text);
			dlg.CloseDialog();
		}

		[Fact]
		public void ClosingAModifiedMdiChildAnsweredYesSavesItThenCloses()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.MdiForm");
			Dialog child = null;
			string saved = null;
			RTLibrary1.Register(515, () => { child = dlg.CreateMdiChild("TestForms.ChildForm"); child.OnEvent("Save_Child", 516); child.Show(); return 0; });
			RTLibrary1.Register(516, () => { saved = child.GetStringData("#FileName"); return 0; });
			dlg.OnEvent("Create_Child", 515);
			dlg.Show();
			Drop(dlg, @"C:\d\m.txt");
			child.SetIntegerData("#Modified", 1);
			Answer("Yes");
			// Yes on the prompt runs the child's save routine with its file name, then the child
			// closes.
			child.StandardCallback("Close", null);
			Assert.Equal(@"C:\d\m.txt", saved);
			Assert.Empty(dlg.GetForm().MdiChildren);
			dlg.CloseDialog();
		}

		[Fact]
		public void TabbedMdiSwapsMenusListsWindowsAndClosesPages()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.TabForm");
			Dialog child = null;
			RTLibrary1.Register(521, () => { child = dlg.CreateMdiChild("TestForms.TabChildForm"); child.Show(); return 0; });
			dlg.OnEvent("Create_Child", 521);
			dlg.Show();
			Form form = dlg.GetForm();
			Tab_Control tabs = (Tab_Control)dlg.GetControl("tabs");
			Menu home = form.Menu;
			F<MenuItem>(dlg, "File_New").PerformClick();
			Drop(dlg, @"C:\d\a.txt", @"C:\d\b.txt");
			tabs.SelectedIndex = 0;
			Drop(dlg, @"C:\d\a.txt");
			// Drops open pages for a and b after Untitled1; with page 0 selected, dropping a again
			// moves to its page, index 1, and the active child's docMenu replaces the form's menu.
			Assert.Equal(new[] { 3, 1 }, new[] { tabs.TabCount, tabs.SelectedIndex });
			Assert.Same(F<Menu>(dlg.GetActiveMdiChild(), "docMenu"), form.Menu);
			MenuItem doc = form.Menu.MenuItems[0];
			// Raising OnPopup fills the window list, one item per page with the current one
			// checked; clicking the third selects page 2.
			Raise(doc, "OnPopup", EventArgs.Empty);
			MenuItem list = doc.MenuItems[1];
			Assert.Equal(new[] { "Untitled1", "a.txt", "b.txt" }, new[] { list.MenuItems[0].Text, list.MenuItems[1].Text, list.MenuItems[2].Text });
			Assert.True(list.MenuItems[1].Checked);
			list.MenuItems[2].PerformClick();
			Assert.Equal(2, tabs.SelectedIndex);
			// The menu is read again after switching, since each page's child brings its own.
			doc = form.Menu.MenuItems[0];
			doc.MenuItems[0].PerformSelect();
			// Selecting an item shows its tip in the container's panel; finishing the menu clears
			// it.
			Assert.Equal("Closes the page", F<StatusBarPanel>(dlg, "statusPanel").Text);
			Raise(form, "OnMenuComplete", EventArgs.Empty);
			Assert.Equal("", F<StatusBarPanel>(dlg, "statusPanel").Text);
			// The first item closes the page, leaving two, and the closed b.txt heads the recent
			// files.
			doc.MenuItems[0].PerformClick();
			Assert.Equal(2, tabs.TabCount);
			Assert.Equal(@"C:\d\b.txt", F<MenuItem>(dlg, "File_RecentFiles3").MenuItems[0].Text);
			// A child with a plain menu: its tips and progress go to the container's status bar.
			Dialog plain = dlg.CreateMdiChild("TestForms.TabPlainChildForm");
			plain.Show();
			F<MenuItem>(plain, "Doc_Open").PerformSelect();
			Assert.Equal("Opens a file", F<StatusBarPanel>(dlg, "statusPanel").Text);
			F<MenuItem>(plain, "Doc_Close").PerformSelect();
			// An item with no tip clears the panel.
			Assert.Equal("", F<StatusBarPanel>(dlg, "statusPanel").Text);
			plain.Progress(true);
			Assert.IsType<ProgressBar>(F<StatusBar>(dlg, "statusBar").Controls[0]);
			plain.Progress(false);
			F<MenuItem>(plain, "Doc_Close").PerformClick();
			Assert.Equal(2, tabs.TabCount);
			// CloseAll closes every page and puts the form's own menu back.
			dlg.StandardCallback("CloseAll");
			Assert.Same(home, form.Menu);
			dlg.CloseDialog();
		}

		[Fact]
		public void MenuItemsAcceleratorsTipsAndImages()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.SdiForm");
			string seen = "";
			// Routine 531 records #Sender, the name of the item or accelerator that fired it.
			RTLibrary1.Register(531, () => { seen += dlg.GetStringData("#Sender") + " "; return 0; });
			dlg.AddAccelerator("Reload", "Ctrl+R", 531);
			dlg.Show();
			Form form = dlg.GetForm();
			MenuItem file = F<MenuItem>(dlg, "File");
			// Both go in before File_Save, so Extra sits at 2 and Other at 3, with Save moved to
			// 4.
			dlg.InsertMenuItem("File_Extra", "File_Save", "Extra", 531);
			dlg.InsertMenuItem("File_Other", "File_Save", "Other", 531);
			file.MenuItems[2].PerformClick();
			file.MenuItems[3].PerformClick();
			// Removing, inserting again and removing both leaves Save at index 2 once more.
			dlg.RemoveMenuItem("File_Extra");
			dlg.InsertMenuItem("File_Extra", "File_Save", "Extra", 531);
			dlg.RemoveMenuItem("File_Extra");
			dlg.RemoveMenuItem("File_Other");
			Assert.Equal("Save", file.MenuItems[2].Text);
			dlg.SetMenuAccelerator("File_Save", "Ctrl+S");
			Assert.Equal(Shortcut.CtrlS, F<MenuItem>(dlg, "File_Save").Shortcut);
			// The key press as it reaches the form.
			MethodInfo key = typeof(Form).GetMethod("ProcessCmdKey", Any);
			object[] ctrlR = { Message.Create(form.Handle, 0x100, (IntPtr)Keys.R, IntPtr.Zero), Keys.Control | Keys.R };
			key.Invoke(form, ctrlR);
			// An accelerator removed and added again under its name answers its key.
			dlg.RemoveAccelerator("Reload");
			dlg.AddAccelerator("Reload", "Ctrl+R", 531);
			key.Invoke(form, ctrlR);
			dlg.RemoveAccelerator("Reload");
			// Each key press with the accelerator present adds one Reload.
			Assert.Equal("File_Extra File_Other Reload Reload ", seen);
			Assert.Empty(form.ContextMenu.MenuItems);
			Assert.Throws<Exception>(() => dlg.MenuImage("File_Save", 0));
			// MenuTip routes File_Open's tip to Tip_Panel; tips set on the form show in
			// statusPanel, and an item without one clears it.
			dlg.MenuTip("Tip_Panel", "File_Open", "Opens a file");
			F<MenuItem>(dlg, "File_Open").PerformSelect();
			Assert.Equal("Opens a file", F<StatusBarPanel>(dlg, "Tip_Panel").Text);
			F<MenuItem>(dlg, "File_New").PerformSelect();
			Assert.Equal("Makes a document", F<StatusBarPanel>(dlg, "statusPanel").Text);
			F<MenuItem>(dlg, "File_Save").PerformSelect();
			Assert.Equal("", F<StatusBarPanel>(dlg, "statusPanel").Text);
			MenuItem copy = F<MenuItem>(dlg, "Ctx_Copy");
			copy.PerformSelect();
			Assert.Equal("Copies", F<StatusBarPanel>(dlg, "statusPanel").Text);
			copy.PerformClick();
			Assert.Equal(9, ((TextBox)dlg.GetControl("textBox")).SelectionLength);
			dlg.CloseDialog();
		}

		[Fact]
		public void MainMenuItemsAreDrawnWithTheirImage()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.TabForm");
			Dialog child = null;
			RTLibrary1.Register(541, () => { child = dlg.CreateMdiChild("TestForms.TabChildForm"); child.Show(); return 0; });
			dlg.OnEvent("Create_Child", 541);
			dlg.Show();
			F<MenuItem>(dlg, "File_New").PerformClick();
			MenuItem close = F<MenuItem>(child, "Doc_Close");
			Bitmap bitmap = new Bitmap(100, 24);
			Func<Color> draw = () =>
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					Raise(close, "OnDrawItem", new DrawItemEventArgs(g, SystemFonts.MenuFont, new Rectangle(0, 0, 100, 24), 0, DrawItemState.None));
				return bitmap.GetPixel(6, 6);
			};
			Assert.NotEqual(Color.Red.ToArgb(), draw().ToArgb());
			child.MenuImage("Doc_Close", 0);
			Assert.Equal(Color.Red.ToArgb(), draw().ToArgb());
			dlg.CloseDialog();
		}
	}
}
