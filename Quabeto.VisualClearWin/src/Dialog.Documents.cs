namespace Quabeto.VisualClearWin
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	public partial class Dialog
	{
		/// <summary>
		/// A modified document asks whether to save first: Yes saves through the Save standard
		/// callback, and Cancel, or a save that did not happen, returns false so that the caller
		/// stops. No gives the changes up, so the close that follows does not ask again.
		/// </summary>
		internal bool PromptToSave()
		{
			if (GetIntegerData("#Modified") <= 0) return true;
			// Save acts on the active child, so the child asked about is made active first.
			if (form.IsMdiChild) form.Activate();
			else if (isTabMdiChild)
				foreach (TabPage page in tabMdiParent.tabMdiControl.TabPages)
					if (page.Tag == this) tabMdiParent.tabMdiControl.SelectedTab = page;
			string fileName = GetStringData("#FileName");
			string text = "Save changes" + (fileName == null ? "" : " to " + fileName) + "?";
			switch (MessageBox.Show(text, form.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes: StandardCallback("Save", form.Name); return GetIntegerData("#Modified") <= 0;
				case DialogResult.No: setIntegerData("#Modified", 0); return true;
				default: return false;
			}
		}

		/// <summary>
		/// Puts #FileName at the top of the _RecentFiles item's submenu.
		/// </summary>
		internal void UpdateRecentFileList()
		{
			string fileName = GetStringData("#FileName");
			if (rfItem != null && fileName != null) AddRecentFile(1, fileName);
		}

		/// <summary>
		/// Puts a file name at a 1-based position in the recent-file submenu. The list holds no
		/// repeats and at most rfMax names, and choosing one opens it.
		/// </summary>
		private void AddRecentFile(int position, string text)
		{
			if (position > rfMax) return;
			foreach (MenuItem item in rfItem.MenuItems)
				if (item.Text.ToLower() == text.ToLower()) { rfItem.MenuItems.Remove(item); break; }
			rfItem.MenuItems.Add(position - 1, new MenuItem(text, new EventHandler(RecentFileClick)));
			if (rfItem.MenuItems.Count > rfMax) rfItem.MenuItems.RemoveAt(rfMax);
			rfItem.Enabled = true;
		}

		/// <summary>An SDI document is offered for saving and listed first, as for Open.</summary>
		private void RecentFileClick(object sender, EventArgs e)
		{
			string fileName = ((MenuItem)sender).Text;
			if (!form.IsMdiContainer && !form.IsMdiChild && !isTabMdiContainer && !isTabMdiChild)
			{
				if (!PromptToSave()) return;
				UpdateRecentFileList();
			}
			DoMdiOpen(fileName);
		}

		/// <summary>
		/// The active tabbed child's menu replaces the container's; with none, the container's own
		/// menu comes back.
		/// </summary>
		internal void TabMdiChildActivate(Dialog child, MainMenu menu)
		{
			form.Menu = menu != null ? menu : defaultTabMdiMenu;
		}

		/// <summary>
		/// A form that may close writes its Persists values back to the registry.
		/// </summary>
		private void FormClosing(object sender, CancelEventArgs e)
		{
			if (!PromptToSave()) { e.Cancel = true; return; }
			RegistryTransfer(form.Controls, false);
		}

		/// <summary>
		/// A closed MDI child's file name goes to the container's recent-file list, and its toolbar
		/// leaves this form.
		/// </summary>
		private void FormClosed(object sender, EventArgs e)
		{
			Dialog child = (Dialog)((Form)sender).Tag;
			setStringData("#FileName", child.GetStringData("#FileName"));
			UpdateRecentFileList();
			ToolBar toolBar = child.GetToolBar();
			if (toolBar != null) toolBar.Dispose();
			if (mdiToolBar != null) MdiChildActivate(sender, e);
		}

		/// <summary>
		/// The active child's toolbar, moved onto this form by CreateMdiChild, shows in place of
		/// the form's own, which comes back when the active child has none.
		/// </summary>
		private void MdiChildActivate(object sender, EventArgs e)
		{
			Dialog active = GetActiveMdiChild();
			ToolBar toolBar = active != null ? active.GetToolBar() : null;
			if (toolBar != null && toolBar.IsDisposed) toolBar = null;
			foreach (Form f in form.MdiChildren)
			{
				ToolBar t = ((Dialog)f.Tag).GetToolBar();
				if (t != null && t != toolBar) t.Hide();
			}
			mdiToolBar.Visible = toolBar == null;
			if (toolBar != null) toolBar.Show();
		}

		/// <summary>
		/// The tabbed child's Windows item lists the container's pages each time its menu opens,
		/// the selected one checked; choosing one selects that page.
		/// </summary>
		internal void UpdateWindowList()
		{
			wnItem.MenuItems.Clear();
			foreach (TabPage page in tabMdiParent.tabMdiControl.TabPages)
			{
				MenuItem item = new MenuItem(page.Text, new EventHandler(WindowClick));
				item.Checked = page == tabMdiParent.tabMdiControl.SelectedTab;
				wnItem.MenuItems.Add(item);
			}
		}

		private void WindowClick(object sender, EventArgs e)
		{
			tabMdiParent.tabMdiControl.SelectedIndex = ((MenuItem)sender).Index;
		}
	}
}
