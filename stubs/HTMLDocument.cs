// Stand-in for the Internet Explorer browser control's document (the object that AxWebBrowser's
// Document gives), with only the interfaces the library casts it to and the members it calls.
// It is compiled into Quabeto.VisualClearWin, because those interfaces are declared there.
// It holds the page's HTML (a local file's text, else empty) and parses or renders none of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Quabeto.VisualClearWin
{
	public class HTMLDocument : IOleCommandTarget, IOleCommandTargetX, IPersistStreamInit, mshtml.IHTMLDocument2, IServiceProvider
	{
		const int OLECMDERR_E_NOTSUPPORTED = -2147221248;

		public string html = string.Empty;
		bool dirty;
		readonly Dictionary<uint, object> values = new Dictionary<uint, object>();
		readonly List<uint> on = new List<uint>();
		readonly List<mshtml.IHTMLEditDesigner> designers = new List<mshtml.IHTMLEditDesigner>();

		internal HTMLDocument(string url)
		{
			string path = url.StartsWith("file:") ? new Uri(url).LocalPath : url;
			if (File.Exists(path)) html = File.ReadAllText(path);
		}

		// A command given a value keeps it; one given none switches on or off. Asked for a value
		// (pvaOut), the command gives back the one it keeps and changes nothing.
		int Exec(uint id, object pvaIn, ref object pvaOut)
		{
			if (pvaOut != null)
			{
				if (!values.ContainsKey(id)) return OLECMDERR_E_NOTSUPPORTED;
				pvaOut = values[id];
				return 0;
			}
			if (pvaIn != null) values[id] = pvaIn;
			else if (!on.Remove(id)) on.Add(id);
			dirty = true;
			return 0;
		}

		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdId, uint nCmdExecOpt, ref object pvaIn, ref object pvaOut)
		{ return Exec(nCmdId, pvaIn, ref pvaOut); }

		int IOleCommandTargetX.Exec(ref Guid pguidCmdGroup, uint nCmdId, uint nCmdExecOpt, uint pvaIn, ref object pvaOut)
		{ return Exec(nCmdId, null, ref pvaOut); }

		// Each command is supported and enabled (3), and latched (4) while switched on.
		int IOleCommandTargetX.QueryStatus(ref Guid pguidCmdGroup, uint cCmds2, IntPtr prgCmds, uint pCmdText)
		{
			Marshal.WriteInt32(prgCmds, 4, on.Contains((uint)Marshal.ReadInt32(prgCmds)) ? 7 : 3);
			return 0;
		}

		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds2, OLECMD[] prgCmds, ref OLECMDTEXT pCmdText)
		{ throw new NotImplementedException(); }

		int IPersistStreamInit.IsDirty() { return dirty ? HRESULT.S_OK : HRESULT.S_FALSE; }
		void IPersistStreamInit.GetClassID(ref Guid pClassID) { throw new NotImplementedException(); }
		int IPersistStreamInit.Load(System.Runtime.InteropServices.ComTypes.IStream pstm) { throw new NotImplementedException(); }
		int IPersistStreamInit.Save(System.Runtime.InteropServices.ComTypes.IStream pstm, bool fClearDirty) { throw new NotImplementedException(); }
		void IPersistStreamInit.GetSizeMax(out long pcbSize) { throw new NotImplementedException(); }
		int IPersistStreamInit.InitNew() { throw new NotImplementedException(); }

		mshtml.IHTMLSelectionObject mshtml.IHTMLDocument2.selection { get { return new Selection(this); } }

		int IServiceProvider.QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = IntPtr.Zero;
			if (guidService != new Guid("3050f7f9-98b5-11cf-bb82-00aa00bdce0b")) return HRESULT.E_NOINTERFACE;
			ppvObject = Marshal.GetIUnknownForObject(new EditServices(this));
			return 0;
		}

		/// <summary>A click on the browser: each designer is passed the click, from the body.</summary>
		internal void Click()
		{
			foreach (mshtml.IHTMLEditDesigner designer in designers.ToArray()) designer.PreHandleEvent(-600, new ClickEvent());
		}

		// The selection is the end of the document: its range's HTML goes there.
		class Selection : mshtml.IHTMLSelectionObject, mshtml.IHTMLTxtRange
		{
			readonly HTMLDocument document;
			public Selection(HTMLDocument document) { this.document = document; }
			public object createRange() { return this; }
			public void pasteHTML(string html) { document.html += html; document.dirty = true; }
		}

		class EditServices : IHTMLEditServices
		{
			readonly HTMLDocument document;
			public EditServices(HTMLDocument document) { this.document = document; }
			public int AddDesigner(mshtml.IHTMLEditDesigner pIDesigner) { document.designers.Add(pIDesigner); return 0; }
			public int RemoveDesigner(mshtml.IHTMLEditDesigner pIDesigner) { throw new NotImplementedException(); }
			public int GetSelectionServices(mshtml.IMarkupContainer pIContainer, out IntPtr ppSelSvc) { throw new NotImplementedException(); }
			public int MoveToSelectionAnchor(mshtml.IMarkupPointer pIStartAnchor) { throw new NotImplementedException(); }
			public int MoveToSelectionEnd(mshtml.IMarkupPointer pIEndAnchor) { throw new NotImplementedException(); }
			public int SelectRange(mshtml.IMarkupPointer pStart, mshtml.IMarkupPointer pEnd, SELECTION_TYPE eType) { throw new NotImplementedException(); }
		}

		class ClickEvent : mshtml.IHTMLEventObj
		{
			public string type { get { return "click"; } }
			public mshtml.IHTMLElement srcElement { get { return new Body(); } }
		}

		class Body : mshtml.IHTMLElement
		{
			public string id { get { return ""; } }
			public string tagName { get { return "BODY"; } }
		}
	}
}
