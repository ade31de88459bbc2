// Stand-in for the mshtml interop of the Internet Explorer browser control: the interfaces that
// the library names. The browser stand-in's document (HTMLDocument.cs) implements those it uses.
namespace mshtml
{
	// The methods return their HRESULT, as the COM interface does: S_FALSE lets the document
	// handle the event as usual.
	public interface IHTMLEditDesigner
	{
		int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj);
		int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj);
		int TranslateAccelerator(int inEvtDispId, IHTMLEventObj pIEventObj);
		int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj);
	}

	public interface IHTMLDocument2
	{
		IHTMLSelectionObject selection { get; }
	}

	public interface IHTMLSelectionObject
	{
		object createRange();
	}

	public interface IHTMLTxtRange
	{
		void pasteHTML(string html);
	}

	public interface IMarkupContainer { }

	public interface IMarkupPointer { }

	public interface IHTMLElement
	{
		string id { get; }
		string tagName { get; }
	}

	public interface IHTMLEventObj
	{
		string type { get; }
		IHTMLElement srcElement { get; }
	}
}
