/*
 * Exercises how the Dialog calls back registered routines for button, menu, timer, toolbar, form
 * and print events, and the standard callbacks used when no routine is bound. Open binds the given
 * routine number to a delegate that appends "Sender:Event," to seen, and Raise fires a protected
 * On<Event> method as a user action would.
 */
using Quabeto.Fortran;
using Quabeto.VisualClearWin;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestForms;
using Xunit;

namespace Quabeto.Tests
{
	public class CallbackTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so seen starts empty every time.
		/// </summary>
		string seen = "";

		Dialog Open(out CallbackForm f, int fptr)
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.CallbackForm");
			f = (CallbackForm)dlg.GetForm();
			// The routine notes who called it and why, as a Fortran callback would ask.
			RTLibrary1.Register(fptr, () => { seen += dlg.GetStringData("#Sender") + ":" + dlg.GetStringData("#Event") + ","; return 0; });
			return dlg;
		}

		// Raises an event as the user's action would, through the object's protected On<Event>.
		static void Raise(object o, string method, EventArgs e)
		{
			// The method is looked up with exactly e's runtime type as its one parameter, so the
			// args passed must be of the type the On<Event> method declares.
			o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(o, new object[] { e });
		}

		[Fact]
		public void OnClickOnAButtonAMenuItemAndATimerNamesTheSenderAndTheEvent()
		{
			CallbackForm f; Dialog dlg = Open(out f, 101);
			// The timer is reported with the event name Click, the same as the button and the menu
			// item.
			dlg.OnClick("Go_Button", 101); dlg.OnClick("Go_Item", 101); dlg.OnTick("Tick_Timer", 101);
			f.Go_Item.PerformClick();  // nothing is called back before the form is loaded
			dlg.Show();
			f.Go_Button.PerformClick(); f.Go_Item.PerformClick();
			f.Tick_Timer.Start();
			// Pumps messages up to 200 times 5 ms until the timer calls back; StartsWith allows
			// for further ticks.
			for (int i = 0; i < 200 && !seen.Contains("Timer"); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
			f.Tick_Timer.Stop();
			dlg.CloseDialog();
			Assert.StartsWith("Go_Button:Click,Go_Item:Click,Tick_Timer:Click,", seen);
		}

		[Fact]
		public void MouseDownGivesThePointerOnlyWhileTheEventRuns()
		{
			CallbackForm f; Dialog dlg = Open(out f, 102);
			RTLibrary1.Register(112, () => { seen += dlg.GetIntegerData("#MouseX") + "," + dlg.GetIntegerData("#MouseY"); return 0; });
			dlg.OnEvent("Go_Button", "MouseDown", 112);
			dlg.Show();
			// The args give the left button, one click, x 5, y 7 and no wheel delta, which the
			// routine reads back as 5,7.
			Raise(f.Go_Button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 7, 0));
			Assert.Throws<Exception>(() => dlg.GetIntegerData("#MouseX"));
			dlg.CloseDialog();
			Assert.Equal("5,7", seen);
		}

		[Fact]
		public void FormEventCallbackCancelsClosingWithANonZeroResult()
		{
			CallbackForm f; Dialog dlg = Open(out f, 103);
			int answer = 1;
			RTLibrary1.Register(113, () => { seen += dlg.GetStringData("#Event") + ","; return answer; });
			// Closing gets routine 113, which records only the event name and returns answer;
			// Resize gets the routine from Open, which records sender and event.
			dlg.OnEvent("Closing", 113); dlg.OnEvent("Resize", 103);
			dlg.Show();
			f.Width += 10;
			dlg.CloseDialog();
			// The routine returned 1, so the first close was cancelled and the form is still
			// visible.
			Assert.True(f.Visible);
			answer = 0;
			dlg.CloseDialog();
			Assert.False(f.Visible);
			Assert.Equal("CallbackForm:Resize,Closing,Closing,", seen);
		}

		[Fact]
		public void ToolbarButtonNamedForAStandardCallbackRunsItUntilGivenARoutine()
		{
			CallbackForm f; Dialog dlg = Open(out f, 104);
			dlg.Show();
			f.Name_Box.Text = "abc";
			// With no routine bound, the Edit_SelectAll button runs the standard select-all,
			// selecting all three characters of abc in Name_Box.
			Raise(f.Tool_Bar, "OnButtonClick", new ToolBarButtonClickEventArgs(f.Edit_SelectAll));
			Assert.Equal(3, f.Name_Box.SelectionLength);
			f.Name_Box.Select(0, 0);
			// Binding a routine to the button's name replaces the standard callback, so the next
			// click leaves the selection empty and calls the routine.
			dlg.OnClick("Edit_SelectAll", 104);
			Raise(f.Tool_Bar, "OnButtonClick", new ToolBarButtonClickEventArgs(f.Edit_SelectAll));
			dlg.CloseDialog();
			Assert.Equal(0, f.Name_Box.SelectionLength);
			Assert.StartsWith("Edit_SelectAll:", seen);
		}

		[Fact]
		public void OnCheckedChangedAndOnScrollRunTheRoutine()
		{
			CallbackForm f; Dialog dlg = Open(out f, 105);
			dlg.OnCheckedChanged("Pick_Radio", 105); dlg.OnScroll("Level_Track", 105);
			dlg.Show();
			f.Pick_Radio.Checked = true;
			Raise(f.Level_Track, "OnScroll", EventArgs.Empty);
			dlg.CloseDialog();
			Assert.Equal("Pick_Radio:CheckedChanged,Level_Track:OnScroll,", seen);
		}

		[Fact]
		public void CallCallbackReturnsTheRegisteredRoutinesResult()
		{
			CallbackForm f; Dialog dlg = Open(out f, 106);
			RTLibrary1.Register(116, () => 42);
			dlg.RegisterCallback("Answer", 116);
			dlg.Show();
			Assert.Equal(42, Dialog.CallCallback(dlg, "Answer"));
			// A name never passed to RegisterCallback throws instead of returning a value.
			Assert.Throws<Exception>(() => Dialog.CallCallback(dlg, "Nothing"));
			dlg.CloseDialog();
		}

		[Fact]
		public void CreatingCallbackThatAnswersNoCancelsNew()
		{
			// The frame is MDI: in SDI, New first brings the recent-file list up to date.
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.CallbackMdiForm");
			RTLibrary1.Register(107, () => { seen += dlg.GetStringData("#Sender") + ":" + dlg.GetStringData("#FileType"); return 1; });
			dlg.OnEvent("Create_Child", 107);
			dlg.Show();
			// Had New gone on, it would throw for want of a CreateMdiChild in the callback.
			dlg.StandardCallback("New", null);
			dlg.CloseDialog();
			Assert.Equal("CallbackMdiForm:[New]", seen);
		}

		[Fact]
		public void FilePrintPrintsTheTextBoxPagesToThePdfPrinter()
		{
			CallbackForm f; Dialog dlg = Open(out f, 108);
			int pages = 0;
			RTLibrary1.Register(118, () => { pages = dlg.GetIntegerData("#PageNumber"); dlg.PrintText("Name_Box"); return 0; });
			dlg.OnPrintPage("Print_Document", 118);
			dlg.Show();
			f.Name_Box.Text = "First line\r\n" + string.Concat(Enumerable.Range(2, 38).Select(i => "Line " + i + "\r\n")) + "Last line";
			// The user clicks OK in the print dialog; the PDF printer, the default one, writes the pages under ~/PDF.
			DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF"));
			DateTime start = DateTime.Now.AddSeconds(-1);
			DialogJobsTests.Answer(m => DialogJobsTests.Press(m, "OK"));
			f.File_Print.PerformClick();
			dlg.CloseDialog();
			// CUPS prints in the background: wait for the new PDF to be written to its end.
			FileInfo pdf = null;
			// Polls every 100 ms for up to 60 s until a PDF newer than start ends with the %%EOF
			// marker, so a half-written file is never read.
			for (int i = 0; i < 600 && pdf == null; i++, System.Threading.Thread.Sleep(100))
				pdf = dir.GetFiles("*.pdf").FirstOrDefault(p => p.LastWriteTime > start && File.ReadAllText(p.FullName).TrimEnd().EndsWith("%%EOF"));
			Assert.NotNull(pdf);
			Process text = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf.FullName + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
			string[] read = text.StandardOutput.ReadToEnd().Split('\f');
			// pages holds the last #PageNumber the print routine saw; pdftotext ends each page
			// with a form feed, so splitting on it gives one piece more than the page count.
			Assert.Equal(pages, read.Length - 1);
			Assert.Contains("First line", read[0]);
			Assert.Contains("Last line", read[pages - 1]);
		}
	
		[Fact]
		public void UnwiredMenuItemTellsTheUserItHasNoCallback()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.UnwiredMenuForm");
			dlg.Show();
			// The user reads the message box and clicks OK.
			DialogJobsTests.Answer(f =>
			{
				// Mono's message box paints its text, which it keeps in a field.
				foreach (FieldInfo fi in f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
					if (fi.FieldType == typeof(string)) seen += fi.GetValue(f);
				seen += "|" + f.Text;
				foreach (Control c in f.Controls) if (c is Button) ((Button)c).PerformClick();
			});
			((UnwiredMenuForm)dlg.GetForm()).Idle.PerformClick();
			dlg.CloseDialog();
			Assert.Equal("ERROR:The menu item Idle has no callback.|Visual ClearWin", seen);
		}
	}
}
