/*
 * Drives the Web_Box browser of a test form through the Dialog: navigating by URL or by #FileName,
 * numbered commands, standard button callbacks, command status queries, and the DocumentComplete,
 * CommandStateChange and HtmlEvent events passed to registered routines. Events reach the routines
 * only when Application.DoEvents lets the message loop run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quabeto.Fortran;
using Quabeto.VisualClearWin;
using System.Windows.Forms;
using Xunit;

namespace Quabeto.Tests
{
	public class BrowserTests
	{
		/// <summary>
		/// The result WebCommand is expected to give when a command cannot be carried out, such as
		/// going back with no earlier page.
		/// </summary>
		const int Failed = -2147467259;

		/// <summary>
		/// Routine 801 is bound to DocumentComplete and appends the URL of each finished document
		/// to loaded, so a test can compare the whole navigation history in order.
		/// </summary>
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
			var loaded = new List<string>();
			Dialog dlg = Open(loaded);
			dlg.WebNavigate("Web_Box", "http://a/");
			Assert.Equal("", dlg.GetDocumentURL("Web_Box"));// kept until the dialog loads the box
			dlg.Show();
			Assert.Equal("http://a/", dlg.GetDocumentURL("Web_Box"));
			// With no URL and no #FileName yet, WebNavigate throws; once #FileName is set, the
			// same call navigates to that file.
			Assert.Throws<Exception>(() => dlg.WebNavigate("Web_Box"));
			dlg.setStringData("#FileName", "/tmp/page.htm");
			dlg.WebNavigate("Web_Box");
			Assert.Equal("/tmp/page.htm", dlg.GetDocumentURL("Web_Box"));
			Assert.Empty(loaded);// the browser raises its events from the message loop
			Application.DoEvents();
			dlg.CloseDialog();
			Assert.Equal(new[] { "http://a/", "/tmp/page.htm" }, loaded);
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
			Application.DoEvents();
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
			Application.DoEvents();
			dlg.CloseDialog();
			Assert.Equal(new[] { "http://a/", "http://b/", "http://a/", "http://b/", "http://b/", "http://a/" }, loaded);
		}

		[Fact]
		public void DocumentCommandsQueriesAndTable()
		{
			Dialog dlg = Open(new List<string>());
			dlg.Show();
			dlg.WebNavigate("Web_Box", "http://a/");
			Assert.Equal(3, dlg.WebQueryStatusWB("Web_Box", 6));// print: supported and enabled
			Assert.Equal(3, dlg.WebQueryStatus("Web_Box", Dialog.rfBase + 6));
			Assert.Equal(1, dlg.WebQueryStatusWB("Web_Box", 23));// not busy
			Assert.Equal(0, dlg.WebQueryStatusWB("Web_Box", 99));
			Assert.False(dlg.IsDocumentDirty("Web_Box"));
			Assert.Equal(0, dlg.WebCommand("Web_Box", 2000));
			Assert.Equal(7, dlg.WebQueryStatus("Web_Box", 2000));// supported, enabled and latched
			Assert.True(dlg.IsDocumentDirty("Web_Box"));
			// Running 2000 a second time clears the latch, so the status drops back from 7 to 3.
			dlg.WebCommand("Web_Box", 2000);
			Assert.Equal(3, dlg.WebQueryStatus("Web_Box", 2000));
			string s = "x";
			Assert.Equal(0, dlg.WebCommand("Web_Box", 18, "Arial"));
			Assert.Equal(0, dlg.WebQueryString("Web_Box", 18, ref s));
			Assert.Equal("Arial", s);
			string page = Path.GetTempFileName();
			File.WriteAllText(page, "<p>x</p>");
			dlg.WebNavigate("Web_Box", new Uri(page).AbsoluteUri);
			// Loading a new page starts a new document, so the dirty flag left by the earlier
			// commands is gone.
			Assert.False(dlg.IsDocumentDirty("Web_Box"));
			// The user asks for 2 rows and 3 columns.
			Timer t = new Timer { Interval = 100 };
			// WebCommand 2200 below opens a modal dialog and does not return until it closes, so
			// this timer answers from inside that dialog's message loop: it finds the modal form,
			// fills its first two NumericUpDown controls and presses the accept button.
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f.Modal)
					{
						t.Dispose();
						NumericUpDown[] size = f.Controls.OfType<NumericUpDown>().ToArray();
						size[0].Value = 2; size[1].Value = 3;
						f.AcceptButton.PerformClick();
						return;
					}
			};
			t.Start();
			Assert.Equal(0, dlg.WebCommand("Web_Box", 2200));
			Assert.True(dlg.IsDocumentDirty("Web_Box"));
			string row = "<tr><td>&nbsp;</td><td>&nbsp;</td><td>&nbsp;</td></tr>";
			// Two rows of three empty cells follow the page's paragraph, matching the 2 and 3
			// entered in the dialog.
			Assert.Equal("<p>x</p><table border=\"1\">" + row + row + "</table>", ((HTMLDocument)((AxWebBrowser)dlg.GetControl("Web_Box").Controls[0]).Document).html);
			dlg.CloseDialog();
		}

		[Fact]
		public void CommandStateChangeTellsWhichWayCanBeTaken()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.BrowserForm");
			var states = new List<int>();
			// Each state is coded as command * 10 + enable, so command 2 enabled gives 21 and
			// command 1 disabled gives 10.
			RTLibrary1.Register(802, () => { states.Add(dlg.GetIntegerData("#CommandStateChangeCommand") * 10 + dlg.GetIntegerData("#CommandStateChangeEnable")); return 0; });
			dlg.OnEvent("Web_Box", "CommandStateChange", 802);
			dlg.Show();
			dlg.WebNavigate("Web_Box", "http://a/");
			dlg.WebNavigate("Web_Box", "http://b/");
			dlg.WebCommand("Web_Box", 2282);
			Application.DoEvents();
			dlg.CloseDialog();
			Assert.Equal(new[] { 10, 20, 10, 21, 11, 20 }, states);// forward = 1, back = 2
		}

		[Fact]
		public void HtmlEventPassesOnTheDocumentsEvent()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.BrowserForm");
			string seen = null;
			RTLibrary1.Register(803, () => { seen = string.Join(" ", dlg.GetStringData("#Sender"), dlg.GetStringData("#HTMLtype"), dlg.GetStringData("#HTMLid"), dlg.GetStringData("#HTMLtagName")); return 0; });
			dlg.OnEvent("Web_Box", "HtmlEvent", 803);
			dlg.WebNavigate("Web_Box", "http://a/");
			dlg.Show();
			Application.DoEvents();// the page completes and the box adds itself to it as a designer
			// The user clicks on the page.
			System.Drawing.Point p = dlg.GetControl("Web_Box").PointToScreen(new System.Drawing.Point(10, 10));
			// An external tool clicks the left button at 10,10 inside the box, in screen
			// coordinates; the loop then pumps messages up to 100 times 10 ms until the routine
			// has run.
			System.Diagnostics.Process.Start("xdotool", "mousemove " + p.X + " " + p.Y + " click 1").WaitForExit();
			for (int i = 0; i < 100 && seen == null; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
			dlg.CloseDialog();
			Assert.Equal("Web_Box click  BODY", seen);
		}
	}
}
