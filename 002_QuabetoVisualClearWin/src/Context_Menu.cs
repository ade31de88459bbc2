namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class Context_Menu : ContextMenu
	{
		internal void SetImageIndex(MenuItem item, string imageIndex) { throw new NotImplementedException(); }
		internal void Load(Dialog dlg, string statusBarName) { throw new NotImplementedException(); }
	}
}
