namespace Quabeto.VisualClearWin
{
	using System;

	/// <summary>A browser document's event, as its event object gives it.</summary>
	public class HtmlEventArgs : EventArgs
	{
		private mshtml.IHTMLEventObj htmlEvent;

		public HtmlEventArgs(mshtml.IHTMLEventObj e) { htmlEvent = e; }

		public mshtml.IHTMLEventObj Event { get { return htmlEvent; } }
	}
}
