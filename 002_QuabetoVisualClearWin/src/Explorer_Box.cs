namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class Explorer_Box : Control
	{
		internal AxWebBrowser axWebBrowser = null;
		public event HtmlEventHandler HtmlEvent;
		public string URL { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public Pivot Pivoting { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		internal DialogResult InsertTable() { throw new NotImplementedException(); }
		internal string GetDocumentURL() { throw new NotImplementedException(); }
		internal void LoadControl() { throw new NotImplementedException(); }
	}
}
