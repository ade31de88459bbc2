namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class Main_Menu : MainMenu
	{
		internal string GetCallback(MenuItem item) { throw new NotImplementedException(); }
		internal void SetImageIndex(MenuItem item, string imageIndex) { throw new NotImplementedException(); }
		internal void Load(Dialog dlg, string statusBarName, Dialog owner) { throw new NotImplementedException(); }
	}
}
