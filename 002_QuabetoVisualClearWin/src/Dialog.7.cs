namespace Quabeto.VisualClearWin
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	public partial class Dialog
	{
		internal bool PromptToSave() { throw new NotImplementedException(); }
		internal void UpdateRecentFileList() { throw new NotImplementedException(); }
		private void AddRecentFile(int position, string text) { throw new NotImplementedException(); }
		private void RefreshAll() { throw new NotImplementedException(); }
		internal void TabMdiChildActivate(Dialog child, MainMenu menu) { throw new NotImplementedException(); }
		private void FormClosing(object sender, CancelEventArgs e) { throw new NotImplementedException(); }
		private void FormClosed(object sender, EventArgs e) { throw new NotImplementedException(); }
		private void MdiChildActivate(object sender, EventArgs e) { throw new NotImplementedException(); }
	}
}
