using System;
using System.Collections.Generic;
using Quabeto.Fortran;
using Quabeto.VisualClearWin;
using System.Windows.Forms;
using Xunit;

namespace Quabeto.Tests
{
	public class BrowserTests
	{
		const int Failed = -2147467259;

		static Dialog Open(List<string> loaded)
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.BrowserForm");
			RTLibrary1.Register(801, () => { loaded.Add(dlg.GetStringData("#DocumentCompleteURL")); return 0; });
			dlg.OnEvent("Web_Box", "DocumentComplete", 801);
			return dlg;
		}

		[Fact]
		public void WebNavigateGoesToTheURLOrTheFileName()
		{
			Dialog dlg = Open(new List<string>());
			dlg.WebNavigate("Web_Box", "http://a/");
			Assert.Equal("", dlg.GetDocumentURL("Web_Box"));// kept until the dialog loads the box
			dlg.Show();
			Assert.Equal("http://a/", dlg.GetDocumentURL("Web_Box"));
			Assert.Throws<Exception>(() => dlg.WebNavigate("Web_Box"));
			dlg.setStringData("#FileName", "/tmp/page.htm");
			dlg.WebNavigate("Web_Box");
			Assert.Equal("/tmp/page.htm", dlg.GetDocumentURL("Web_Box"));
			dlg.CloseDialog();
		}

		[Fact]
		public void WebCommandByNumber()
		{
			var loaded = new List<string>();
			Dialog dlg = Open(loaded);
			dlg.Show();
			dlg.WebNavigate("Web_Box", "http://a/");
			dlg.WebNavigate("Web_Box", "http://b/");
			Assert.Equal(0, dlg.WebCommand("Web_Box", 2282));
			Assert.Equal("http://a/", dlg.GetDocumentURL("Web_Box"));
			Assert.Equal(Failed, dlg.WebCommand("Web_Box", 2282));// nothing to go back to
			Assert.Equal(0, dlg.WebCommand("Web_Box", 2283));
			Assert.Equal(0, dlg.WebCommand("Web_Box", 2300));
			Assert.Equal(0, dlg.WebCommand("Web_Box", Dialog.rfBase + 22));// refresh through ExecWB
			Assert.Equal(0, dlg.WebCommand("Web_Box", 2301));
			Assert.Equal(0, dlg.WebCommand("Web_Box", 27));
			Assert.Equal(Failed, dlg.WebCommand("Web_Box", Dialog.rfBase + 99));
			Assert.Equal(Failed, dlg.WebCommand("Web_Box", 9999));// to the document, which there is not
			Assert.Equal(-2147221245, dlg.WebCommand("Web_Box", 2200));// no document to put a table in
			dlg.CloseDialog();
			Assert.Equal(new[] { "http://a/", "http://b/", "http://a/", "http://b/", "http://b/", "http://b/" }, loaded);
		}

		[Fact]
		public void StandardCallbacksDriveTheFirstBrowser()
		{
			var loaded = new List<string>();
			Dialog dlg = Open(loaded);
			dlg.OnClick("Back_Button", "GoBack");
			dlg.OnClick("Forward_Button", "GoForward");
			dlg.OnClick("Refresh_Button", "Refresh");
			dlg.OnClick("Stop_Button", "StopDownload");
			dlg.OnClick("Print_Button", "WebPrint");
			dlg.OnClick("Htm_Button", "htm2282");
			dlg.Show();
			dlg.WebNavigate("Web_Box", "http://a/");
			dlg.WebNavigate("Web_Box", "http://b/");
			var form = (TestForms.BrowserForm)dlg.GetControl("Web_Box").FindForm();
			foreach (Button b in new[] { form.Back_Button, form.Forward_Button, form.Refresh_Button, form.Stop_Button, form.Print_Button, form.Htm_Button })
				b.PerformClick();
			Assert.Equal("http://a/", dlg.GetDocumentURL("Web_Box"));
			dlg.CloseDialog();
			Assert.Equal(new[] { "http://a/", "http://b/", "http://a/", "http://b/", "http://b/", "http://a/" }, loaded);
		}

		[Fact]
		public void QueriesWithoutADocument()
		{
			Dialog dlg = Open(new List<string>());
			dlg.Show();
			dlg.WebNavigate("Web_Box", "http://a/");
			Assert.Equal(3, dlg.WebQueryStatusWB("Web_Box", 6));// print: supported and enabled
			Assert.Equal(1, dlg.WebQueryStatusWB("Web_Box", 23));// not busy
			Assert.Equal(0, dlg.WebQueryStatusWB("Web_Box", 99));
			Assert.Equal(0, dlg.WebQueryStatus("Web_Box", 2300));
			string s = "x";
			Assert.Equal(Failed, dlg.WebQueryString("Web_Box", 2300, ref s));
			Assert.Equal("", s);
			Assert.False(dlg.IsDocumentDirty("Web_Box"));
			dlg.CloseDialog();
		}

		[Fact]
		public void CommandStateChangeTellsWhichWayCanBeTaken()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.BrowserForm");
			var states = new List<int>();
			RTLibrary1.Register(802, () => { states.Add(dlg.GetIntegerData("#CommandStateChangeCommand") * 10 + dlg.GetIntegerData("#CommandStateChangeEnable")); return 0; });
			dlg.OnEvent("Web_Box", "CommandStateChange", 802);
			dlg.Show();
			dlg.WebNavigate("Web_Box", "http://a/");
			dlg.WebNavigate("Web_Box", "http://b/");
			dlg.WebCommand("Web_Box", 2282);
			dlg.CloseDialog();
			Assert.Equal(new[] { 10, 20, 10, 21, 11, 20 }, states);// forward = 1, back = 2
		}

		class Element : mshtml.IHTMLElement { public string id { get { return "cell"; } } public string tagName { get { return "TD"; } } }
		class Click : mshtml.IHTMLEventObj { public string type { get { return "click"; } } public mshtml.IHTMLElement srcElement { get { return new Element(); } } }

		[Fact]
		public void HtmlEventPassesOnTheDocumentsEvent()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.BrowserForm");
			string seen = null;
			RTLibrary1.Register(803, () => { seen = string.Join(" ", dlg.GetStringData("#Sender"), dlg.GetStringData("#HTMLtype"), dlg.GetStringData("#HTMLid"), dlg.GetStringData("#HTMLtagName")); return 0; });
			dlg.OnEvent("Web_Box", "HtmlEvent", 803);
			dlg.Show();
			// The document hands its events to the designers added to it.
			var designer = (mshtml.IHTMLEditDesigner)dlg.GetControl("Web_Box");
			Assert.Equal(1, designer.PreHandleEvent(-600, new Click()));// S_FALSE: the document handles it too
			dlg.CloseDialog();
			Assert.Equal("Web_Box click cell TD", seen);
		}
	}
}
