namespace Quabeto.VisualClearWin
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// A menu item's tip: while the item is selected the tip shows in a status-bar panel, or in the
	/// bar itself, of the Dialog that owns the status bar. MenuComplete clears lastPanel.
	/// </summary>
	internal class mnData
	{
		internal static string lastPanel = null;
		internal MenuItem item;
		private Dialog dlg;
		private string panelName;
		private string tip;

		internal mnData(Dialog dlg, string panelName, string tip, MenuItem menuItem)
		{
			this.dlg = dlg;
			this.panelName = panelName;
			this.tip = tip;
			item = menuItem;
		}

		internal void Select(object sender, EventArgs e)
		{
			dlg.SetText(panelName, tip);
			lastPanel = panelName;
		}

		/// <summary>An item with no tip clears the tip left by the item selected before it.</summary>
		internal void SelectBlank(object sender, EventArgs e)
		{
			if (lastPanel != null) dlg.SetText(lastPanel, "");
		}
	}
}
