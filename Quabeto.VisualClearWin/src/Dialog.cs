/*
 * Wraps a Windows Forms form so that callers, including callbacks passed to the Quabeto.Fortran
 * runtime, can create dialogs by an "Assembly.Type" name, build MDI or tabbed-MDI children, open
 * files into them, and act on the first text box, rich text box, list view or tree view found on
 * the form. The constructor hooks the form's closing and drag-drop events and caches reflection
 * data for the form's type. For an MDI container that has a toolbar, it also hooks child
 * activation. DoMdiOpen passes a file open up to the top-level parent, which brings forward a
 * child already showing that file; otherwise it raises Creating and then Opening. A Creating
 * handler is expected to call CreateMdiChild, which stores the new child in mdiChild so that
 * Opening fires on that child. callingFunction holds the name used in error messages and is
 * cleared once a call succeeds.
 */
namespace Quabeto.VisualClearWin
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Windows.Forms;

	public partial class Dialog
	{
		/// <summary>
		/// The wrapped form: Dispose disposes it, and each helper here reaches its controls through
		/// it.
		/// </summary>
		internal Form form;
		/// <summary>
		/// Backing delegates for the Creating, Opening and Saving events; a null value means there
		/// are no subscribers, and the On... methods check for that before invoking.
		/// </summary>
		private CancelEventHandler creatingHandler = null;
		private CancelEventHandler openingHandler = null;
		private CancelEventHandler savingHandler = null;
		public const int rfBase = 0x3e8;
		public const int fpBase = 0x7d0;
		/// <summary>
		/// Set by CreateDialog to the assembly part of the "Assembly.Type" name that the dialog was
		/// built from.
		/// </summary>
		private string assemblyName;
		private ArrayList fpList = new ArrayList();
		private ArrayList cList = new ArrayList();
		private ArrayList mList = new ArrayList();
		private ArrayList rList = new ArrayList();
		private ArrayList dList = new ArrayList();
		private ArrayList iaList = new ArrayList();
		private ArrayList ctList = new ArrayList();
		internal ArrayList pList = null;
		private ArrayList mnList = new ArrayList();
		private ArrayList uList = new ArrayList();
		private ArrayList tmpList = null;
		private MenuItem rfItem = null;
		internal MenuItem svItem = null;
		private MenuItem wnItem = null;
		private int dlgResult = 0;
		private IContainer components = null;
		private static bool Final;
		private int newFileCount = 0;
		private ToolBar mdiToolBar = null;
		private bool isLoaded = false;
		private int imageIndex = -1;
		private int rfMax;
		private int selectedImageIndex = -1;
		/// <summary>
		/// systemType and fieldInfo are filled only when the constructor finds a type in the form's
		/// module whose simple name equals the form's Name property; otherwise they stay null.
		/// </summary>
		private Type systemType;
		private FieldInfo[] fieldInfo;
		private Hashtable hashTable = new Hashtable();
		internal bool isTabMdiContainer = false;
		internal Tab_Control tabMdiControl = null;
		internal bool isTabMdiChild = false;
		internal Dialog tabMdiParent = null;
		private MainMenu defaultTabMdiMenu = null;
		/// <summary>
		/// Static, so one slot is shared by every Dialog: CreateTabbedMdiChild leaves the child's
		/// first tab page here, with the child Dialog in its Tag.
		/// </summary>
		private static TabPage TabPageToAdd = null;

		/// <summary>
		/// Each accessor reads the current delegate, builds the combined or reduced one, and swaps
		/// it in only if the field still holds what was read; otherwise it retries with the value
		/// it found. This keeps a subscription from being lost when adds and removes run on several
		/// threads.
		/// </summary>
		public event CancelEventHandler Creating
		{
			add
			{
				CancelEventHandler original;
				CancelEventHandler creating = this.creatingHandler;
				do
				{
					original = creating;
					CancelEventHandler updated = (CancelEventHandler) Delegate.Combine(original, value);
					// CompareExchange returns the value it found in the field, so the swap
					// happened exactly when that value equals original.
					creating = Interlocked.CompareExchange<CancelEventHandler>(ref this.creatingHandler, updated, original);
				}
				while (creating != original);
			}
			remove
			{
				CancelEventHandler original;
				CancelEventHandler creating = this.creatingHandler;
				do
				{
					original = creating;
					CancelEventHandler updated = (CancelEventHandler) Delegate.Remove(original, value);
					creating = Interlocked.CompareExchange<CancelEventHandler>(ref this.creatingHandler, updated, original);
				}
				while (creating != original);
			}
		}

		/// <summary>
		/// Same lock-free add/remove loop as Creating, acting on openingHandler.
		/// </summary>
		public event CancelEventHandler Opening
		{
			add
			{
				CancelEventHandler original;
				CancelEventHandler opening = this.openingHandler;
				do
				{
					original = opening;
					CancelEventHandler updated = (CancelEventHandler) Delegate.Combine(original, value);
					opening = Interlocked.CompareExchange<CancelEventHandler>(ref this.openingHandler, updated, original);
				}
				while (opening != original);
			}
			remove
			{
				CancelEventHandler original;
				CancelEventHandler opening = this.openingHandler;
				do
				{
					original = opening;
					CancelEventHandler updated = (CancelEventHandler) Delegate.Remove(original, value);
					opening = Interlocked.CompareExchange<CancelEventHandler>(ref this.openingHandler, updated, original);
				}
				while (opening != original);
			}
		}

		/// <summary>
		/// Same lock-free add/remove loop as Creating, acting on savingHandler.
		/// </summary>
		public event CancelEventHandler Saving
		{
			add
			{
				CancelEventHandler original;
				CancelEventHandler saving = this.savingHandler;
				do
				{
					original = saving;
					CancelEventHandler updated = (CancelEventHandler) Delegate.Combine(original, value);
					saving = Interlocked.CompareExchange<CancelEventHandler>(ref this.savingHandler, updated, original);
				}
				while (saving != original);
			}
			remove
			{
				CancelEventHandler original;
				CancelEventHandler saving = this.savingHandler;
				do
				{
					original = saving;
					CancelEventHandler updated = (CancelEventHandler) Delegate.Remove(original, value);
					saving = Interlocked.CompareExchange<CancelEventHandler>(ref this.savingHandler, updated, original);
				}
				while (saving != original);
			}
		}

		public Dialog(Form f)
		{
			this.form = f;
			f.Closing += new CancelEventHandler(this.FormClosing);
			// The drag handlers are attached only if AllowDrop is already true when the Dialog is
			// built; turning it on later attaches nothing.
			if (f.AllowDrop)
			{
				this.form.DragEnter += new DragEventHandler(this.FormDragEnter);
				this.form.DragDrop += new DragEventHandler(this.FormDragDrop);
			}
			// Matching uses the simple type name against Control.Name, and the first match wins,
			// so a namespace is not checked.
			Type[] types = f.GetType().Module.GetTypes();
			int length = types.GetLength(0);
			for (int i = 0; i < length; i++)
			{
				if (types[i].Name == f.Name)
				{
					this.systemType = types[i];
					this.fieldInfo = this.systemType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					break;
				}
			}
			// Child activation is tracked only for MDI containers that have a toolbar of their
			// own.
			if (f.IsMdiContainer)
			{
				this.mdiToolBar = this.GetToolBar();
				if (this.mdiToolBar != null)
				{
					f.MdiChildActivate += new EventHandler(this.MdiChildActivate);
				}
			}
			// These run after systemType, fieldInfo and mdiToolBar have been set.
			this.CheckToolbarCallbacks();
			this.CheckMenus(false);
		}

		private void Dispose()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
			this.form.Dispose();
		}

		public static Dialog CreateDialog(Dialog owner, string className)
		{
			Dialog dialog = CreateDialog(className);
			dialog.form.Owner = owner.form;
			return dialog;
		}

		/// <summary>
		/// For "Plots.Main", this loads Plots.dll from the entry executable's folder and builds the
		/// first type whose simple name is Main. Any parts after the second are ignored, and a name
		/// with no dot has no strArray[1].
		/// </summary>
		public static Dialog CreateDialog(string className)
		{
			string[] strArray = className.Split(new char[] { '.' });
			string codeBase = Assembly.GetEntryAssembly().CodeBase;
			int startIndex = codeBase.LastIndexOf("/");
			codeBase = codeBase.Remove(startIndex + 1, codeBase.Length - (startIndex + 1));
			Assembly assembly = Assembly.LoadFrom(codeBase + strArray[0] + ".dll");
			foreach (Type type in assembly.GetTypes())
			{
				if (type.Name == strArray[1])
				{
					// The form type needs a public parameterless constructor; with none,
					// constructor is null and the Invoke call fails.
					ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
					// FormInvoke is set while the form's constructor runs and cleared once it
					// returns.
					FormInvoke = true;
					Form f = (Form) constructor.Invoke(null);
					FormInvoke = false;
					// Clearing the caller name on success means the next failure reports its own
					// caller, or "CreateDialog" by default.
					callingFunction = null;
					return new Dialog(f) { assemblyName = strArray[0] };
				}
			}
			if (callingFunction == null)
			{
				callingFunction = "CreateDialog";
			}
			throw new Exception(callingFunction + " could not find " + strArray[1] + ".");
		}

		/// <summary>
		/// The child form is not shown as a window; its first tab page is what the tabbed parent
		/// takes, through TabPageToAdd. A Tab_Control is tried first, then a TabControl, and either
		/// must have at least one page.
		/// </summary>
		private Dialog CreateTabbedMdiChild(string className)
		{
			callingFunction = "CreateMdiChild";
			Dialog dialog = CreateDialog(className);
			// With "<NoFail>" this lookup may come back with obj null, which is checked next.
			dialog.GetFirstComponent("Tab_Control", "<NoFail>", out string field, out object obj);
			if (obj != null)
			{
				Tab_Control tabControl = (Tab_Control)obj;
				if (tabControl.TabCount == 0)
				{
					throw new Exception("CreateMdiChild:Child form Tab_Control does not have  a TabPage.");
				}
				TabPageToAdd = tabControl.TabPages[0];
			}
			else
			{
				dialog.GetFirstComponent("TabControl", "CreateMdiChild", out field, out obj);
				TabControl control = (TabControl)obj;
				if (control.TabCount == 0)
				{
					throw new Exception("CreateMdiChild:Child form TabControl does not have a TabPage.");
				}
				TabPageToAdd = control.TabPages[0];
			}
			// GetActiveMdiChild and DoMdiOpen map a tab page back to its Dialog through this Tag.
			TabPageToAdd.Tag = dialog;
			dialog.tabMdiParent = this;
			dialog.isTabMdiChild = true;
			mdiChild = dialog;
			// The child's toolbar is moved onto the parent form and hidden.
			if (dialog.GetToolBar() != null)
			{
				dialog.GetToolBar().Parent = this.form;
				dialog.GetToolBar().Hide();
			}
			return dialog;
		}

		/// <summary>
		/// In a tabbed container the work goes to CreateTabbedMdiChild; otherwise the form must be
		/// a real MDI parent.
		/// </summary>
		public Dialog CreateMdiChild(string className)
		{
			if (this.isTabMdiContainer)
			{
				return this.CreateTabbedMdiChild(className);
			}
			if (!this.form.IsMdiContainer)
			{
				throw new Exception("CreateMdiChild:This Form is not a MDI parent.");
			}
			callingFunction = "CreateMdiChild";
			Dialog dialog = CreateDialog(className);
			dialog.form.MdiParent = this.form;
			// The Tags link both ways: a child form's Tag leads to its Dialog (used by
			// GetActiveMdiChild), and the parent form's Tag lets a child's DoMdiOpen reach the
			// parent Dialog.
			dialog.form.Tag = dialog;
			this.form.Tag = this;
			dialog.form.Closed += new EventHandler(this.FormClosed);
			mdiChild = dialog;
			if (dialog.GetToolBar() != null)
			{
				dialog.GetToolBar().Parent = this.form;
				dialog.GetToolBar().Hide();
			}
			return dialog;
		}

		public Form GetForm()
		{
			return this.form;
		}

		/// <summary>
		/// Returns null when no tab is selected or no MDI child is active.
		/// </summary>
		public Dialog GetActiveMdiChild()
		{
			TabPage selectedTab;
			if (this.isTabMdiContainer)
			{
				selectedTab = this.tabMdiControl.SelectedTab;
				if (selectedTab != null)
				{
					return (Dialog)selectedTab.Tag;
				}
				return null;
			}
			Form activeMdiChild = this.form.ActiveMdiChild;
			if (activeMdiChild != null)
			{
				return (Dialog)activeMdiChild.Tag;
			}
			return null;
		}

		/// <summary>
		/// Does nothing and returns 0 until isLoaded is set, or when n is 0. Otherwise it passes
		/// the address of the local copy of n to the runtime and refreshes the form after every
		/// call.
		/// </summary>
		internal unsafe int handleCallback(int n)
		{
			int result = 0;
			if (this.isLoaded && (n != 0))
			{
				result = Quabeto.Fortran.RTLibrary1.CALL_CALLBACK(&n);
				this.RefreshAll();
			}
			return result;
		}

		/// <summary>
		/// Children hand the request to their parent, so only the top-level Dialog searches and
		/// raises events.
		/// </summary>
		private void DoMdiOpen(string fileName)
		{
			if (this.form.IsMdiChild)
			{
				Dialog parent = (Dialog)this.form.MdiParent.Tag;
				parent.DoMdiOpen(fileName);
			}
			else if (this.isTabMdiChild)
			{
				this.tabMdiParent.DoMdiOpen(fileName);
			}
			else
			{
				if (this.form.IsMdiContainer)
				{
					int length = this.form.MdiChildren.Length;
					for (int i = 0; i < length; i++)
					{
						Dialog child = (Dialog)this.form.MdiChildren[i].Tag;
						string childFileName = child.GetStringData("#FileName");
						// File names are compared case-insensitively; a match brings that child
						// forward and returns without raising any event.
						if ((childFileName != null) && (fileName.ToLower() == childFileName.ToLower()))
						{
							child.form.Activate();
							return;
						}
					}
				}
				else if (this.isTabMdiContainer)
				{
					foreach (TabPage page in this.tabMdiControl.TabPages)
					{
						Dialog child = page.Tag as Dialog;
						if (child != null)
						{
							string childFileName = child.GetStringData("#FileName");
							if ((childFileName != null) && (fileName.ToLower() == childFileName.ToLower()))
							{
								this.tabMdiControl.SelectedTab = page;
								return;
							}
						}
					}
				}
				this.setStringData("#FileName", fileName);
				// The extension comes from the last dot of the file's own name. "C:\runs\model.DAT"
				// gives "dat". "notes", "C:\v1.2\notes" and ".cfg" all give "[None]", because a
				// dot at the start of the name does not count.
				int dotIndex = fileName.LastIndexOf(".");
				string data = "[None]";
				if (dotIndex > fileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1)
				{
					data = fileName.Remove(0, dotIndex + 1).ToLower();
				}
				this.setStringData("#FileType", data);
				// The same CancelEventArgs goes on to Opening, so a cancel set in Creating stops
				// the open before Opening runs.
				CancelEventArgs e = new CancelEventArgs();
				this.OnCreating(e);
				// #FileName and #FileType are readable only while the Creating handlers run.
				this.setStringData("#FileName", null);
				this.setStringData("#FileType", null);
				if (!e.Cancel)
				{
					bool isNewChild = true;
					// A plain form that created no child opens the file into itself and is never
					// closed on cancel, but a container must have had CreateMdiChild called.
					if (mdiChild == null)
					{
						if (this.form.IsMdiContainer || this.isTabMdiContainer)
						{
							throw new Exception("You must call CreateMdiChild in a CreateChild callback");
						}
						mdiChild = this;
						isNewChild = false;
					}
					mdiChild.setStringData("#FileName", fileName);
					mdiChild.OnOpening(e);
					// The modified flag and caption are set even when Opening cancels; after that,
					// only a newly created child is closed.
					mdiChild.setIntegerData("#Modified", 0);
					mdiChild.SetShortCaption(fileName);
					if (isNewChild && e.Cancel)
					{
						mdiChild.CloseDialog();
					}
					// Reset so the next open starts without a pending child.
					mdiChild = null;
				}
			}
		}

		protected virtual void OnCreating(CancelEventArgs e)
		{
			if (this.creatingHandler != null)
			{
				this.creatingHandler(this, e);
			}
		}

		protected virtual void OnOpening(CancelEventArgs e)
		{
			if (this.openingHandler != null)
			{
				this.openingHandler(this, e);
			}
		}

		protected virtual void OnSaving(CancelEventArgs e)
		{
			if (this.savingHandler != null)
			{
				this.savingHandler(this, e);
			}
		}

		/// <summary>
		/// Builds the named dialog form and shows it modally; errors name ShowMessageBox.
		/// </summary>
		public static void ShowMessageBox(string className)
		{
			callingFunction = "ShowMessageBox";
			CreateDialog(className).ShowDialog();
		}

		public static void ShowMessageBox(object obj, int style)
		{
			MessageBoxShow(obj, style);
		}

		public static void ShowMessageBox(object obj, string caption, int style)
		{
			MessageBoxShow(obj, caption, style);
		}

		/// <summary>
		/// Dispose releases only the Process object, not the started program.
		/// </summary>
		public static void StartProcess(string fileName)
		{
			Process process = new Process();
			// A rooted path is absolute. Anything else is taken as relative to the executable's
			// folder.
			if (!Path.IsPathRooted(fileName))
				fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), fileName);
			process.StartInfo.FileName = fileName;
			process.Start();
			process.Dispose();
		}

		/// <summary>
		/// Tries TextBox, then Text_Box, then RichTextBox, then RichText_Box. An unknown op does
		/// nothing, and it throws only when none of the four exist.
		/// </summary>
		private void TextOp(string op)
		{
			this.GetFirstComponent("TextBox", "<NoFail>", out string field, out object obj);
			if (obj == null)
			{
				this.GetFirstComponent("Text_Box", "<NoFail>", out field, out obj);
			}
			if (obj != null)
			{
				TextBox textBox = (TextBox)obj;
				switch (op)
				{
					case "Delete":
						textBox.SelectedText = "";
						break;
					case "SelectAll":
						textBox.SelectAll();
						break;
					case "WordWrap":
						textBox.WordWrap = !textBox.WordWrap;
						break;
					case "Font":
						this.ChooseFont(field);
						break;
				}
				return;
			}
			this.GetFirstComponent("RichTextBox", "<NoFail>", out field, out obj);
			if (obj == null)
			{
				this.GetFirstComponent("RichText_Box", "<NoFail>", out field, out obj);
			}
			if (obj == null)
			{
				throw new Exception(op + " could not find a TextBox or RichTextBox.");
			}
			RichTextBox richTextBox = (RichTextBox)obj;
			switch (op)
			{
				case "Delete":
					richTextBox.SelectedText = "";
					break;
				case "SelectAll":
					richTextBox.SelectAll();
					break;
				case "WordWrap":
					richTextBox.WordWrap = !richTextBox.WordWrap;
					break;
				case "Font":
					this.ChooseFont(field);
					break;
			}
		}

		/// <summary>
		/// ASCII letters, digits, '_', '$', '@' and any character above U+007F count as word
		/// characters.
		/// </summary>
		internal static bool IsWordChar(char c)
		{
			return (((((c >= 'a') && (c <= 'z')) || ((c >= 'A') && (c <= 'Z'))) || ((c >= '0') && (c <= '9'))) || ((((c == '_') || (c == '$')) || (c == '@')) || (c > '\x007f')));
		}

		/// <summary>
		/// Acts only when nothing is selected. In "x = alpha_2;" with the caret at 6, wordEnd moves
		/// right to 11 (';') and wordStart moves left to 4, so Select(4, 7) picks "alpha_2". A
		/// caret between two non-word characters gives an empty selection.
		/// </summary>
		private static void SelectWord(RichTextBox textBox)
		{
			if (textBox.SelectionLength == 0)
			{
				int selectionStart = textBox.SelectionStart;
				// The word is found in the text itself: on a wrapped line the display line numbers
				// differ from the indexes of Lines.
				string text = textBox.Text;
				int wordStart = selectionStart;
				int wordEnd = wordStart;
				while (wordEnd < text.Length)
				{
					if (!IsWordChar(text[wordEnd]))
					{
						break;
					}
					wordEnd++;
				}
				while (wordStart > 0)
				{
					if (!IsWordChar(text[wordStart - 1]))
					{
						break;
					}
					wordStart--;
				}
				textBox.Select(wordStart, wordEnd - wordStart);
			}
		}

		/// <summary>
		/// Selects the word under the caret, then flips one style bit with XOR: Bold|Italic with
		/// "Bold" gives Italic. A null or unknown op keeps the style but still sets one font on the
		/// whole selection. When sender names a ToolBarButton, SetPushed updates that button.
		/// </summary>
		private void RichTextOp(string sender, string op)
		{
			this.GetFirstComponent("RichTextBox", "<NoFail>", out string field, out object obj);
			if (obj == null)
			{
				this.GetFirstComponent("RichText_Box", op, out field, out obj);
			}
			RichTextBox textBox = (RichTextBox)obj;
			SelectWord(textBox);
			// A selection of several faces or sizes has no SelectionFont; it takes the box's font.
			Font selectionFont = textBox.SelectionFont ?? textBox.Font;
			FontStyle style = selectionFont.Style;
			if (op != null)
			{
				if (op != "Bold")
				{
					if (op != "Italic")
					{
						if (op == "Underline")
						{
							style ^= FontStyle.Underline;
						}
						else if (op == "Strikeout")
						{
							style ^= FontStyle.Strikeout;
						}
					}
					else
					{
						style ^= FontStyle.Italic;
					}
				}
				else
				{
					style ^= FontStyle.Bold;
				}
			}
			textBox.SelectionFont = new Font(selectionFont.FontFamily, selectionFont.Size, style);
			this.GetObject(sender, null, out string senderType, out object senderObj);
			if ((senderObj != null) && (senderType == "ToolBarButton"))
			{
				this.SetPushed(sender, this.GetObjectName(obj), op);
			}
		}

		/// <summary>
		/// Matches the control's exact runtime type name, so a class that derives from these under
		/// another name is rejected.
		/// </summary>
		private RichTextBox GetRichTextBox(string method, string name)
		{
			Control control = this.GetControl(name);
			string typeName = control.GetType().Name;
			if ((typeName != "RichTextBox") && (typeName != "RichText_Box"))
			{
				throw new Exception("The class " + typeName + " is not supported in " + method);
			}
			return (RichTextBox)control;
		}

		/// <summary>
		/// Error messages use the name a caller set in callingFunction, or IsTextState; that name
		/// is cleared only when the call succeeds.
		/// </summary>
		public bool IsTextState(string name, string attribute)
		{
			if (callingFunction == null)
			{
				callingFunction = "IsTextState";
			}
			RichTextBox richTextBox = this.GetRichTextBox(callingFunction, name);
			bool state;
			switch (attribute)
			{
				case "Bold":
					state = richTextBox.SelectionFont.Bold;
					break;
				case "Italic":
					state = richTextBox.SelectionFont.Italic;
					break;
				case "Underline":
					state = richTextBox.SelectionFont.Underline;
					break;
				case "Strikeout":
					state = richTextBox.SelectionFont.Strikeout;
					break;
				default:
					throw new Exception(callingFunction + " does not recognise the state " + attribute + ".");
			}
			callingFunction = null;
			return state;
		}

		public float GetTextSize(string name)
		{
			RichTextBox richTextBox = this.GetRichTextBox("GetTextSize", name);
			return richTextBox.SelectionFont.Size;
		}

		public string GetTextFontFamily(string name)
		{
			RichTextBox richTextBox = this.GetRichTextBox("GetTextFontFamily", name);
			return richTextBox.SelectionFont.FontFamily.Name;
		}

		/// <summary>
		/// Flips one style bit with XOR. A mixed selection starts from the box's own font; an
		/// unknown attribute throws before any change is made.
		/// </summary>
		public void ToggleTextState(string name, string attribute)
		{
			RichTextBox richTextBox = this.GetRichTextBox("SetTextState", name);
			Font selectionFont = richTextBox.SelectionFont ?? richTextBox.Font;
			FontStyle style = selectionFont.Style;
			switch (attribute)
			{
				case "Bold":
					style ^= FontStyle.Bold;
					break;
				case "Italic":
					style ^= FontStyle.Italic;
					break;
				case "Underline":
					style ^= FontStyle.Underline;
					break;
				case "Strikeout":
					style ^= FontStyle.Strikeout;
					break;
				default:
					throw new Exception("SetTextState does not recognise the state " + attribute + ".");
			}
			richTextBox.SelectionFont = new Font(selectionFont.FontFamily, selectionFont.Size, style);
		}

		/// <summary>
		/// Keeps the selection's family and style, changing only the size.
		/// </summary>
		public void SetTextSize(string name, float size)
		{
			RichTextBox richTextBox = this.GetRichTextBox("SetTextSize", name);
			Font selectionFont = richTextBox.SelectionFont;
			richTextBox.SelectionFont = new Font(selectionFont.FontFamily, size, selectionFont.Style);
		}

		/// <summary>
		/// Keeps the selection's size and style, changing only the family.
		/// </summary>
		public void SetTextFontFamily(string name, string fontFamily)
		{
			RichTextBox richTextBox = this.GetRichTextBox("SetTextFontFamily", name);
			Font selectionFont = richTextBox.SelectionFont;
			richTextBox.SelectionFont = new Font(fontFamily, selectionFont.Size, selectionFont.Style);
		}

		/// <summary>
		/// Uses the first ListView, or else the first List_View.
		/// </summary>
		private void ListViewOp(System.Windows.Forms.View view)
		{
			this.GetFirstComponent("ListView", "<NoFail>", out string field, out object obj);
			if (obj == null)
			{
				this.GetFirstComponent("List_View", "StandardCallback", out field, out obj);
			}
			ListView listView = (ListView)obj;
			listView.View = view;
		}

		/// <summary>
		/// ExpandAll and CollapseAll act on the whole tree; any other event name is passed to
		/// MoveNode with the tree's field name.
		/// </summary>
		private void TreeViewOp(string Event)
		{
			this.GetFirstComponent("TreeView", "<NoFail>", out string field, out object obj);
			if (obj == null)
			{
				this.GetFirstComponent("Tree_View", "StandardCallback", out field, out obj);
			}
			TreeView view = (TreeView)obj;
			switch (Event)
			{
				case "ExpandAll":
					view.ExpandAll();
					break;
				case "CollapseAll":
					view.CollapseAll();
					break;
				default:
					this.MoveNode(field, Event);
					break;
			}
		}

		private void DrawingOp(string Event)
		{
			this.GetFirstComponent("Drawing_Panel", "StandardCallback", out string field, out object obj);
			// The first seven characters of Event are dropped before it is passed on, so a shorter
			// Event throws.
			this.GraphicsSelection(field, Event.Remove(0, 7));
		}

		private void BrowserOp(string Event)
		{
			this.GetFirstComponent("Explorer_Box", "StandardCallback", out string field, out object obj);
			this.WebCommand(field, Event);
		}

		public static int MessageBoxShow(object obj, int style)
		{
			return MessageBoxShow(obj, "Visual ClearWin", style);
		}

		/// <summary>
		/// The low three bits choose the MessageBoxButtons value, and mask 0xF0 chooses the
		/// MessageBoxIcon value. Style 0x24 gives YesNo with the Question icon; the DialogResult
		/// comes back as an int, for example 6 for Yes.
		/// </summary>
		public static int MessageBoxShow(object obj, string caption, int style)
		{
			MessageBoxButtons buttons = (MessageBoxButtons)(style & 7);
			MessageBoxIcon icon = (MessageBoxIcon)(style & 240);
			return (int)MessageBox.Show(obj.ToString(), caption, buttons, icon);
		}

		public static int LastError()
		{
			return VCWerror;
		}

		/// <summary>
		/// Accepts Details, LargeIcon, List or SmallIcon exactly as written; null or any other text
		/// throws.
		/// </summary>
		public void SetState(string name, string state)
		{
			Control control = this.GetControl(name);
			string typeName = control.GetType().Name;
			if ((typeName != "ListView") && (typeName != "List_View"))
			{
				throw new Exception("The class " + typeName + " is not supported in SetState.");
			}
			ListView listView = (ListView)control;
			if (state == null)
			{
				throw new Exception("SetState does not recognise the state " + state + ".");
			}
			System.Windows.Forms.View view = System.Windows.Forms.View.Details;
			if (state != "Details")
			{
				view = System.Windows.Forms.View.LargeIcon;
				if (state != "LargeIcon")
				{
					view = System.Windows.Forms.View.List;
					if (state != "List")
					{
						view = System.Windows.Forms.View.SmallIcon;
						if (state != "SmallIcon")
						{
							throw new Exception("SetState does not recognise the state " + state + ".");
						}
					}
				}
			}
			listView.View = view;
		}

		/// <summary>
		/// Events raised through this overload are tagged "User".
		/// </summary>
		public void StandardCallback(string Event)
		{
			this.StandardCallback(Event, "User");
		}

		/// <summary>
		/// Does a fresh component lookup on each call and returns null when the form has no
		/// ToolBar.
		/// </summary>
		private ToolBar GetToolBar()
		{
			this.GetFirstComponent("ToolBar", "<NoFail>", out string field, out object obj);
			return (ToolBar)obj;
		}
	}
}
