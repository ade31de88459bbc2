namespace Quabeto.VisualClearWin
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	public partial class Dialog
	{
		/// <summary>
		/// A modified document asks whether to save first: Yes saves through the Save standard
		/// callback, and Cancel returns false so that the caller stops.
		/// </summary>
		internal bool PromptToSave()
		{
			if (GetIntegerData("#Modified") <= 0) return true;
			string fileName = GetStringData("#FileName");
			string text = "Save changes" + (fileName == null ? "" : " to " + fileName) + "?";
			switch (MessageBox.Show(form, text, form.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes: StandardCallback("Save", form.Name); return true;
				case DialogResult.No: return true;
				default: return false;
			}
		}
		internal void UpdateRecentFileList() { throw new NotImplementedException(); }
		private void AddRecentFile(int position, string text) { throw new NotImplementedException(); }
		internal void TabMdiChildActivate(Dialog child, MainMenu menu) { throw new NotImplementedException(); }
		/// <summary>
		/// A form that may close writes its Persists values back to the registry.
		/// </summary>
		private void FormClosing(object sender, CancelEventArgs e)
		{
			if (!PromptToSave()) { e.Cancel = true; return; }
			RegistryTransfer(form.Controls, false);
		}
		private void FormClosed(object sender, EventArgs e) { throw new NotImplementedException(); }
		private void MdiChildActivate(object sender, EventArgs e) { throw new NotImplementedException(); }
	}
}
