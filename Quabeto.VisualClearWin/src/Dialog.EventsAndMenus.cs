/*
 * Binds native callback addresses and named methods to the form's controls, menus, toolbars and
 * file dialogs, and runs those dialogs for a caller that passes strings and raw buffers. Objects
 * are found by name through GetObject, which looks in a cache, then in fields with and without a
 * leading underscore, then in inserted menu items, then in added controls. Each binding wraps the
 * callback in a FunctionPointer, attaches one of its methods as the event delegate and records it
 * in fpList. CheckMenus sets the Final flag, which splits menu handling into a binding pass and a
 * finishing pass. Items bound by OnClick or by the binding pass go into mList, and the finishing
 * pass reads mList to skip default handlers, so binding must come first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace Quabeto.VisualClearWin
{

	public partial class Dialog
	{

		//////////////////////////////////////////////////////////////////////////////
		public static unsafe void ShowFiles(ref Dialog dlg, byte* pName, byte* pVal,
						int valLen, int* pSize)
		{
			// Remove the nulls of the fixed array.
			string name = CopyString(pName);

			// Get the object
			string field;
			object obj;
			// GetObject throws when nothing has the name, so the default case below is reached
			// only when the named object is neither an OpenFileDialog nor a SaveFileDialog.
			dlg.GetObject(name, "ShowFiles", out field, out obj);

			int i, filecount;
			// pVal points to in_maxCount consecutive slots of valLen bytes each; *pSize comes in
			// as that slot count and goes out as the number of names written, and it stays zero if
			// the user cancels.
			int in_maxCount = *pSize;
			*pSize = 0;

			switch (field)
			{
				case "OpenFileDialog":

					OpenFileDialog openDialog = (OpenFileDialog)obj;
					// A cancelled dialog returns here with *pSize already zero and the buffer
					// untouched.
					if (openDialog.ShowDialog(dlg.form) != DialogResult.OK) return;

					if (openDialog.Multiselect)
					{
						filecount = openDialog.FileNames.GetLength(0);
						// Names beyond the slot count are dropped: with 3 slots and 5 selected
						// files, only the first 3 are copied and *pSize ends as 3.
						if (filecount > in_maxCount) filecount = in_maxCount;
						for (i = 0; i < filecount; i++)
						{
							CopyStringBack(openDialog.FileNames[i], pVal, valLen);
							pVal += valLen;
						}
					}
					else
					{
						filecount = 1;
						// i is set to 1 so the blanking loop starts after the single slot just
						// written; with 3 slots, slot 0 gets the name and slots 1 and 2 get a
						// blank.
						i = 1;
						CopyStringBack(openDialog.FileName, pVal, valLen);
						pVal += valLen;
					}

					// Blank the remaining values
					for (; i < in_maxCount; i++)
					{
						CopyStringBack(" ", pVal, valLen);
						pVal += valLen;
					}
					break;

				case "SaveFileDialog":

					SaveFileDialog saveDialog = (SaveFileDialog)obj;
					if (saveDialog.ShowDialog(dlg.form) != DialogResult.OK) return;
					filecount = 1;
					// A save writes only the first slot; the other slots are left as they were.
					CopyStringBack(saveDialog.FileName, pVal, valLen);
					break;

				default:
					throw new Exception("ShowFilesDialog could not find " + name + ".");
			}

			*pSize = filecount;
		}


		//////////////////////////////////////////////////////////////////////////////
		bool DoFile(string name, int fptr)
		{
			// The chosen path is published under the '#File' key only while the callback runs, so
			// the callback can read it, and it is cleared afterwards.
			setStringData("#File", name);
			int ret = handleCallback(fptr);
			setStringData("#File", null);
			return ret == 0;		// Zero for Yes, One for No and Two for Cancel
		}


		//////////////////////////////////////////////////////////////////////////////
		public void ShowFilesDialog(string name, int fptr)
		{

			string field;
			object obj;
			GetObject(name, "ShowFilesDialog", out field, out obj);

			int i, count;

			switch (field)
			{
				case "OpenFileDialog":

					OpenFileDialog openDialog = (OpenFileDialog)obj;
					// Nothing is called when the user cancels.
					if (openDialog.ShowDialog(form) == DialogResult.OK)
					{
						if (openDialog.Multiselect)
						{
							count = openDialog.FileNames.Length;

							// Files go to the callback one at a time in selection order; the first
							// callback that returns anything but zero stops the rest.
							for (i = 0; i < count; i++)
								if (!DoFile(openDialog.FileNames[i], fptr)) break;
						}
						else DoFile(openDialog.FileName, fptr);
					}

					break;

				case "SaveFileDialog":

					SaveFileDialog saveDialog = (SaveFileDialog)obj;
					// A save dialog yields one path, which is passed to the callback whatever it
					// returns.
					if (saveDialog.ShowDialog(form) == DialogResult.OK)
						DoFile(saveDialog.FileName, fptr);
					break;

				default:
					throw new Exception("ShowFilesDialog could not find " + name + ".");
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		public void OnEvent(string reason, int fptr)
		{

			// The FunctionPointer carries the callback address and the event name; the delegate
			// chosen below must match the event's handler type, or the reflective add call fails.
			FunctionPointer fp = new FunctionPointer(this, fptr, reason);
			object[] args = new object[1];

			// A null result means reason is not an event of systemType, and it is then treated as
			// one of the pseudo-events handled further down.
			EventInfo info = systemType.GetEvent(reason);

			switch (reason)
			{
				case "ChangeUICues": args[0] = new UICuesEventHandler(fp.ChangeUICues); break;
				case "Closing": args[0] = new CancelEventHandler(fp.CancelEvent); break;
				case "DragDrop": args[0] = new DragEventHandler(fp.DragDrop); break;
				// Events with the same delegate type share one FunctionPointer method; DragEnter
				// and DragOver reuse DragDrop, and KeyUp reuses KeyDown.
				case "DragEnter": args[0] = new DragEventHandler(fp.DragDrop); break;
				case "DragOver": args[0] = new DragEventHandler(fp.DragDrop); break;
				case "GiveFeedback": args[0] = new GiveFeedbackEventHandler(fp.GiveFeedback); break;
				case "HelpRequested": args[0] = new HelpEventHandler(fp.HelpRequested); break;
				case "InputLanguageChanged": args[0] = new InputLanguageChangedEventHandler(fp.InputLanguageChanged); break;
				case "InputLanguageChanging": args[0] = new InputLanguageChangingEventHandler(fp.InputLanguageChanging); break;
				case "KeyDown": args[0] = new KeyEventHandler(fp.KeyDown); break;
				case "KeyUp": args[0] = new KeyEventHandler(fp.KeyDown); break;
				case "Layout": args[0] = new LayoutEventHandler(fp.LayoutEvent); break;
				case "MouseDown": args[0] = new MouseEventHandler(fp.MouseDown); break;
				case "MouseMove": args[0] = new MouseEventHandler(fp.MouseDown); break;
				case "MouseUp": args[0] = new MouseEventHandler(fp.MouseDown); break;
				case "Paint": args[0] = new PaintEventHandler(fp.Paint); break;
				case "QueryAccessibilityHelp": args[0] = new QueryAccessibilityHelpEventHandler(fp.QueryAccessibilityHelp); break;
				case "QueryContinueDrag": args[0] = new QueryContinueDragEventHandler(fp.QueryContinueDrag); break;
				case "Validating": args[0] = new CancelEventHandler(fp.CancelEvent); break;
				// Any name not listed, including the pseudo-events, gets a plain EventHandler,
				// which goes unused when the pseudo-event branch runs.
				default: args[0] = new EventHandler(fp.Event); break;
			}

			// Adding through the event's add accessor lets one call cover any public event of that
			// type by name.
			if (info != null)
				info.GetAddMethod().Invoke(form, args);
			else
			{
				switch (reason)
				{
					// The child pseudo-events hook this Dialog's own Creating, Opening and Saving
					// events rather than the form's.
					case "Create_Child": Creating += new CancelEventHandler(fp.CallbackEvent); break;
					case "Open_Child": Opening += new CancelEventHandler(fp.CallbackEvent); break;
					case "Save_Child": Saving += new CancelEventHandler(fp.CallbackEvent); break;

					case "Print_Child":
						string prname;
						object prvalue;
						// Print_Child binds to the first PrintDialog field and throws if there is
						// none.
						GetFirstComponent("PrintDialog", "OnEvent-PrintChild", out prname, out prvalue);
						PrintDialog dialog = (PrintDialog)prvalue;
						if (dialog.Document == null)
							throw new Exception("OnEvent-PrintChild:You must specify a Document in the properties of a PrintDialog.");
						// Each call adds another PrintPage handler to that dialog's document.
						dialog.Document.PrintPage += new PrintPageEventHandler(fp.PrintPage);
						break;

					default: throw new Exception("OnEvent could not find the event " + reason + ".");
				}
			}
			// Reached only when a handler was attached, because every failing branch throws first.
			fpList.Add(fp);
		}


		//////////////////////////////////////////////////////////////////////////////
		void OnToolbarClick(ToolBar toolbar, int index, FunctionPointer pf)
		{

			// A null Tag marks a toolbar that is not yet set up; setup installs one ButtonClick
			// handler for the whole toolbar and stores a per-button list in Tag, so Tag must hold
			// that list from then on.
			if (toolbar.Tag == null)
			{
				FunctionPointer fp = new FunctionPointer(this, 0, "Click");
				toolbar.ButtonClick += new ToolBarButtonClickEventHandler(fp.ToolbarEvent);
				fpList.Add(fp);

				int count = toolbar.Buttons.Count;
				ArrayList list = new ArrayList(count);
				// The list is filled with nulls so that each button position has a slot; index
				// must be below the button count at this moment, or the ArrayList indexer throws.
				for (int i = 0; i < count; i++) list.Add(null);
				toolbar.Tag = list;
			}

			ArrayList fplist = (ArrayList)toolbar.Tag;

			// The first FunctionPointer given for a button is kept; a later one only supplies its
			// address when the kept one has none (fptr zero).
			if (fplist[index] == null)
				fplist[index] = pf;
			else
			{
				FunctionPointer fp1 = (FunctionPointer)fplist[index];
				if (fp1.fptr == 0) fp1.fptr = pf.fptr;
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		void CheckToolbarCallbacks()
		{

			// fieldInfo is an array of FieldInfo objects read against form; each field declared as
			// ToolBar is scanned.
			if (fieldInfo != null)
			{
				for (int i = 0; i < fieldInfo.Length; i++)
				{
					FieldInfo fieldInfo = (FieldInfo)this.fieldInfo.GetValue(i);

					if (fieldInfo.FieldType.Name == "ToolBar")
					{
						ToolBar toolbar = (ToolBar)fieldInfo.GetValue(form);
						int index = 0;

						Control lastControl = null;
						foreach (ToolBarButton item in toolbar.Buttons)
						{

							string name = GetObjectName(item);
							// A button whose name has an underscore after its first character
							// binds the text after the last underscore as a method name, so
							// 'tbFile_Load' gives 'Load'.
							int start = name.LastIndexOf("_");
							if (start > 0)
							{
								string methodName = name.Remove(0, start + 1);
								FunctionPointer fp = new FunctionPointer(this, methodName);
								OnToolbarClick(toolbar, index, fp);

							}
							else if (item.Style == ToolBarButtonStyle.Separator && item.Text != "")
							{

								// Move the previous item to the correct place
								if (lastControl != null)
								{
									// Text separators work in pairs: the first moves the control
									// named by its text onto the toolbar at that separator, and
									// the second stretches it to its own right edge, so with X 100
									// first and X 200, width 8 second, the width becomes 208 - 100
									// = 108.
									lastControl.Width = item.Rectangle.X + item.Rectangle.Width - lastControl.Location.X;
									lastControl = null;
								}
								else
								{
									// If no control matches the text, nothing moves and the next
									// text separator is taken as a first one again.
									lastControl = FindControl(form.Controls, item.Text);
									if (lastControl != null)
									{
										lastControl.Parent.Controls.Remove(lastControl);
										toolbar.Controls.Add(lastControl);
										lastControl.Location = new Point(item.Rectangle.X, item.Rectangle.Y);
										lastControl.BringToFront();
									}

								}
							}

							// index counts every button, bound or not, so it matches the button's
							// position in Buttons and in the Tag list.
							index++;
						}
					}
				}
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		void GetObject(string name, string method, out string field, out object obj)
		{

			// Look for a match without '_'
			obj = null;
			field = null;

			// Names found once are cached in hashTable and later lookups skip reflection; on a
			// cache hit, field is the object's runtime type name rather than the field's declared
			// type name.
			if (hashTable.Contains(name))
			{
				obj = hashTable[name];
				if (obj != null) field = obj.GetType().Name;
			}
			else
			{
				FieldInfo fieldInfo = systemType.GetField(name,
						BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

				// Look for a match with '_'
				if (fieldInfo == null)
					fieldInfo = systemType.GetField('_' + name, BindingFlags.Instance
								| BindingFlags.NonPublic | BindingFlags.Public);

				if (fieldInfo != null)
				{
					obj = fieldInfo.GetValue(form);
					field = fieldInfo.FieldType.Name;
				}
				else
				{
					// dList holds the menu items made by InsertMenuItem, which have no field.
					foreach (MenuItemPlus item in dList)
					{
						if (name == item.Name)
						{
							obj = item.Item;
							field = "MenuItem";
							break;
						}
					}
				}

				// Last, the controls that AddControl made.
				if (obj == null)
				{
					Control added = GetControl(name, false);
					if (added != null) { obj = added; field = added.GetType().Name; }
				}

				// With a null method the call is only a probe: nothing is thrown and nothing is
				// cached, so a missing name can be looked up again later.
				if (obj == null && method != null)
					throw new Exception(method + " failed to find " + name + ".");

				// Only found objects reach this point, because a miss with a method name throws
				// above.
				if (method != null) hashTable.Add(name, obj);
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		void GetFirstComponent(string fieldTypeName, string method, out string field, out object obj)
		{

			field = null;
			obj = null;

			if (fieldInfo != null)
			{
				for (int i = 0; i < fieldInfo.Length; i++)
				{
					FieldInfo fieldInfo = (FieldInfo)this.fieldInfo.GetValue(i);

					// Matching uses the declared field type name, and field returns the field's
					// own name rather than its type name as in GetObject.
					if (fieldInfo.FieldType.Name == fieldTypeName)
					{
						obj = fieldInfo.GetValue(form);
						field = fieldInfo.Name;
						return;
					}
				}
			}

			// The '<NoFail>' method name turns a miss into a silent return with obj and field both
			// null.
			if (method != "<NoFail>") throw new Exception(method + " failed to find a " + fieldTypeName + ".");
		}


		//////////////////////////////////////////////////////////////////////////////
		void GetOnClickObject(string name, out FieldInfo fi, out object obj)
		{

			obj = null;

			// Look for a match without '_'
			fi = systemType.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

			// Look for a match with '_'
			if (fi == null)
				fi = systemType.GetField('_' + name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

			// Unlike GetObject, this searches fields only and caches nothing, so inserted menu
			// items and added controls cannot be bound here; a field that exists but holds null
			// also fails.
			if (fi != null) obj = fi.GetValue(form);

			if (obj == null) throw new Exception("OnClick failed to find " + name + ".");
		}


		//////////////////////////////////////////////////////////////////////////////
		public void OnClick(string name, string stdCallback)
		{
			// Builds the FunctionPointer from a method name instead of an address, which the
			// binding pass uses for name-suffix callbacks.
			FunctionPointer fp = new FunctionPointer(this, stdCallback);
			OnClick(name, fp);
		}


		//////////////////////////////////////////////////////////////////////////////
		public void OnClick(string name, int fptr)
		{
			FunctionPointer fp = new FunctionPointer(this, fptr, "Click");
			OnClick(name, fp);
		}


		//////////////////////////////////////////////////////////////////////////////
		void OnClick(string name, FunctionPointer fp)
		{
			FieldInfo fi;
			object obj;
			GetOnClickObject(name, out fi, out obj);

			// The switch uses the field's declared type name, so each type needs its own case, as
			// Check_Box and Radio_Button have beside CheckBox and RadioButton.
			switch (fi.FieldType.Name)
			{
				case "MenuItem":
					MenuItem item = (MenuItem)obj;
					item.Click += new EventHandler(fp.Event);

					fpList.Add(fp);
					// The menu item is recorded so that TestMenuItem will later treat this item
					// as already wired and will not attach its default handlers.
					mList.Add(item);
					return;

				case "Button":
					Button button = (Button)obj;
					button.Click += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;

				case "ToolBarButton":
					// The button's position in its toolbar is found so that the callback lands in
					// the matching slot of the toolbar's Tag list; toolbar callbacks go there
					// instead of into fpList.
					ToolBarButton toolButton = (ToolBarButton)fi.GetValue(form);
					ToolBar parent = toolButton.Parent;
					int index = 0;

					foreach (ToolBarButton candidate in parent.Buttons)
					{
						if (candidate.Equals(toolButton))
						{
							OnToolbarClick(parent, index, fp);
							return;
						}
						index++;
					}

					// Reached only if the button is not among its parent's Buttons, which leads to
					// the exception after the switch.
					break;

				// The Timer case lets OnTick and the Tick reason share OnClick, binding the
				// callback to Tick instead of Click.
				case "Timer":
					Timer timer = (Timer)obj;
					timer.Tick += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;

				case "Check_Box":
					Quabeto.VisualClearWin.Check_Box check_box = (Quabeto.VisualClearWin.Check_Box)obj;
					check_box.Click += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;

				case "CheckBox":
					CheckBox objCheckBox = (CheckBox)obj;
					objCheckBox.Click += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;

				case "Radio_Button":
					Quabeto.VisualClearWin.Radio_Button radio_button
						= (Quabeto.VisualClearWin.Radio_Button)obj;
					radio_button.Click += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;

				case "RadioButton":
					RadioButton objRadioButton = (RadioButton)obj;
					objRadioButton.Click += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;


				case "ProgressBar":
					ProgressBar prgBar = (ProgressBar)obj;
					prgBar.Click += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;


				default:
					throw new Exception("The class " + fi.FieldType.Name + " is not supported in OnClick.");
			}

			throw new Exception("OnClick failed to find toolbar button " + name + ".");
		}


		//////////////////////////////////////////////////////////////////////////////
		public void OnCheckedChanged(string name, int fptr)
		{
			// Unlike OnClick, the control comes from GetControl and the switch uses its runtime
			// type name.
			Control control = GetControl(name);
			FunctionPointer fp = new FunctionPointer(this, fptr, "CheckedChanged");

			string type = control.GetType().Name;

			switch (type)
			{
				case "Check_Box":
					Quabeto.VisualClearWin.Check_Box check_box = (Quabeto.VisualClearWin.Check_Box)control;
					check_box.CheckedChanged += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;

				case "CheckBox":
					CheckBox checkBox = (CheckBox)control;
					checkBox.CheckedChanged += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;

				case "Radio_Button":
					Quabeto.VisualClearWin.Radio_Button radio_button = (Quabeto.VisualClearWin.Radio_Button)control;
					radio_button.CheckedChanged += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;

				case "RadioButton":
					RadioButton radioButton = (RadioButton)control;
					radioButton.CheckedChanged += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;
			}
			throw new Exception("The class " + type + " is not supported in OnCheckedChanged.");
		}


		//////////////////////////////////////////////////////////////////////////////
		public void OnScroll(string name, int fptr)
		{
			Control control = GetControl(name);
			FunctionPointer fp = new FunctionPointer(this, fptr, "OnScroll");

			string type = control.GetType().Name;

			// Only Track_Bar and TrackBar are accepted; any other control type throws.
			switch (type)
			{
				case "Track_Bar":
					Quabeto.VisualClearWin.Track_Bar track_bar = (Quabeto.VisualClearWin.Track_Bar)control;
					track_bar.Scroll += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;

				case "TrackBar":
					TrackBar trackBar = (TrackBar)control;
					trackBar.Scroll += new EventHandler(fp.Event);

					fpList.Add(fp);
					return;
			}
			throw new Exception("The class " + type + " is not supported in OnScroll.");
		}


		//////////////////////////////////////////////////////////////////////////////
		public void OnTick(string name, int fptr)
		{
			OnClick(name, fptr);
		}


		//////////////////////////////////////////////////////////////////////////////
		public void OnEvent(string name, string reason, int fptr)
		{
			// These four reasons go to the specialised binders; Tick reuses OnClick, which binds a
			// Timer's Tick.
			switch (reason)
			{
				case "CheckedChanged": OnCheckedChanged(name, fptr); return;
				case "Click": OnClick(name, fptr); return;
				case "Scroll": OnScroll(name, fptr); return;
				case "Tick": OnClick(name, fptr); return;
			}


			FunctionPointer fp = new FunctionPointer(this, fptr, reason);
			object[] args = new object[1];

			switch (reason)
			{
				case "ChangeUICues": args[0] = new UICuesEventHandler(fp.ChangeUICues); break;
				case "DragDrop": args[0] = new DragEventHandler(fp.DragDrop); break;
				case "DragEnter": args[0] = new DragEventHandler(fp.DragDrop); break;
				case "DragOver": args[0] = new DragEventHandler(fp.DragDrop); break;
				case "GiveFeedback": args[0] = new GiveFeedbackEventHandler(fp.GiveFeedback); break;
				case "HelpRequested": args[0] = new HelpEventHandler(fp.HelpRequested); break;
				case "KeyDown": args[0] = new KeyEventHandler(fp.KeyDown); break;
				case "KeyPress": args[0] = new KeyPressEventHandler(fp.KeyPress); break;
				case "KeyUp": args[0] = new KeyEventHandler(fp.KeyDown); break;
				case "Layout": args[0] = new LayoutEventHandler(fp.LayoutEvent); break;
				case "MouseDown": args[0] = new MouseEventHandler(fp.MouseDown); break;
				case "MouseMove": args[0] = new MouseEventHandler(fp.MouseDown); break;
				case "MouseUp": args[0] = new MouseEventHandler(fp.MouseDown); break;
				case "Paint": args[0] = new PaintEventHandler(fp.Paint); break;
				case "QueryAccessibilityHelp": args[0] = new QueryAccessibilityHelpEventHandler(fp.QueryAccessibilityHelp); break;
				case "QueryContinueDrag": args[0] = new QueryContinueDragEventHandler(fp.QueryContinueDrag); break;
				case "Validating": args[0] = new CancelEventHandler(fp.CancelEvent); break;
				case "BeforeLabelEdit":
					// The first letter of the control's runtime type name picks the delegate: a
					// name starting with 'T', such as TreeView, gets node label events, and any
					// other, such as ListView, gets item label events.
					if (GetControl(name).GetType().Name[0] == 'T')
						args[0] = new NodeLabelEditEventHandler(fp.NodeLabelEditEvent);
					else
						args[0] = new LabelEditEventHandler(fp.LabelEditEvent);
					break;
				case "AfterLabelEdit":
					if (GetControl(name).GetType().Name[0] == 'T')
						args[0] = new NodeLabelEditEventHandler(fp.NodeLabelEditEvent);
					else
						args[0] = new LabelEditEventHandler(fp.LabelEditEvent);
					break;
				case "ColumnClick": args[0] = new ColumnClickEventHandler(fp.ColumnClickEvent); break;
				case "AfterCheck": args[0] = new TreeViewEventHandler(fp.TreeViewEvent); break;
				case "BeforeCheck": args[0] = new TreeViewCancelEventHandler(fp.TreeViewCancelEvent); break;
				case "AfterCollapse": args[0] = new TreeViewEventHandler(fp.TreeViewEvent); break;
				case "BeforeCollapse": args[0] = new TreeViewCancelEventHandler(fp.TreeViewCancelEvent); break;
				case "AfterExpand": args[0] = new TreeViewEventHandler(fp.TreeViewEvent); break;
				case "BeforeExpand": args[0] = new TreeViewCancelEventHandler(fp.TreeViewCancelEvent); break;
				case "AfterSelect": args[0] = new TreeViewEventHandler(fp.TreeViewEvent); break;
				case "BeforeSelect": args[0] = new TreeViewCancelEventHandler(fp.TreeViewCancelEvent); break;

				case "CommandStateChange":
					// Browser events are added directly on the object that GetBrowser returns, not
					// by reflection, and return early.
					GetBrowser("OnEvent", name).CommandStateChange +=
						new DWebBrowserEvents2_CommandStateChangeEventHandler(fp.CommandStateChangeEvent);
					fpList.Add(fp);
					return;

				case "DocumentComplete":
					GetBrowser("OnEvent", name).DocumentComplete +=
						new DWebBrowserEvents2_DocumentCompleteEventHandler(fp.DocumentCompleteEvent);
					fpList.Add(fp);
					return;

				case "HtmlEvent":
					args[0] = new HtmlEventHandler(fp.HtmlEvent);
					break;

				case "PropertyValueChanged":
					args[0] = new PropertyValueChangedEventHandler(fp.PropertyValueChangedEvent);
					break;

				default: args[0] = new EventHandler(fp.Event); break;
			}

			// The event is looked up on the control's runtime type, and the delegate type chosen
			// above must match it.
			Control control = GetControl(name);
			EventInfo info = control.GetType().GetEvent(reason);
			if (info == null) throw new Exception("OnEvent could not find the event " + reason + ".");
			info.GetAddMethod().Invoke(control, args);

			fpList.Add(fp);
		}


		//////////////////////////////////////////////////////////////////////////////
		public void RegisterCallback(string name, int fptr)
		{
			// Setting the form's Tag to this Dialog lets code that holds only a form reach this
			// Dialog, as child forms do through MdiParent.Tag.
			form.Tag = this;
			// Entries are appended, and CallCallback runs the first one in registration order that
			// matches.
			rList.Add(new CallbackItem(this, name, fptr));
		}


		//////////////////////////////////////////////////////////////////////////////
		public static int CallCallback(object d, string name)
		{
			// d must be a Dialog; the first CallbackItem whose Equals accepts the name runs, and
			// its Event result is returned.
			Dialog dialog = (Dialog)d;
			foreach (CallbackItem callback in dialog.rList)
				if (callback.Equals(name)) return callback.Event();

			throw new Exception("CallCallback could not find " + name + ".");
		}


		//////////////////////////////////////////////////////////////////////////////
		void AddBlankTip(MenuItem menuItem)
		{

			// Each menu item gets at most one blank-tip entry, however often it is tested.
			foreach (mnData item in mnList)
				if (item.item == menuItem)
					return;

			// form.MdiParent is null if this is not an MdiChild
			Dialog dialog =
				form.IsMdiChild ? (Dialog)form.MdiParent.Tag : this;
			if (isTabMdiChild) dialog = tabMdiParent;
			// The tip is registered on the MDI or tab parent's Dialog when this form is a child, so
			// selection tips go to the parent window.
			mnData mn = new mnData(dialog, null, null, menuItem);

			// Selecting the item runs SelectBlank on its mnData, which is tied to the Dialog
			// chosen above.
			menuItem.Select += new EventHandler(mn.SelectBlank);
			mnList.Add(mn);
		}


		//////////////////////////////////////////////////////////////////////////////
		void TestMenuItem(MenuItem item, int extMenu, MenuItem parent)
		{
			string name = GetMenuObjectName(item);
			// A menu that no field names, such as the Reset/Description menu that Mono's
			// PropertyGrid gives itself, is not the form's, so it is left alone.
			if (name == null) return;
			int start = name.LastIndexOf("_");
			// Standard menus mark special items by the last underscore segment of the name, such
			// as 'mnFile_RecentFiles6' or 'mnWin_Windows'; both flags need the form to have a main
			// menu.
			bool rFiles = (form.Menu != null && start > 0 && name.LastIndexOf("_RecentFiles") == start);
			bool windows = (form.Menu != null && start > 0 && name.LastIndexOf("_Windows") == start);
			// extMenu is 0 for a standard menu, 1 for a Main_Menu and 2 for a Context_Menu, as
			// GetExtendedMenuType gives.
			bool extMode = !(extMenu == 0);

			if (!Final)
			{
				// In the binding pass, a plain item whose name has a suffix gets that suffix bound
				// as its click method, so 'mnFile_Open' binds 'Open'; a disabled item whose last
				// segment starts with '_Save' is also kept in svItem.
				if (!extMode && start > 0 && !rFiles && !windows)
				{
					// Generate the _Save_Acc_A -> ... function calls
					if (name.IndexOf("_Save") == start
						&& !item.Enabled) svItem = item;
					OnClick(name, name.Remove(0, start + 1));
				}
			}
			else
			{
				if (extMenu == 1)
				{
					// Extended main menus keep special roles in a per-item callback string instead
					// of the name; a RecentFiles or Windows callback is rewritten as '_' plus the
					// callback with start 0, so the code below reads it like a name suffix.
					Main_Menu menu = (Main_Menu)item.GetMainMenu();
					string callback = menu.GetCallback(item);
					rFiles = (callback != null && callback.StartsWith("RecentFiles"));
					windows = (callback != null && callback.StartsWith("Windows"));
					if (rFiles || windows)
					{
						name = "_" + callback;
						start = 0;
					}
				}

				// Handle recent files code separately
				if (rFiles)
				{
					// Store the MenuItem pointer and disable it.
					rfItem = item;
					item.Enabled = false;

					int length;
					int max = 8;
					// The digits after '_RecentFiles', 12 characters past start, set the list
					// size: '_RecentFiles5' gives 5, and missing or unparsable digits keep 8.
					int index = start + 12;
					if (name.Length > index)
					{
						try { max = int.Parse(name.Remove(0, index)); }
						catch { max = 8; }
					}
					rfMax = max;

					Dialog parentdialog = null;
					// A child form fills its recent-files list from the parent Dialog's entries,
					// numbered from 1; the parent's rfItem must already be set.
					if (form.IsMdiChild) parentdialog = (Dialog)form.MdiParent.Tag;
					else if (isTabMdiChild) parentdialog = tabMdiParent;

					if (parentdialog != null)
					{
						length = parentdialog.rfItem.MenuItems.Count;

						for (int i = 0; i < length; i++)
						{
							string text = parentdialog.rfItem.MenuItems[i].Text;
							AddRecentFile(i + 1, text);
						}
					}
				}


				if (!extMode)
				{
					// Text after the first '|' becomes the menu tip and is cut from the shown
					// text: 'Open|Open a file' shows 'Open' with tip 'Open a file', and any later
					// '|' stays in the tip.
					string[] a = item.Text.Split(new char[] { '|' }, 2);
					item.Text = a[0];
					if (a.Length == 2) MenuTip(name, a[1]);
				}

				// In a tab child, the Windows item's parent menu gets a Popup handler, and wnItem
				// keeps the item for it.
				if (isTabMdiChild && windows && parent != null)
				{
					FunctionPointer tmp = new FunctionPointer(this, 0, null);
					parent.Popup += new EventHandler(tmp.PopupEvent);
					wnItem = item;
				}


				// Items that are already in mList have a callback, so they skip the
				// default Shortcut or error handlers.
				foreach (MenuItem listedItem in mList)
					if (item == listedItem)
					{
						if (!extMode) AddBlankTip(item);
						return;
					}


				FunctionPointer fp = null;

				// An item with a shortcut that is not under a main menu gets a handler that
				// emulates its shortcut key; other standard-menu items without a callback get
				// ErrorEvent.
				if (!item.Shortcut.Equals(Shortcut.None) && item.GetMainMenu() == null)
				{
					fp = new FunctionPointer(this, 0, item.Shortcut.ToString());
					item.Click += new EventHandler(fp.EmulateKeyEvent);
				}
				else if (!extMode)
				{
					fp = new FunctionPointer(this, 0, "Click");
					item.Click += new EventHandler(fp.ErrorEvent);
				}

				// Adding the item to mList makes a later call return early at the check above
				// instead of attaching a second default handler.
				if (fp != null)
				{
					fpList.Add(fp);
					mList.Add(item);
				}

				if (!extMode) AddBlankTip(item);
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		void TestMenuItems(MenuItem menu, int extendedMenu)
		{
			foreach (MenuItem item in menu.MenuItems)
			{
				// Submenu headers are never bound; they get only a blank tip in the finishing
				// pass, and each leaf is tested with its immediate parent menu.
				if (item.IsParent)
				{
					if (Final) AddBlankTip(item);
					TestMenuItems(item, extendedMenu);
				}
				else TestMenuItem(item, extendedMenu, menu);
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		int GetExtendedMenuType(Menu menu)
		{
			int extMenu = 0;
			// The match is on the exact runtime type name, so any other Menu, subclasses of these
			// two included, counts as standard (0).
			switch (menu.GetType().Name)
			{
				case "Main_Menu": extMenu = 1; break;
				case "Context_Menu": extMenu = 2; break;
			}
			return extMenu;
		}


		//////////////////////////////////////////////////////////////////////////////
		void CheckMenu(Menu menu)
		{
			if (menu == null) return;
			int extMenu = GetExtendedMenuType(menu);


			// Top-level leaf items are tested with a null parent, so only items inside a submenu
			// can take the tab Windows popup hook.
			foreach (MenuItem item in menu.MenuItems)
			{
				if (item.IsParent)
				{
					if (Final) AddBlankTip(item);
					TestMenuItems(item, extMenu);
				}
				else TestMenuItem(item, extMenu, null);
			}


			if (Final && extMenu > 0)
			{
				// Status-bar output goes to the MDI or tab parent's Dialog when this form is a
				// child.
				Dialog dialog = form.IsMdiChild ? (Dialog)form.MdiParent.Tag : this;
				if (isTabMdiChild) dialog = tabMdiParent;

				string sbName;
				object sbValue;
				// The first StatusBar field is the target; when it has a first panel, that panel's
				// name replaces the field name, and with no status bar sbName stays null.
				dialog.GetFirstComponent("StatusBar", "<NoFail>", out sbName, out sbValue);

				string mainPanel = null;
				if (sbValue != null)
					mainPanel = dialog.GetFirstPanel((StatusBar)sbValue);
				if (mainPanel != null) sbName = mainPanel;

				if (extMenu == 1)
				{
					// For a Main_Menu, the form's main menu is loaded, with the tab parent or this
					// Dialog passed as the last argument.
					Main_Menu mainMenu = (Main_Menu)form.Menu;
					mainMenu.Load(dialog, sbName, isTabMdiChild ? tabMdiParent : this);
				}
				else
				{
					Context_Menu conMenu = (Context_Menu)menu;
					conMenu.Load(dialog, sbName);
				}
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		void CollectionCheckMenu(Control.ControlCollection collection)
		{
			// Walks the whole control tree depth first and checks each control's context menu;
			// CheckMenu returns at once for a null one.
			foreach (Control c in collection)
			{
				CheckMenu(c.ContextMenu);
				if (c.Controls.Count > 0) CollectionCheckMenu(c.Controls);
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		void CheckMenus(bool final)
		{
			// Final is read by CheckMenu, TestMenuItems and TestMenuItem to choose between the
			// binding pass and the finishing pass.
			Final = final;

			CheckMenu(form.Menu);
			CheckMenu(form.ContextMenu);

			// Actions all context menus recursively
			CollectionCheckMenu(form.Controls);

			// Check the context menus of the listed controls
			foreach (Control ctControl in ctList) CheckMenu(ctControl.ContextMenu);

			// The MenuComplete handler is attached only in the finishing pass and only when some
			// tip entry exists.
			if (final && mnList.Count > 0) form.MenuComplete += new EventHandler(MenuComplete);
		}


		//////////////////////////////////////////////////////////////////////////////
		public void InsertMenuItem(string newName, string name, string text, int fptr)
		{
			// Both overloads take the new name first; the item is inserted before name.
			InsertMenuItem(newName, name, text, fptr, false);
		}
		/// <summary>
		/// After picks whether the new item goes after the item called name or before it.
		/// </summary>
		public void InsertMenuItem(string newName, string name, string text, int fptr, bool After)
		{
			string field;
			object obj;
			GetObject(name, "InsertMenuItem", out field, out obj);
			if (field != "MenuItem") throw new Exception("InsertMenuItem could not find " + name + ".");

			MenuItem parentItem = (MenuItem)obj;

			// This lookup passes a null method, so it neither throws nor caches, and any hit means
			// newName is already taken.
			GetObject(newName, null, out field, out obj);
			if (obj != null) throw new Exception(newName + " already exists in InsertMenuItem.");

			FunctionPointer fp = new FunctionPointer(this, fptr, "Click");
			MenuItem newItem = new MenuItem(text, new EventHandler(fp.Event));
			int pos;

			// For an item that sits directly on the form's main menu bar, After puts the new item
			// first inside that item's own submenu instead of beside it on the bar.
			if (After && parentItem.Parent == form.Menu)
				parentItem.MenuItems.Add(0, newItem);
			else
			{
				// Otherwise the new item goes at the named item's index in its parent, or one past
				// it: index 2 with After gives 3.
				pos = parentItem.Index;
				if (After) pos++;
				parentItem.Parent.MenuItems.Add(pos, newItem);
			}

			// dList lets GetObject find the item by newName, and mList keeps TestMenuItem from
			// giving it default handlers.
			dList.Add(new MenuItemPlus(newItem, newName));
			mList.Add(newItem);


			// It is too complex to work out whether this is in a Main_Menu or Context_Menu.
			// So get this wrong here and the array index might point to the wrong image.
			Menu menu = parentItem.GetMainMenu();
			if (menu == null) menu = parentItem.GetContextMenu();
			// Extended menus give the new item a null image; standard menus need nothing here.
			switch (GetExtendedMenuType(menu))
			{
				case 1: ((Main_Menu)menu).SetImageIndex(newItem, null); break;
				case 2: ((Context_Menu)menu).SetImageIndex(newItem, null); break;
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		public void RemoveMenuItem(string name)
		{
			// callingFunction names the caller in error messages; a caller may set it first, and
			// it is reset to null at the end.
			if (callingFunction == null) callingFunction = "RemoveMenuItem";

			string field;
			object obj;
			GetObject(name, callingFunction, out field, out obj);
			if (field != "MenuItem") throw new Exception(callingFunction + " could not find " + name + ".");

			MenuItem itemPtr = (MenuItem)obj;

			// The item is taken out of mList, dList, its parent menu and the name cache around its
			// disposal, so no later lookup returns the disposed item.
			mList.Remove(itemPtr);
			MenuItemPlus mip = null;
			foreach (MenuItemPlus item in dList)
				if (name == item.Name)
				{
					mip = item;
					break;
				}
			if (mip != null) dList.Remove(mip);
			itemPtr.Parent.MenuItems.Remove(itemPtr);
			itemPtr.Dispose();
			hashTable.Remove(name);
			callingFunction = null;
		}


		//////////////////////////////////////////////////////////////////////////////
		private bool RemoveString(string kind, int val, ref string key, ref int code)
		{

			// Remove Caption_, Text_ or Value_ to get code number
			int pos = key.IndexOf(kind);
			// Only the first occurrence of kind is removed, and val is added once: key
			// 'Text_Title' with kind 'Text_' and val 2 becomes 'Title' and adds 2 to code; the
			// return value says whether kind was found.
			if (pos >= 0)
			{
				code += val;
				key = key.Remove(pos, kind.Length);
				return true;
			}
			return false;
		}
	}
}
