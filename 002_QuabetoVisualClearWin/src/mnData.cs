namespace Quabeto.VisualClearWin
{
	using System;

	internal class mnData
	{
		internal static string lastPanel = null;
		internal IntPtr handle;
		internal mnData(Dialog dlg, string panelName, string tip, IntPtr menuHandle) { throw new NotImplementedException(); }
		internal void Select(object sender, EventArgs e) { throw new NotImplementedException(); }
		internal void SelectBlank(object sender, EventArgs e) { throw new NotImplementedException(); }
	}
}
