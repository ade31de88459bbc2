/*
 * Drives a Dialog through the calls a Fortran program makes on it, one test per group of jobs:
 * forms, control states, text, trees, fonts and colours, files, processes and named data. Open
 * starts the runtime and shows the shared test form. Find walks the control tree so helpers can
 * reach nested buttons and combo boxes by type and text. A modal dialog blocks the calling line,
 * so Answer must be armed before the call that opens it. Its timer answers from inside the modal
 * loop and keeps any exception in the static failure field, which tests clear first and check
 * last.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Quabeto.Fortran;
using Quabeto.VisualClearWin;
using Xunit;

// Mono's WinForms (and fontconfig under it) crash when two test classes drive forms at once.

namespace Quabeto.Tests
{
	/// <summary>
	/// The Dialog's jobs, run as a Fortran program runs them. Modal dialogs are answered from a
	/// timer inside their own modal loop, as a user would.
	/// </summary>
	public class DialogJobsTests
	{
		/// <summary>
		/// Every file a test writes goes under the temp directory with one shared prefix, so a file
		/// saved in one step can be named again in a later one; Temp("a.txt") ends in i9jobs_a.txt.
		/// </summary>
		static string Temp(string name) { return Path.Combine(Path.GetTempPath(), "i9jobs_" + name); }

		/// <summary>
		/// Program.Start runs before CreateDialog here as in every test, and the form is shown
		/// modelessly so later calls can set and read its controls without blocking.
		/// </summary>
		static Dialog Open()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.DialogJobsForm");
			dlg.Show();
			return dlg;
		}

		/// <summary>
		/// Depth first: each child is tested before its own children, so a match nested in an
		/// earlier child wins over a later sibling; null when nothing matches.
		/// </summary>
		static Control Find(Control c, Func<Control, bool> match)
		{
			foreach (Control k in c.Controls) { if (match(k)) return k; Control r = Find(k, match); if (r != null) return r; }
			return null;
		}

		/// <summary>
		/// If no button has exactly this text, the cast result is null and the call throws, which
		/// inside Answer ends up in failure.
		/// </summary>
		internal static void Press(Form f, string text) { ((Button)Find(f, k => k is Button && k.Text == text)).PerformClick(); }

		/// <summary>
		/// Keeps an exception raised while answering inside a modal loop, where an assertion could
		/// not reach the test; tests set it to null first and assert it is still null at the end.
		/// </summary>
		static Exception failure;
		/// <summary>
		/// Must be called before the call that shows the dialog, because that call does not return
		/// until the dialog closes.
		/// </summary>
		internal static void Answer(Action<Form> answer)
		{
			Timer t = new Timer { Interval = 50 };
			t.Tick += (s, e) => {
				// The newest open form is the one answered; while it is not yet modal the tick
				// returns and the timer tries again 50 ms later, so no answer goes to the main
				// form.
				Form f = Application.OpenForms[Application.OpenForms.Count - 1];
				if (!f.Modal) return;
				// Stopped before answering, so a later tick cannot answer the next dialog as well.
				t.Stop(); t.Dispose();
				// Closing the form ends its modal loop, so the test goes on and its final null
				// check on failure reports the error.
				try { answer(f); } catch (Exception ex) { failure = ex; f.Close(); }
			};
			t.Start();
		}

		/// <summary>Types a file name into a file dialog and presses Open or Save.</summary>
		static void FileName(Form f, string name)
		{
			// The name goes into the editable combo box; a DropDownList combo box is passed over,
			// since its text cannot be typed.
			Find(f, k => k is ComboBox && ((ComboBox)k).DropDownStyle == ComboBoxStyle.DropDown).Text = name;
			// A save dialog is told from an open one by whether it has a Save button.
			Press(f, Find(f, k => k is Button && k.Text == "Save") != null ? "Save" : "Open");
		}

		/// <summary>
		/// Covers a dialog's life: caption, owner of a child dialog, a modal dialog ended by the
		/// Exit callback, a form shown as a message box, a message box answer, and closing by a
		/// button.
		/// </summary>
		[Fact]
		public void DialogsAreCreatedShownAnsweredAndClosed()
		{
			failure = null;
			Dialog main = Open();
			main.SetCaption("Main");
			Assert.Equal("Main", main.GetCaption());
			main.BringToFront();
			Dialog small = Dialog.CreateDialog(main, "TestForms.DialogJobsSmallForm");
			Assert.Same(main.GetForm(), small.GetForm().Owner);
			// Binding Exit to Ok_Exit lets the OK press end the modal loop; ShowDialog is expected
			// to return 0 for it.
			small.OnClick("Ok_Exit", "Exit");
			Answer(f => Press(f, "OK"));
			Assert.Equal(0, small.ShowDialog());
			string shown = null;
			// The form shown as a message box is closed directly; its Name proves the named form
			// was the one shown.
			Answer(f => { shown = f.Name; f.Close(); });
			Dialog.ShowMessageBox("TestForms.DialogJobsSmallForm");
			Assert.Equal("DialogJobsSmallForm", shown);
			// 0x24 is YesNo with the Question icon; No answers 7.
			Answer(f => { shown = f.Text; Press(f, "No"); });
			Assert.Equal(7, Dialog.MessageBoxShow("Go on?", 0x24));
			Assert.Equal("Visual ClearWin", shown);
			Assert.Null(failure);
			main.OnClick("Quit_Button", "Exit");
			((Button)main.GetControl("Quit_Button")).PerformClick();
			Assert.True(main.GetForm().IsDisposed);
			// A string that is not wholly an integer gives 0, and LastError then reports 1.
			Assert.Equal(0, Dialog.ToInteger("4x"));
			Assert.Equal(1, Dialog.LastError());
		}

		/// <summary>
		/// Unsafe because GetControlSize and GetControlLocation write through int pointers, as a
		/// Fortran caller passes its variables.
		/// </summary>
		[Fact]
		public unsafe void ControlStatesAreSetAndRead()
		{
			Dialog dlg = Open();
			foreach (string n in new[] { "Check", "Radio", "Option" })
			{
				dlg.SetChecked(n, true);
				Assert.True(dlg.IsChecked(n));
			}
			dlg.SetEnabled("Tool_Bold", false);
			Assert.False(dlg.IsEnabled("Tool_Bold"));
			dlg.SetPushed("Tool_Plain", true);
			Assert.True(dlg.IsPushed("Tool_Plain"));
			// A routine started by the timer stops it with an interval of 0.
			int ticks = 0;
			// The routine is registered under a number and bound by that number with OnTick; since
			// it stops the timer from within its first tick, ticks should end at exactly 1.
			RTLibrary1.Register(901, () => { ticks++; dlg.SetTimer("Clock", 0); return 0; });
			dlg.OnTick("Clock", 901);
			dlg.SetTimer("Clock", 20);
			// Pumps messages for up to about a second (100 rounds of 10 ms) until the first tick,
			// since the timer only ticks while this thread processes messages.
			for (int i = 0; i < 100 && ticks == 0; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
			Assert.Equal(1, ticks);
			// An interval of 0 is expected to leave the timer disabled, read back through
			// IsEnabled.
			Assert.False(dlg.IsEnabled("Clock"));
			dlg.ShowItem("Go_Button", false);
			Assert.False(dlg.GetControl("Go_Button").Visible);
			dlg.Focus("Plain_Box");
			Assert.True(dlg.GetControl("Plain_Box").Focused);
			dlg.SetCursor("List", "Hand");
			Assert.Same(Cursors.Hand, dlg.GetControl("List").Cursor);
			// ARGB packs alpha, red, green and blue into one int; the asserts compare with
			// Color.FromArgb(1, 2, 3), whose alpha is 255.
			dlg.SetProperty("List", "ForeColor", Dialog.ARGB(255, 1, 2, 3));
			dlg.SetProperty("List", "BackColor", Dialog.ARGB(255, 4, 5, 6));
			Assert.Equal(Color.FromArgb(1, 2, 3), dlg.GetControl("List").ForeColor);
			Assert.Equal(Color.FromArgb(4, 5, 6), dlg.GetControl("List").BackColor);
			dlg.SetState("List", "SmallIcon");
			Assert.Equal(View.SmallIcon, ((ListView)dlg.GetControl("List")).View);
			dlg.SetControlSize("List", 90, 50);
			dlg.SetControlLocation("List", 5, 105);
			int w, h, x, y;
			// The pointers are to locals on the stack, so no fixed block is needed.
			dlg.GetControlSize("List", &w, &h);
			dlg.GetControlLocation("List", &x, &y);
			Assert.Equal(new[] { 90, 50, 5, 105 }, new[] { w, h, x, y });
			// Rich_Box pivots horizontally and Tree both ways, keeping their margins.
			Control rich = dlg.GetControl("Rich_Box"), tree = dlg.GetControl("Tree");
			Size r = rich.Size, t = tree.Size;
			// Growing the form by 100 by 50 should widen Rich_Box by 100 only and grow Tree by
			// both amounts.
			dlg.GetForm().Size += new Size(100, 50);
			Assert.Equal(r + new Size(100, 0), rich.Size);
			Assert.Equal(t + new Size(100, 50), tree.Size);
			dlg.CloseDialog();
			// Menu items are found by their field names (the menu form is not shown).
			Dialog menu = Dialog.CreateDialog("TestForms.DialogJobsMenuForm");
			menu.SetChecked("Edit_Item", true);
			Assert.True(menu.IsChecked("Edit_Item"));
			menu.SetEnabled("Edit_Item", false);
			Assert.False(menu.IsEnabled("Edit_Item"));
			menu.SetText("Edit_Item", "Change");
			Assert.Equal("Change", menu.GetText("Edit_Item"));
			// File_Exit is bound to the "Exit" standard callback by its name.
			((MenuItem)menu.GetForm().GetType().GetField("File_Exit").GetValue(menu.GetForm())).PerformClick();
			// The Exit callback is expected to set DialogResult to OK even though this form was
			// never shown.
			Assert.Equal(DialogResult.OK, menu.GetForm().DialogResult);
		}

		[Fact]
		public void TextIsSetAppendedSavedLoadedFoundAndStyled()
		{
			Dialog dlg = Open();
			dlg.SetText("Plain_Box", "a");
			dlg.AppendText("Plain_Box", "b");
			dlg.AppendLine("Plain_Box", "c");
			// AppendLine adds its text then a line end: a, then b, then c with CR LF gives abc
			// followed by CR LF.
			Assert.Equal("abc\r\n", dlg.GetText("Plain_Box"));
			dlg.SetText("Status_Panel", "Busy");
			Assert.Equal("Busy", dlg.GetText("Status_Panel"));
			// Plain text through a Text_Box, and .txt and .rtf through a RichText_Box.
			dlg.SetText("Edit_Box", "one Two two one");
			dlg.SaveText("Edit_Box", Temp("a.txt"));
			dlg.SetText("Edit_Box", "");
			dlg.LoadText("Edit_Box", Temp("a.txt"));
			dlg.LoadText("Rich_Box", Temp("a.txt"));
			// The file saved from the plain box is loaded into both boxes; saving the rich box
			// under a .rtf name writes rich text format, as the header check shows.
			dlg.SaveText("Rich_Box", Temp("a.rtf"));
			Assert.StartsWith("{\\rtf", File.ReadAllText(Temp("a.rtf")));
			// SetStringData throws for #FileName (see the last test), so the lower-case
			// setStringData sets it here, and LoadText with no file name is expected to read that
			// one.
			dlg.setStringData("#FileName", Temp("a.rtf"));
			dlg.SetText("Rich_Box", "");
			dlg.LoadText("Rich_Box");
			Assert.Equal("one Two two one", dlg.GetText("Edit_Box"));
			// The rich box may keep a trailing newline after loading, so it is trimmed before
			// comparing.
			Assert.Equal("one Two two one", dlg.GetText("Rich_Box").TrimEnd('\n'));
			dlg.LoadText("Edit_Box", Temp("missing.txt"));
			// A missing file is expected to set LastError to 100 rather than throw.
			Assert.Equal(100, Dialog.LastError());
			// Find in a Text_Box: forward from the selection, matching case, whole words, wrapping.
			TextBoxBase edit = (TextBoxBase)dlg.GetControl("Edit_Box");
			// In one Two two one, with the caret at 0 a forward search finds Two at 4 (case
			// ignored), then two at 8, then wraps to 4 and reports the wrap as LastError 1; from
			// 4, MatchCase skips to 8 and Reverse comes back to 4.
			edit.Select(0, 0);
			Assert.Equal(4, dlg.FindText("Edit_Box", "two", 0));
			Assert.Equal(8, dlg.FindText("Edit_Box", "two", 0));
			Assert.Equal(4, dlg.FindText("Edit_Box", "two", 0));
			Assert.Equal(1, Dialog.LastError());
			Assert.Equal(8, dlg.FindText("Edit_Box", "two", (int)RichTextBoxFinds.MatchCase));
			Assert.Equal(4, dlg.FindText("Edit_Box", "two", (int)RichTextBoxFinds.Reverse));
			// on occurs only inside one, so a whole-word search fails with -1 in either direction.
			Assert.Equal(-1, dlg.FindText("Edit_Box", "on", (int)RichTextBoxFinds.WholeWord));
			Assert.Equal(-1, dlg.FindText("Edit_Box", "on", (int)(RichTextBoxFinds.WholeWord | RichTextBoxFinds.Reverse)));
			// Offset 4 length 3 covers Two, which ReplaceText swaps for 2.
			edit.Select(4, 3);
			dlg.ReplaceText("Edit_Box", "2");
			Assert.Equal("one 2 two one", dlg.GetText("Edit_Box"));
			((TextBoxBase)dlg.GetControl("Plain_Box")).Select(0, 1);
			dlg.ReplaceText("Plain_Box", "z");
			Assert.Equal("zbc\r\n", dlg.GetText("Plain_Box"));
			// Text dropped on a Text_Box that allows it replaces its text.
			edit.AllowDrop = true;
			// OnDragDrop is protected, so reflection raises it with a text payload as a real drop
			// would.
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(edit,
				new object[] { new DragEventArgs(new DataObject(DataFormats.Text, "dropped"), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
			Assert.Equal("dropped", dlg.GetText("Edit_Box"));
			// Find in a RichText_Box selects the match, which ReplaceText then replaces.
			dlg.SetText("Rich_Box", "red green red blue");
			// In red green red blue, red sits at 0 and 10: forward finds give 0, 10, then 0 with
			// LastError 1; a reverse find from 0 wraps to 10 with LastError 2, then reaches 0.
			Assert.Equal(0, dlg.FindText("Rich_Box", "red", 0));
			Assert.Equal(10, dlg.FindText("Rich_Box", "red", 0));
			Assert.Equal(0, dlg.FindText("Rich_Box", "red", 0));
			Assert.Equal(1, Dialog.LastError());
			Assert.Equal(10, dlg.FindText("Rich_Box", "red", (int)RichTextBoxFinds.Reverse));
			Assert.Equal(2, Dialog.LastError());
			Assert.Equal(0, dlg.FindText("Rich_Box", "red", (int)RichTextBoxFinds.Reverse));
			// The last find left red at 0 selected, so it becomes BLUE.
			dlg.ReplaceText("Rich_Box", "BLUE");
			Assert.Equal("BLUE green red blue", dlg.GetText("Rich_Box"));
			// Styles on words in the box's own font, three in a row on one word, then on the word at
			// the caret by standard callback and by toolbar button; the box still paints.
			RichTextBox rich = (RichTextBox)dlg.GetControl("Rich_Box");
			// Word offsets: alpha 0 to 4, beta 6 to 9, gamma 11 to 15, delta 17 to 21; each Select
			// below covers whole words.
			rich.Text = "alpha beta gamma delta";
			rich.Select(17, 5); dlg.SetTextSize("Rich_Box", 14);
			rich.Select(11, 5); dlg.SetTextFontFamily("Rich_Box", "DejaVu Serif");
			// Styles on selections of several faces and sizes.
			rich.Select(11, 11); dlg.StandardCallback("Italic");
			Assert.True(dlg.IsTextState("Rich_Box", "Italic"));
			rich.Select(0, 5); dlg.SetTextFontFamily("Rich_Box", "DejaVu Serif");
			rich.Select(0, 10); dlg.ToggleTextState("Rich_Box", "Italic");
			Assert.True(dlg.IsTextState("Rich_Box", "Italic"));
			// beta alone gets bold, then size 14, then a face; each step must keep what the
			// earlier ones set.
			rich.Select(6, 4);
			dlg.ToggleTextState("Rich_Box", "Bold");
			dlg.SetTextSize("Rich_Box", 14);
			dlg.SetTextFontFamily("Rich_Box", "DejaVu Serif");
			Assert.True(dlg.IsTextState("Rich_Box", "Bold"));
			Assert.Equal(14, dlg.GetTextSize("Rich_Box"));
			Assert.Equal("DejaVu Serif", dlg.GetTextFontFamily("Rich_Box"));
			foreach (string style in new[] { "Underline", "Strikeout" })
			{
				// A caret at 1 with nothing selected is expected to select the whole word alpha,
				// length 5, before styling it.
				rich.Select(1, 0);
				dlg.StandardCallback(style);
				Assert.Equal(5, rich.SelectionLength);
				Assert.True(dlg.IsTextState("Rich_Box", style));
			}
			rich.Select(1, 0);
			ToolBar tools = (ToolBar)dlg.GetControl("Tools");
			// OnButtonClick is protected, so reflection clicks the first toolbar button; it is
			// expected to bold the word at the caret and show as pushed.
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(tools, new object[] { new ToolBarButtonClickEventArgs(tools.Buttons[0]) });
			Assert.True(dlg.IsTextState("Rich_Box", "Bold"));
			Assert.True(dlg.IsPushed("Tool_Bold"));
			// The word at the caret on a word-wrapped line.
			rich.Text = "one two three four five six seven eight nine ten";
			// Offset 42 falls inside nine, which runs from 40 to 43.
			rich.Select(42, 0);
			dlg.StandardCallback("Bold");
			Assert.Equal("nine", rich.SelectedText);
			Assert.True(dlg.IsTextState("Rich_Box", "Bold"));
			// An unknown state throws a plain Exception whose message names the method and the
			// state.
			Assert.Equal("IsTextState does not recognise the state Shadow.", Assert.Throws<Exception>(() => dlg.IsTextState("Rich_Box", "Shadow")).Message);
			dlg.IsTextState("Rich_Box", "Bold");
			rich.DrawToBitmap(new Bitmap(rich.Width, rich.Height), rich.ClientRectangle);
			dlg.CloseDialog();
		}

		/// <summary>
		/// Runs the same steps on Plain_Tree and on Tree; Tree is also linked to a Fortran integer.
		/// </summary>
		[Fact]
		public unsafe void TreesAreBuiltMovedSavedAndLoaded()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.DialogJobsForm");
			// item starts at 7, so reading -1 after Show proves the link is written at show time
			// with nothing selected.
			int item = 7;
			dlg.LinkInteger("Tree", &item);
			dlg.Show();
			Assert.Equal(-1, item);
			foreach (string n in new[] { "Plain_Tree", "Tree" })
			{
				dlg.AppendNode(n, "A");
				dlg.AppendNode(n, "A1");
				dlg.AppendNode(n, "A11");
				// Each AppendNode adds a child under the selection and selects it, nesting A, A1,
				// A11; two SelectParentNode calls climb back to A, and InsertNode puts Z first at
				// top level and selects it.
				dlg.SelectParentNode(n);
				dlg.SelectParentNode(n);
				dlg.InsertNode(n, "Z");
				Assert.Equal("Z", dlg.GetText(n));
				dlg.SelectNode(n, "A\\A1");
				Assert.Equal("A\\A1", dlg.GetNodeFullPath(n));
				// The data may hold the | separator; the saved line for A1 keeps data|1 whole as
				// its last field.
				dlg.SetNodeData(n, "data|1");
				Assert.Equal("data|1", dlg.GetNodeData(n));
				dlg.SetNodeImageIndex(n, 2, 3);
				dlg.SetNodeState(n, "Checked");
				dlg.ExpandAll(n, true);
				Assert.True(dlg.IsNodeState(n, "Expanded"));
				// Mono counts a leaf as expanded after ExpandAll; Tree shows only a node with
				// children one image higher.
				int image, selected;
				dlg.SelectNode(n, "A\\A1\\A11");
				dlg.SetNodeImageIndex(n, 0, 1);
				dlg.GetNodeImageIndex(n, out image, out selected);
				Assert.Equal(new[] { 0, 1 }, new[] { image, selected });
				dlg.SelectNode(n, "A\\A1");
				dlg.SaveTree(n, Temp(n));
				string saved = File.ReadAllText(Temp(n));
				// Lines run in pre-order: text, depth, a third field that differs only for A1
				// whose state was set, the two image indices (-1 when unset) and the data;
				// carriage returns are dropped so either line end passes.
				Assert.Equal("Z|0|1|-1|-1|\nA|0|1|-1|-1|\nA1|1|7|2|3|data|1\nA11|2|1|0|1|\n", saved.Replace("\r", ""));
				// Z moves down and back up, A moves under Z and back out, then A1 is removed.
				dlg.SelectNode(n, "Z");
				// Z is first at top level, so Down puts A first and Up restores the order; Right
				// moves A under the node above it, Z, and Left brings it back.
				dlg.MoveNode(n, "Down");
				Assert.Equal("A", ((TreeView)dlg.GetControl(n)).Nodes[0].Text);
				dlg.MoveNode(n, "Up");
				dlg.SelectNode(n, "A");
				dlg.MoveNode(n, "Right");
				Assert.Equal("Z\\A", dlg.GetNodeFullPath(n));
				dlg.MoveNode(n, "Left");
				Assert.Equal("A", dlg.GetNodeFullPath(n));
				dlg.SelectNode(n, "A\\A1");
				// Removing A1 takes A11 with it and leaves no selection, so the second RemoveNode
				// fails with LastError 1.
				dlg.RemoveNode(n);
				Assert.Null(((TreeView)dlg.GetControl(n)).SelectedNode);
				dlg.RemoveNode(n);
				Assert.Equal(1, Dialog.LastError());
				// The tree loads whatever is selected, here a new node under A.
				dlg.SelectNode(n, "A");
				dlg.AppendNode(n, "A2");
				dlg.LoadTree(n, Temp(n));
				Assert.Equal(0, Dialog.LastError());
				// After loading, the selection reads the indices 2 and 3 saved for A1, and a fresh
				// save matches the first file exactly.
				dlg.GetNodeImageIndex(n, out image, out selected);
				Assert.Equal(new[] { 2, 3 }, new[] { image, selected });
				dlg.SaveTree(n, Temp(n));
				Assert.Equal(saved, File.ReadAllText(Temp(n)));
			}
			// The Tree_View's link holds the pre-order number of its selection, both ways.
			Assert.Equal(2, item);
			item = 3;
			// Writing 3 and refreshing selects node 3, A11.
			dlg.RefreshInteger(&item);
			Assert.Equal("A11", dlg.GetText("Tree"));
			int other = 0;
			// Linking a variable holding 0 selects node 0, Z, so the link is read when it is made.
			dlg.LinkInteger("Tree", &other);
			Assert.Equal("Z", dlg.GetText("Tree"));
			// RemoveNode leaves the link on the tree's selection, none; Clear leaves nothing selected.
			dlg.SelectNode("Tree", "A\\A1\\A11");
			dlg.RemoveNode("Tree");
			Assert.Equal(-1, other);
			dlg.SelectNode("Tree", "A\\A1");
			// Clear empties the tree, so the next AppendNode makes a top-level node and selects
			// it.
			dlg.Clear("Tree");
			dlg.AppendNode("Tree", "Fresh");
			Assert.Equal("Fresh", dlg.GetNodeFullPath("Tree"));
			dlg.CloseDialog();
		}

		/// <summary>
		/// Marked unsafe for the int pointer ShowColourDialog writes through.
		/// </summary>
		[Fact]
		public unsafe void FontsAndColoursAreChosen()
		{
			failure = null;
			Dialog dlg = Open();
			int c = Dialog.ARGB(255, 18, 52, 86);
			dlg.PopulateFontCombo("Font_Combo");
			// This assertion needs that face installed on the test machine.
			Assert.Contains("DejaVu Serif", ((ComboBox)dlg.GetControl("Font_Combo")).Items.Cast<string>());
			dlg.SetFontName("Plain_Box", "DejaVu Serif");
			Assert.Equal("DejaVu Serif", dlg.GetFontName("Plain_Box"));
			// SetFontName also sets a FontDialog's font, which ChooseFont and SetControlFont then give.
			dlg.SetFontName("Font_Dialog", "DejaVu Sans Mono");
			Answer(f => Press(f, "OK"));
			dlg.ChooseFont("Edit_Box", "Font_Dialog");
			Assert.Equal("DejaVu Sans Mono", dlg.GetFontName("Edit_Box"));
			Answer(f => Press(f, "Cancel"));
			// Cancel makes ShowFontDialog return 2; the font set earlier is still what
			// SetControlFont gives the button.
			Assert.Equal(2, dlg.ShowFontDialog());
			dlg.SetControlFont("Go_Button");
			Assert.Equal("DejaVu Sans Mono", dlg.GetFontName("Go_Button"));
			// Each control keeps its font when the user picks another for the next one.
			Answer(f => {
				// The dialog's family list is found by the face it shows selected, the one chosen
				// last, and the answer switches it to another face.
				ListBox family = (ListBox)Find(f, k => k is ListBox && k.Text == "DejaVu Sans Mono");
				family.SelectedIndex = family.FindStringExact("DejaVu Sans"); Press(f, "OK");
			});
			dlg.ChooseFont("Plain_Box");
			Assert.Equal("DejaVu Sans", dlg.GetFontName("Plain_Box"));
			dlg.SetProperty("Edit_Box", "ForeColor", c);
			// ARGB(255, 18, 52, 86) packs to 0xFF123456: alpha in the top byte, then red 0x12,
			// green 0x34 and blue 0x56, which RedValue, GreenValue and BlueValue take back out.
			Assert.Equal(unchecked((int)0xFF123456), c);
			Assert.Equal(new[] { 0x12, 0x34, 0x56 }, new[] { Dialog.RedValue(c), Dialog.GreenValue(c), Dialog.BlueValue(c) });
			Answer(f => Press(f, "OK"));
			// OK makes ShowColourDialog return 1 and write the chosen colour back through the
			// pointer; with no change c keeps its value.
			Assert.Equal(1, dlg.ShowColourDialog(&c));
			Assert.Equal(unchecked((int)0xFF123456), c);
			// A control's colour goes through the dialog and back on OK, and stays on Cancel.
			dlg.SetProperty("List", "ForeColor", c);
			Answer(f => Press(f, "OK"));
			dlg.ChooseColour("List");
			Answer(f => Press(f, "Cancel"));
			dlg.ChooseColour("List", "Colour_Dialog");
			// ToArgb gives the same packed form as c, so the two compare directly.
			Assert.Equal(c, dlg.GetControl("List").ForeColor.ToArgb());
			Assert.Null(failure);
			dlg.CloseDialog();
		}

		[Fact]
		public unsafe void FilesAreChosenIntoFortranStringsOrHandedToACallback()
		{
			failure = null;
			Dialog dlg = Open();
			string dir = Temp("files"), a = Path.Combine(dir, "a.txt"), c = Path.Combine(dir, "c.txt");
			Directory.CreateDirectory(dir);
			File.WriteAllText(a, "a");
			File.WriteAllText(Path.Combine(dir, "b.txt"), "b");
			Form form = dlg.GetForm();
			OpenFileDialog od = (OpenFileDialog)form.GetType().GetField("Open_Dialog").GetValue(form);
			od.InitialDirectory = ((SaveFileDialog)form.GetType().GetField("Save_Dialog").GetValue(form)).InitialDirectory = dir;
			// buf stands for a character array of three elements, each len bytes; a chosen path
			// fills one slot padded with blanks.
			const int len = 40;
			// The dialog name goes in null-terminated, as a Fortran caller passes it.
			byte[] name = Encoding.ASCII.GetBytes("Open_Dialog\0"), buf = new byte[3 * len];
			// show first fills buf with x so untouched bytes stand out, passes slots as the array
			// length in size, and returns the count written back plus the buffer; one file into 3
			// slots gives 1:, the path padded to 40, then two blank slots.
			Func<string, int, string> show = (typed, slots) => {
				for (int i = 0; i < buf.Length; i++) buf[i] = (byte)'x';
				int size = slots;
				Answer(f => { if (typed == null) Press(f, "Cancel"); else FileName(f, typed); });
				// fixed pins both arrays for the whole modal call; the Dialog goes by ref.
				fixed (byte* pn = name, pb = buf) Dialog.ShowFiles(ref dlg, pn, pb, len, &size);
				return size + ":" + Encoding.ASCII.GetString(buf);
			};
			string blank = new string(' ', len), b = Path.Combine(dir, "b.txt").PadRight(len), both = "\"a.txt\" \"b.txt\"";
			Assert.Equal("1:" + a.PadRight(len) + blank + blank, show(a, 3));
			// Cancel writes 0 to size and leaves every byte as it was.
			Assert.Equal("0:" + new string('x', 3 * len), show(null, 3));
			od.Multiselect = true;
			// With Multiselect on, two quoted names pick both files: 3 slots store a and b and
			// blank the third, while 1 slot stores only a and leaves the other 80 bytes untouched.
			Assert.Equal("2:" + a.PadRight(len) + b + blank, show(both, 3));
			Assert.Equal("1:" + a.PadRight(len) + new string('x', 2 * len), show(both, 1));
			// ShowFilesDialog hands each file to the routine as #File, and stops at a non-zero answer.
			string files = "";
			// Returning 1 stops the open dialog after a, so b is never handed over; the save
			// dialog then adds c, giving a;c; in files.
			RTLibrary1.Register(902, () => { files += dlg.GetStringData("#File") + ";"; return 1; });
			Answer(f => FileName(f, both));
			dlg.ShowFilesDialog("Open_Dialog", 902);
			Answer(f => FileName(f, "c.txt"));
			dlg.ShowFilesDialog("Save_Dialog", 902);
			Assert.Equal(a + ";" + c + ";", files);
			// #File is expected to be unset again once the dialogs are done.
			Assert.Null(dlg.GetStringData("#File"));
			Assert.Null(failure);
			dlg.CloseDialog();
		}

		[Fact]
		public void StartProcessRunsAProgramByRelativeAndAbsolutePath()
		{
			Program.Start();
			string script = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "i13touch.sh"), ran = Temp("ran");
			File.Delete(ran);
			File.WriteAllText(script, "#!/bin/sh\necho >> " + ran + "\n");
			// chmod makes the script executable, and waiting for it keeps the starts from running
			// before the mode is set.
			System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
			Dialog.StartProcess("i13touch.sh");
			Dialog.StartProcess(script);
			// Polls for up to 5 seconds (100 times 50 ms) until both runs have appended their
			// line, since the processes run on their own.
			for (int i = 0; i < 100 && (!File.Exists(ran) || File.ReadAllLines(ran).Length < 2); i++) System.Threading.Thread.Sleep(50);
			File.Delete(script);
			Assert.Equal(2, File.ReadAllLines(ran).Length);
		}

		[Fact]
		public void DataIsKeptByNameAndReservedNamesAreGuarded()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.DialogJobsSmallForm");
			dlg.SetStringData("Name", "x");
			dlg.SetStringData("Name", "y");
			dlg.SetIntegerData("Count", 3);
			dlg.SetDoubleData("Rate", 2.5);
			dlg.SetStringData("#Caption", " - Jobs");
			dlg.SetIntegerData("#Modified", 1);
			Assert.Equal("y", dlg.GetStringData("Name"));
			Assert.Equal(3, dlg.GetIntegerData("Count"));
			Assert.Equal(2.5, dlg.GetDoubleData("Rate"));
			Assert.Equal(" - Jobs", dlg.GetStringData("#Caption"));
			Assert.Equal(1, dlg.GetIntegerData("#Modified"));
			// An unset ordinary name reads as null, unlike an unknown reserved name, which throws.
			Assert.Null(dlg.GetStringData("Unset"));
			Assert.Null(dlg.GetStringData("#Sender"));
			Assert.Throws<Exception>(() => dlg.SetStringData("#FileName", "f"));
			Assert.Throws<Exception>(() => dlg.SetIntegerData("#Item", 1));
			Assert.Throws<Exception>(() => dlg.SetDoubleData("#Rate", 1));
			Assert.Throws<Exception>(() => dlg.GetStringData("#Nope"));
			Assert.Throws<Exception>(() => dlg.GetDoubleData("#Rate"));
		}
	}
}
