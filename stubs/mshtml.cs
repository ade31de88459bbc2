// Stand-in for the mshtml interop of the Internet Explorer browser control: the interfaces that
// the library names. The browser stand-in has no document, so nothing implements them here.
namespace mshtml
{
	public interface IHTMLEditDesigner { }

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
