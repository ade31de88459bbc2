namespace Quabeto.VisualClearWin
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing.Printing;
	using System.Windows.Forms;

	public partial class Dialog
	{
		/// <summary>
		/// Wraps a Fortran routine number, or the name of a standard callback, so that it can be
		/// attached to an event. While the routine runs, the current event is kept in the statics
		/// that GetStringData and GetIntegerData read.
		/// </summary>
		internal class FunctionPointer
		{
			internal static EventArgs eventArgs = null;
			internal static object eventArgs2 = null;
			internal static object Sender = null;
			internal static string Reason = null;
			internal static int CurrentPrintPage = 0;
			internal static int CurrentPrintCopy = 0;
			internal static Drawing CurrentPrintDrawing = null;

			private Dialog dlg;
			internal int fptr;
			private string reason;
			private string stdCallback = null;

			internal FunctionPointer(Dialog dlg, int fptr, string reason)
			{
				this.dlg = dlg;
				this.fptr = fptr;
				this.reason = reason;
			}

			internal FunctionPointer(Dialog dlg, string stdCallback)
			{
				this.dlg = dlg;
				this.stdCallback = stdCallback;
				this.reason = stdCallback;
			}

			/// <summary>
			/// Runs the routine with the event recorded, and puts back the event that was current
			/// before, so the values exist only while the event is handled.
			/// </summary>
			private int Call(object sender, EventArgs e, object e2)
			{
				object oldSender = Sender;
				EventArgs oldArgs = eventArgs;
				object oldArgs2 = eventArgs2;
				string oldReason = Reason;
				// An event of the dialog's own form has the Dialog as its sender.
				Sender = sender == dlg.form ? dlg : sender; eventArgs = e; eventArgs2 = e2; Reason = reason;
				try
				{
					// A routine given later to a toolbar slot that held a standard callback
					// (OnToolbarClick fills its fptr) runs in place of that callback.
					if (stdCallback == null || fptr != 0) return dlg.handleCallback(fptr);
					dlg.StandardCallback(stdCallback, dlg.GetSender());
					return 0;
				}
				finally
				{
					Sender = oldSender; eventArgs = oldArgs; eventArgs2 = oldArgs2; Reason = oldReason;
				}
			}

			private int Call(object sender, EventArgs e) { return Call(sender, e, null); }

			internal void Event(object sender, EventArgs e) { Call(sender, e); }

			// Zero for Yes, One for No and Two for Cancel: any other answer than zero cancels.
			internal void CancelEvent(object sender, CancelEventArgs e) { if (Call(sender, e) != 0) e.Cancel = true; }
			internal void CallbackEvent(object sender, CancelEventArgs e) { if (Call(sender, e) != 0) e.Cancel = true; }

			internal void ChangeUICues(object sender, UICuesEventArgs e) { Call(sender, e); }
			internal void DragDrop(object sender, DragEventArgs e) { Call(sender, e); }
			internal void GiveFeedback(object sender, GiveFeedbackEventArgs e) { Call(sender, e); }
			internal void HelpRequested(object sender, HelpEventArgs e) { if (Call(sender, e) != 0) e.Handled = true; }
			internal void InputLanguageChanged(object sender, InputLanguageChangedEventArgs e) { Call(sender, e); }
			internal void InputLanguageChanging(object sender, InputLanguageChangingEventArgs e) { if (Call(sender, e) != 0) e.Cancel = true; }
			internal void KeyDown(object sender, KeyEventArgs e) { if (Call(sender, e) != 0) e.Handled = true; }
			internal void KeyPress(object sender, KeyPressEventArgs e) { if (Call(sender, e) != 0) e.Handled = true; }
			internal void LayoutEvent(object sender, LayoutEventArgs e) { Call(sender, e); }
			internal void MouseDown(object sender, MouseEventArgs e) { Call(sender, e); }
			internal void Paint(object sender, PaintEventArgs e) { Call(sender, e); }
			internal void QueryAccessibilityHelp(object sender, QueryAccessibilityHelpEventArgs e) { Call(sender, e); }
			internal void QueryContinueDrag(object sender, QueryContinueDragEventArgs e) { Call(sender, e); }
			internal void NodeLabelEditEvent(object sender, NodeLabelEditEventArgs e) { if (Call(sender, e) != 0) e.CancelEdit = true; }
			internal void LabelEditEvent(object sender, LabelEditEventArgs e) { if (Call(sender, e) != 0) e.CancelEdit = true; }
			internal void ColumnClickEvent(object sender, ColumnClickEventArgs e) { Call(sender, e); }
			internal void TreeViewEvent(object sender, TreeViewEventArgs e) { Call(sender, e); }
			internal void TreeViewCancelEvent(object sender, TreeViewCancelEventArgs e) { if (Call(sender, e) != 0) e.Cancel = true; }
			internal void HtmlEvent(object sender, HtmlEventArgs e) { Call(sender, e); }
			internal void PropertyValueChangedEvent(object sender, PropertyValueChangedEventArgs e) { Call(sender, e); }

			internal void CommandStateChangeEvent(object sender, DWebBrowserEvents2_CommandStateChangeEvent e) { Call(sender, null, e); }
			internal void DocumentCompleteEvent(object sender, DWebBrowserEvents2_DocumentCompleteEvent e) { Call(sender, null, e); }

			/// <summary>
			/// Runs once per page. Pages are numbered from 1 after the reset to 0 that starts each
			/// print or preview, and the page is drawn through an unbuffered Drawing.
			/// </summary>
			internal void PrintPage(object sender, PrintPageEventArgs e)
			{
				CurrentPrintPage++;
				// The printer makes the copies, so each page is drawn once, as the first copy.
				CurrentPrintCopy = 1;
				CurrentPrintDrawing = new Drawing(e.Graphics);
				try { Call(sender, e); }
				finally
				{
					CurrentPrintDrawing.Dispose(true);
					CurrentPrintDrawing = null;
				}
			}

			/// <summary>Runs the callback held in the toolbar's Tag for the clicked button.</summary>
			internal void ToolbarEvent(object sender, ToolBarButtonClickEventArgs e)
			{
				ToolBar toolbar = (ToolBar)sender;
				ArrayList list = (ArrayList)toolbar.Tag;
				int index = toolbar.Buttons.IndexOf(e.Button);
				if (list == null || index < 0 || index >= list.Count) return;
				FunctionPointer fp = (FunctionPointer)list[index];
				if (fp != null) fp.Call(sender, e);
			}

			/// <summary>Sends the key press of the item's shortcut, whose name is the reason.</summary>
			internal void EmulateKeyEvent(object sender, EventArgs e)
			{
				Keys keys = (Keys)(Shortcut)Enum.Parse(typeof(Shortcut), reason);
				string s = "";
				if ((keys & Keys.Control) != 0) s += "^";
				if ((keys & Keys.Shift) != 0) s += "+";
				if ((keys & Keys.Alt) != 0) s += "%";
				Keys code = keys & Keys.KeyCode;
				if (code >= Keys.A && code <= Keys.Z) s += code.ToString().ToLower();
				else if (code >= Keys.D0 && code <= Keys.D9) s += (char)('0' + (code - Keys.D0));
				else if (code == Keys.Back) s += "{BACKSPACE}";
				else s += "{" + code.ToString().ToUpper() + "}";
				SendKeys.Send(s);
			}

			/// <summary>Tells the user that the item has no callback.</summary>
			internal void ErrorEvent(object sender, EventArgs e)
			{
				MenuItem item = sender as MenuItem;
				string name = item != null ? dlg.GetMenuObjectName(item) : null;
				MessageBox.Show("ERROR:The menu item " + (name ?? (item != null ? item.Text : "")) + " has no callback.", "Visual ClearWin");
			}

			/// <summary>Lists the tabbed-MDI windows under the Windows item as its menu opens.</summary>
			internal void PopupEvent(object sender, EventArgs e)
			{
				dlg.UpdateWindowList();
			}
		}
	}
}
