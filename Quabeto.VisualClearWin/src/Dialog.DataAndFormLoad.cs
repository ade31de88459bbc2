/*
 * Manages a Dialog's caption, its store of named string, integer and double variables, its saving
 * and loading of control values in the registry, its load sequence, file drag-and-drop, and
 * keeping controls stretched when the form resizes. Ordinary variable names read and write entries
 * in uList. Reserved names begin with '#' and are mostly worked out from the event arguments that
 * FunctionPointer holds for the event now running; each kind of event has its own helper. FormLoad
 * loads the controls, replays the calls queued in iaList, and then loads saved values from the
 * registry. AddPivots records which controls stretch and hooks FormResize only when at least one
 * does.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using SHDocVw;

namespace Quabeto.VisualClearWin
{
	public partial class Dialog
	{
		/// <summary>
		/// Keeps only the text after the last backslash, so "C:\docs\a.txt" becomes "a.txt"; the
		/// test is at &gt; 0, so a lone leading backslash is kept. A tab MDI container only renames
		/// its selected tab, and a child renames its parent's tab and its own form. Any other form
		/// adds the "#Caption" string data, and a null value there joins as empty text.
		/// </summary>
		private void SetShortCaption(string path)
		{
			string shorter = path;
			int at = shorter.LastIndexOf("\\");
			if (at > 0) shorter = shorter.Remove(0, at + 1);
			if (isTabMdiContainer) tabMdiControl.SetSelectedTabText(shorter);
			else if (isTabMdiChild)
			{
				tabMdiParent.tabMdiControl.SetSelectedTabText(shorter);
				form.Text = shorter;
			}
			else
				form.Text = shorter + GetStringData("#Caption");
		}
		/// <summary>Sets the Dialog caption.</summary>
		/// <param name="text">the required caption</param>
		public void SetCaption(string text)
		{
			form.Text = text;
		}
		/// <summary>Returns the caption of the Dialog.</summary>
		public string GetCaption()
		{
			return form.Text;
		}
		/// <summary>
		/// Uses reflection to read each field in fieldInfo on the form and returns the name of the
		/// first field whose value Equals obj. The result is null when fieldInfo is null or no
		/// field matches.
		/// </summary>
		private string GetObjectName(Object obj)
		{
			if (fieldInfo != null)
			{
				for (int i = 0; i < fieldInfo.Length; i++)
				{
					Object o = fieldInfo[i].GetValue(form); 
					if (o != null && o.Equals(obj)) return fieldInfo[i].Name;
				}
			}
			return null;
		}
		private string GetMenuObjectName(Object obj)
		{
			string name = GetObjectName(obj);
			// Menu items that are not fields are matched by the item itself against dList.
			if (name == null)
			{
				// Only GetSender's "MenuItem" case calls this, so the cast holds there.
				MenuItem mi = (MenuItem)obj;
				foreach (MenuItemPlus mip in dList)
					if (mip.Item == mi) { name = mip.Name; break; }
			}
			return name;
		}
		/// <summary>
		/// Chooses by the sender's exact runtime type name, so a subclass whose name differs goes
		/// to the default field lookup. For a ToolBar the name comes from the clicked button in the
		/// event arguments, not from the toolbar itself.
		/// </summary>
		private string GetSender()
		{
			Object sender = FunctionPointer.Sender;
			if (sender == null) return null;
			switch (sender.GetType().Name)
			{
				case "MenuItem":
					return GetMenuObjectName(sender);
				case "ToolBar":
					ToolBarButtonClickEventArgs tbc = (ToolBarButtonClickEventArgs)FunctionPointer.eventArgs;
					return GetObjectName(tbc.Button);
				case "Dialog":
					return form.Name;
				default:
					return GetObjectName(sender);
			}
		}
		/// <summary>Sets the Cursor for a control.</summary>
		/// <param name="name">the name of the Control</param>
		/// <param name="cursor">the name of the Cursor</param>
		public void SetCursor(string name,string cursor)
		{
			Cursor cr;
			// The name is lowered, so matching ignores case; an unknown name throws before any
			// control is touched.
			switch (cursor.ToLower())
			{
				case "appstarting": cr = Cursors.AppStarting; break;
				case "arrow": cr = Cursors.Arrow; break;
				case "cross": cr = Cursors.Cross; break;
				case "default": cr = Cursors.Default; break;
				case "hand": cr = Cursors.Hand; break;
				case "help": cr = Cursors.Help; break;
				case "hsplit": cr = Cursors.HSplit; break;
				case "ibeam": cr = Cursors.IBeam; break;
				case "no": cr = Cursors.No; break;
				case "nomove2d": cr = Cursors.NoMove2D; break;
				case "nomovehoriz": cr = Cursors.NoMoveHoriz; break;
				case "nomovevert": cr = Cursors.NoMoveVert; break;
				case "paneast": cr = Cursors.PanEast; break;
				case "panne": cr = Cursors.PanNE; break;
				case "pannorth": cr = Cursors.PanNorth; break;
				case "pannw": cr = Cursors.PanNW; break;
				case "panse": cr = Cursors.PanSE; break;
				case "pansouth": cr = Cursors.PanSouth; break;
				case "pansw": cr = Cursors.PanSW; break;
				case "panwest": cr = Cursors.PanWest; break;
				case "sizeall": cr = Cursors.SizeAll; break;
				case "sizenesw": cr = Cursors.SizeNESW; break;
				case "sizens": cr = Cursors.SizeNS; break;
				case "sizenwse": cr = Cursors.SizeNWSE; break;
				case "sizewe": cr = Cursors.SizeWE; break;
				case "uparrow": cr = Cursors.UpArrow; break;
				case "vsplit": cr = Cursors.VSplit; break;
				case "waitcursor": cr = Cursors.WaitCursor; break;
				default: throw new Exception("SetCursor cannot find " + cursor + ".");
			}
			GetControl(name).Cursor = cr;
		}
		/// <summary>Sets a string variable to use in the Dialog.</summary>
		/// <param name="Name">the symbolic name (identifier)</param>
		/// <param name="data">the data string</param>
		public void setStringData(string Name, string data)
		{
			// Skips the reserved-name check, so other code can write '#' names through it. The
			// first entry with the same name is updated; if none exists, a new one is added.
			foreach (uData ud in uList) if (ud.name == Name) { ud.stringData = data; return; }
			uList.Add(new uData(Name, data));
		}
		/// <summary>Sets a string variable to use in the Dialog.</summary>
		/// <param name="Name">the symbolic name (identifier)</param>
		/// <param name="data">the data string</param>
		public void SetStringData(string Name, string data)
		{
			// An empty name throws at Name[0]. From outside, the only reserved names that can be
			// written are #FileType and #Caption.
			if (Name[0] == '#') switch (Name)
				{
					case "#FileType": break;
					case "#Caption": break;
					default: throw new Exception("SetStringData cannot set " + Name);
				}
			setStringData(Name, data);
		}
		private void setIntegerData(string Name, int data)
		{
			// Any positive value enables the save menu item, and zero or a negative value disables
			// it. A tab MDI child changes its parent's item instead of its own.
			if (Name == "#Modified")
			{
				MenuItem svi = isTabMdiChild ? tabMdiParent.svItem : svItem;
				if (svi != null) svi.Enabled = data > 0;
			}
			foreach (uData ud in uList) if (ud.name == Name) { ud.intData = data; return; }
			uList.Add(new uData(Name, data));
		}
		/// <summary>Sets an integer variable to use in the Dialog.</summary>
		/// <param name="Name">the symbolic name (identifier)</param>
		/// <param name="data">the integer</param>
		public void SetIntegerData(string Name, int data)
		{
			// #Modified is the only reserved integer that callers may set.
			if (Name[0] == '#' && Name != "#Modified") throw new Exception("SetIntegerData cannot set " + Name);
			setIntegerData(Name, data);
		}
		/// <summary>Sets a numeric variable to use in the Dialog.</summary>
		/// <param name="Name">the symbolic name (identifier)</param>
		/// <param name="data">the number</param>
		public void SetDoubleData(string Name, double data)
		{
			if (Name[0] == '#') throw new Exception("SetDoubleData cannot set " + Name);
			// A name has one uData entry no matter which type is written, so a name that already
			// holds a string just gets its doubleData slot updated here, and the other slots stay
			// as they were.
			foreach (uData ud in uList) if (ud.name == Name) { ud.doubleData = data; return; }
			uList.Add(new uData(Name, data));
		}
		/// <summary>Sets a property of a control.</summary>
		/// <param name="name">the name of the control</param>
		/// <param name="property">the required property</param>
		/// <param name="val">the new value to assign to the property</param>
		public void SetProperty(string name, string property, int val)
		{
			Control c = GetControl(name);
			// Properties starting "Panel" need a control whose type name is exactly Drawing_Panel.
			// A "Panel" property that is not one of the three listed falls through to the second
			// switch and throws there.
			if (property.StartsWith("Panel")) {
				if (c.GetType().Name != "Drawing_Panel") throw new Exception("SetProperty (Panel properties) can only be used with a Drawing_Panel.");
				Drawing_Panel p = (Drawing_Panel)c; switch (property) {
				case "PanelSelection": p.Selection = (Selection)val; return;
				// The integer is cast straight to the enum and is not checked against its defined
				// values.
				case "PanelSelectionButton": p.mouseButtons = (MouseButtons)val; return;
				case "PanelSelectionColour": p.selectionColor = Color.FromArgb(val); return;
				}
			}
			switch (property) {
			// Color.FromArgb takes packed ARGB, so 0x00FF0000 has alpha 0 and is fully
			// transparent; opaque red needs unchecked((int)0xFFFF0000).
			case "ForeColor": c.ForeColor = Color.FromArgb(val); return;
			case "BackColor": c.BackColor = Color.FromArgb(val); return;
			default: throw new Exception("SetProperty does not recognise the property " + property + ".");
			}
		}
		/// <summary>
		/// Only NodeLabelEditEventArgs and TreeViewEventArgs are matched, by exact type name. Any
		/// other argument type, including TreeViewCancelEventArgs, gives a null node.
		/// </summary>
		private TreeNode GetCurrentNode()
		{
			if (FunctionPointer.eventArgs == null) throw new Exception("There is no current TreeView event.");
			TreeNode node=null; 
			switch (FunctionPointer.eventArgs.GetType().Name)
			{
				case "NodeLabelEditEventArgs": NodeLabelEditEventArgs te = (NodeLabelEditEventArgs)FunctionPointer.eventArgs; node = te.Node; break;
				case "TreeViewEventArgs": TreeViewEventArgs tv = (TreeViewEventArgs)FunctionPointer.eventArgs; node = tv.Node; break;
			}
			return node;
		}
		private string GetTreeViewString(string Name)
		{
			TreeNode node = GetCurrentNode();
			// With no node the answer is an empty string. A name not in the switch below gives
			// null.
			if (node == null) return("");
			switch (Name)
			{
				case "#NodeFullPath": return node.FullPath;
				case "#NodeLabel": return node.Text;
				case "#NodeData": return GetNodeData(node);
			}
			return null;
		}
		private int GetTreeViewInteger(string Name)
		{
			switch (Name)
			{
				// Reads the integer through the Tree_View's pValue pointer. The answer is -1 when
				// there is no node, the tree is not a Tree_View, or pValue is null.
				case "#NodeItem": 
				{
					TreeNode node = GetCurrentNode();
					if (node == null) return(-1);
					TreeView tv = node.TreeView;
					if (tv.GetType().Name == "Tree_View")
					{
						Tree_View tree = (Tree_View)tv;
						unsafe { if (tree.pValue != null) return *(tree.pValue); }
					}
					break;
				}
				case "#NodeIsSelected":
				{
					// Casts directly, so arguments of another type throw InvalidCastException,
					// while null arguments reach the message below. A selected node gives 1, and
					// any other gives 0.
					TreeViewCancelEventArgs te = (TreeViewCancelEventArgs)FunctionPointer.eventArgs;
					if (te == null || te.Node == null) throw new Exception("There is no current TreeView event.");
					return te.Node.IsSelected ? 1:0;
				}
			}
			return(-1);
		}
		private string GetDocumentCompleteString(string Name)
		{
			// WebBrowser events are kept in the separate eventArgs2 slot, not in eventArgs.
			DWebBrowserEvents2_DocumentCompleteEvent ev = (DWebBrowserEvents2_DocumentCompleteEvent)FunctionPointer.eventArgs2;
			if (ev == null) throw new Exception("There is no current DocumentComplete event.");
			switch (Name)
			{
				case "#DocumentCompleteURL": return (string)ev.uRL;
			}
			return null;
		}
		private string GetHTMLString(string Name)
		{
			HtmlEventArgs ev = (HtmlEventArgs)FunctionPointer.eventArgs;
			// #HTMLtype only needs the event, while #HTMLid and #HTMLtagName also need a source
			// element and are null without one.
			if (ev == null || ev.Event == null) throw new Exception("There is no current HTML event.");
			switch (Name)
			{
				case "#HTMLtype": return ev.Event.type;
			}
			if (ev.Event.srcElement != null) switch (Name)
			{
				case "#HTMLid": return ev.Event.srcElement.id;
				case "#HTMLtagName": return ev.Event.srcElement.tagName;
			}
			return null;
		}
		private string GetPropertyValueChangedString(string Name)
		{
			PropertyValueChangedEventArgs ev = (PropertyValueChangedEventArgs)FunctionPointer.eventArgs;
			switch (Name)
			{
				case "#PropertyValueChangedLabel": return ev.ChangedItem.Label;
				case "#PropertyValueChangedValue": return ev.ChangedItem.Value.ToString();
				case "#PropertyValueChangedOldValue": return ev.OldValue.ToString();
			}
			return null;
		}
		/// <summary>Returns a string variable used in the Dialog.</summary>
		/// <param name="Name">the symbolic name (identifier)</param>
		public string GetStringData(string Name)
		{
			// Some reserved names are worked out from the current event. Others, from #Label to
			// #Caption, fall through to the stored entries like ordinary names. An unknown '#'
			// name throws.
			if (Name[0] == '#') switch (Name)
				{
					case "#Event": return FunctionPointer.Reason;
					// A leading underscore on the sender name is removed. With no sender, as
					// outside an event, the answer is null.
					case "#Sender": string sendername = GetSender(); if (sendername != null && sendername.StartsWith("_")) sendername = sendername.Remove(0, 1); return sendername;
					case "#NodeFullPath": return GetTreeViewString(Name);
					case "#NodeLabel": return GetTreeViewString(Name);
					case "#NodeData": return GetTreeViewString(Name);
					case "#DocumentCompleteURL": return GetDocumentCompleteString(Name);
					case "#HTMLtype": return GetHTMLString(Name);
					case "#HTMLid": return GetHTMLString(Name);
					case "#HTMLtagName": return GetHTMLString(Name);
					case "#PropertyValueChangedLabel": return GetPropertyValueChangedString(Name);
					case "#PropertyValueChangedValue": return GetPropertyValueChangedString(Name);
					case "#PropertyValueChangedOldValue": return GetPropertyValueChangedString(Name);
					case "#Label": break;
					case "#FileName": break;
					case "#FileType": break;
					case "#File": break;
					case "#Caption": break;
					default: throw new Exception(Name + " in GetStringData is not recognised.");
				}
			// A name never set gives null.
			foreach (uData ud in uList) if (ud.name == Name) return ud.stringData;
			return null;
		}
		/// <summary>
		/// This helper and the event helpers after it follow one pattern. Each casts the current
		/// event arguments to its own type, so null arguments throw the named message and arguments
		/// of another type throw InvalidCastException. A name missing from its switch gives 0.
		/// </summary>
		private int GetMouseInteger(string Name)
		{
			MouseEventArgs me = (MouseEventArgs)FunctionPointer.eventArgs;
			if (me == null) throw new Exception("There is no current mouse event.");
			switch (Name)
			{
				case "#MouseButton": return (int)me.Button;
				case "#MouseX": return me.X;
				case "#MouseY": return me.Y;
				case "#MouseClicks": return me.Clicks;
				case "#MouseDelta": return me.Delta;
			}
			return 0;
		}
		private int GetDragDropInteger(string Name)
		{
			DragEventArgs ev = (DragEventArgs)FunctionPointer.eventArgs;
			if (ev == null) throw new Exception("There is no current DragDrop event.");
			switch (Name)
			{
				// KeyState is a bit mask of the mouse buttons and modifier keys held down.
				case "#DragDropKeyState": return ev.KeyState;
				case "#DragDropX": return ev.X;
				case "#DragDropY": return ev.Y;
			}
			return 0;
		}
		private int GetHelpRequestedInteger(string Name)
		{
			HelpEventArgs ev = (HelpEventArgs)FunctionPointer.eventArgs;
			if (ev == null) throw new Exception("There is no current HelpRequested event.");
			switch (Name)
			{
				case "#HelpRequestedMousePosX": return ev.MousePos.X;
				case "#HelpRequestedMousePosY": return ev.MousePos.Y;
			}
			return 0;
		}
		private int GetKeyUpDownInteger(string Name)
		{
			KeyEventArgs ev = (KeyEventArgs)FunctionPointer.eventArgs;
			if (ev == null) throw new Exception("There is no current KeyUp/KeyDown event.");
			switch (Name)
			{
				case "#KeyUpDownKeyValue": return ev.KeyValue;
				case "#KeyUpDownModifiers": return (int)ev.Modifiers;
			}
			return 0;
		}
		private int GetKeyPressInteger(string Name)
		{
			KeyPressEventArgs ev = (KeyPressEventArgs)FunctionPointer.eventArgs;
			if (ev == null) throw new Exception("There is no current KeyPress event.");
			switch (Name)
			{
				// The char widens to its code, so 'A' gives 65.
				case "#KeyPressKeyChar": return ev.KeyChar;
			}
			return 0;
		}
		private int GetQueryContinueDragInteger(string Name)
		{
			QueryContinueDragEventArgs ev = (QueryContinueDragEventArgs)FunctionPointer.eventArgs;
			if (ev == null) throw new Exception("There is no current QueryContinueDrag event.");
			switch (Name)
			{
				case "#QueryContinueDragKeyState": return ev.KeyState;
			}
			return 0;
		}
		private int GetCommandStateChangeInteger(string Name)
		{
			DWebBrowserEvents2_CommandStateChangeEvent ev = (DWebBrowserEvents2_CommandStateChangeEvent)FunctionPointer.eventArgs2;
			if (ev == null) throw new Exception("There is no current CommandStateChange event.");
			switch (Name)
			{
				case "#CommandStateChangeCommand": return ev.command;
				case "#CommandStateChangeEnable": return ev.enable ? 1:0;
			}
			return 0;
		}
		/// <summary>Returns an integer variable used in the Dialog.</summary>
		/// <param name="Name">the symbolic name (identifier)</param>
		public int GetIntegerData(string Name)
		{
			// #MouseStartX and #MouseStartY read the static Drawing_Panel.start, which does not
			// depend on the current event. #Modified, #Item and #Column fall through to the stored
			// entries.
			if (Name[0] == '#') switch (Name)
				{
					case "#PageNumber": return GetPrintInteger(Name);
					case "#CopyNumber": return GetPrintInteger(Name);
					case "#LeftMargin": return GetPrintInteger(Name);
					case "#RightMargin": return GetPrintInteger(Name);
					case "#TopMargin": return GetPrintInteger(Name);
					case "#BottomMargin": return GetPrintInteger(Name);
					case "#Height": return GetPrintInteger(Name);
					case "#Width": return GetPrintInteger(Name);
					case "#NodeItem": return GetTreeViewInteger(Name);
					case "#NodeIsSelected": return GetTreeViewInteger(Name);
					case "#MouseButton": return GetMouseInteger(Name);
					case "#MouseX": return GetMouseInteger(Name);
					case "#MouseY": return GetMouseInteger(Name);
					case "#MouseStartX": return Drawing_Panel.start.X;
					case "#MouseStartY": return Drawing_Panel.start.Y;
					case "#MouseClicks": return GetMouseInteger(Name);
					case "#MouseDelta": return GetMouseInteger(Name);
					case "#DragDropKeyState": return GetDragDropInteger(Name);
					case "#DragDropX": return GetDragDropInteger(Name);
					case "#DragDropY": return GetDragDropInteger(Name);
					case "#HelpRequestedMousePosX": return GetHelpRequestedInteger(Name);
					case "#HelpRequestedMousePosY": return GetHelpRequestedInteger(Name);
					case "#KeyUpDownKeyValue": return GetKeyUpDownInteger(Name);
					case "#KeyUpDownModifiers": return GetKeyUpDownInteger(Name);
					case "#KeyPressKeyChar": return GetKeyPressInteger(Name);
					case "#QueryContinueDragKeyState": return GetQueryContinueDragInteger(Name);
					case "#Modified": break;
					case "#Item": break;
					case "#Column": break;
					case "#CommandStateChangeCommand": return GetCommandStateChangeInteger(Name);
					case "#CommandStateChangeEnable": return GetCommandStateChangeInteger(Name);
					default: throw new Exception(Name + " in GetIntegerData is not recognised.");
				}
			// A name never set gives 0, so it cannot be told apart from a stored zero.
			foreach (uData ud in uList) if (ud.name == Name) return ud.intData;
			return 0;
		}
		/// <summary>Returns a numeric variable used in the Dialog.</summary>
		/// <param name="Name">the symbolic name (identifier)</param>
		public double GetDoubleData(string Name)
		{
			// No reserved name holds a double, so every '#' name throws.
			if (Name[0] == '#') throw new Exception(Name + " in GetDoubleData is not recognised.");
			foreach (uData ud in uList) if (ud.name == Name) return ud.doubleData;
			return 0;
		}
		internal void RegistryItemTransfer(string name, ref string data, bool load)
		{
			// The key is HKEY_CURRENT_USER\Software\company\product\form name. A company or
			// product equal to assemblyName is replaced with the fixed name. CreateSubKey opens or
			// creates each level, so even a load leaves the keys in place.
			string companyName = form.CompanyName;
			if (companyName == assemblyName) companyName = "Quabeto Software";
			string productName = form.ProductName;
			if (productName == assemblyName) productName = "VisualClearWin";
			RegistryKey rc = Registry.CurrentUser;
			RegistryKey rs = rc.CreateSubKey("Software");
			RegistryKey ra = rs.CreateSubKey(companyName);
			RegistryKey rv = ra.CreateSubKey(productName);
			RegistryKey rd = rv.CreateSubKey(form.Name);
			// Loading passes the current data as the default, so a missing value leaves data as it
			// was.
			if (load) data = (string)rd.GetValue(name, data); else rd.SetValue(name, data);
			rd.Close(); rv.Close(); ra.Close(); rs.Close();
		}
		internal void RegistryItemTransfer(string name, ref int data, bool load)
		{
			string companyName = form.CompanyName;
			if (companyName == assemblyName) companyName = "Quabeto Software";
			string productName = form.ProductName;
			if (productName == assemblyName) productName = "VisualClearWin";
			RegistryKey rc = Registry.CurrentUser;
			RegistryKey rs = rc.CreateSubKey("Software");
			RegistryKey ra = rs.CreateSubKey(companyName);
			RegistryKey rv = ra.CreateSubKey(productName);
			RegistryKey rd = rv.CreateSubKey(form.Name);
			// A stored value of another registry kind, such as a string, makes the int cast throw
			// InvalidCastException.
			if (load) data = (int)rd.GetValue(name, data); else rd.SetValue(name, data);
			rd.Close(); rv.Close(); ra.Close(); rs.Close();
		}
		/// <summary>
		/// Walks the whole control tree and recurses into children of every control, whether or not
		/// its type is listed. Each listed control type is given this Dialog as Dlg before its own
		/// RegistryTransfer runs with the same direction.
		/// </summary>
		private void RegistryTransfer(Control.ControlCollection collection,bool load)
		{
			foreach (Control c in collection)
			{
				switch (c.GetType().Name)
				{
					case "Combo_Box": Combo_Box qc = (Combo_Box)c; qc.Dlg = this; qc.RegistryTransfer(load); break;
					case "Check_Box": Check_Box qk = (Check_Box)c; qk.Dlg = this; qk.RegistryTransfer(load); break;
					case "Radio_Button": Radio_Button qr = (Radio_Button)c; qr.Dlg = this; qr.RegistryTransfer(load); break;
					case "Int32_Box": Int32_Box qi = (Int32_Box)c; qi.Dlg = this; qi.RegistryTransfer(load); break;
					case "Double_Box": Double_Box qd = (Double_Box)c; qd.Dlg = this; qd.RegistryTransfer(load); break;
					case "Decimal_UpDown": Decimal_UpDown qw = (Decimal_UpDown)c; qw.Dlg = this; qw.RegistryTransfer(load); break;
					case "Double_UpDown": Double_UpDown qu = (Double_UpDown)c; qu.Dlg = this; qu.RegistryTransfer(load); break;
					case "Track_Bar": Track_Bar qb = (Track_Bar)c; qb.Dlg = this; qb.RegistryTransfer(load); break;
					case "Text_Box": Text_Box qt = (Text_Box)c; qt.Dlg = this; qt.RegistryTransfer(load); break;
					case "RichText_Box": RichText_Box qx = (RichText_Box)c; qx.Dlg = this; qx.RegistryTransfer(load); break;
					case "Tab_Control": Tab_Control qa = (Tab_Control)c; qa.Dlg = this; qa.RegistryTransfer(load); break;
				}
				if (c.Controls.Count > 0) RegistryTransfer(c.Controls, load);
			}
		}
		private void LoadControls(Control.ControlCollection collection)
		{
			// A copy is walked, because a Tab_Control MDI container adds its panel and toolbar to
			// this collection.
			foreach (Control c in new System.Collections.ArrayList(collection))
			{
				switch (c.GetType().Name)
				{
					case "Drawing_Panel": Drawing_Panel dc = (Drawing_Panel)c; dc.LoadControl(false); break;
					case "Explorer_Box": Explorer_Box bx = (Explorer_Box)c; bx.LoadControl(); break;
					case "Color_Picker": Color_Picker cp = (Color_Picker)c; cp.LoadControl(); break;
					case "Tab_Control":
						Tab_Control tc = (Tab_Control)c; tc.LoadControl();
						// Only one Tab_Control MDI container is allowed per form, and none on a
						// tab MDI child. The form's menu at this moment is kept as
						// defaultTabMdiMenu.
						if (tc.IsMdiContainer)
						{
							if (isTabMdiContainer) throw new Exception("This form has more than one Tab_Control MDI container");
							if (isTabMdiChild) throw new Exception("A MDI child form cannot contain a Tab_Control MDI container");
							isTabMdiContainer = true; tabMdiControl = tc; defaultTabMdiMenu = form.Menu;
						}
						break;
					case "Property_Grid": Property_Grid pg = (Property_Grid)c; pg.LoadControl(); break;
				}
				if (c.Controls.Count > 0) LoadControls(c.Controls);
			}
		}


		/// <summary>
		/// Controls are loaded and refreshed first. The calls queued in iaList are then replayed in
		/// order and cleared, so each runs once, and an unknown function name is skipped. Registry
		/// values load last, so a saved value replaces what a replayed call set.
		/// </summary>
		private unsafe void FormLoad()
		{
			LoadControls(form.Controls);
			RefreshAll(); isLoaded = true;
			foreach (iaData ia in iaList)
			{
				switch (ia.functionName)
				{
					case "LinkIntegerArray": LinkIntegerArray(ia.controlName, ia.pInt, ia.Bool); break;
					case "SetInteger": SetInteger(ia.controlName, ia.Int); break;
					case "SetIntegerArray": SetIntegerArray(ia.controlName, ia.pInt); break;
					case "SetDouble": SetDouble(ia.controlName, ia.Double); break;
					case "SetChecked": SetChecked(ia.controlName, ia.Bool); break;
					case "SetEnabled": SetEnabled(ia.controlName, ia.Bool); break;
					case "SetPushed": SetPushed(ia.controlName, ia.Bool); break;
					case "LoadTreeView": ((Tree_View)GetControl(ia.controlName)).Load(); break;
				}
			}
			iaList.Clear();
			RegistryTransfer(form.Controls, true);
		}
		private void FormDragEnter(object sender, DragEventArgs e)
		{
			// Only file drops get the Copy effect; for other data the effect is left as it came.
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effect = DragDropEffects.Copy;
		}

		private void FormDragDrop(object sender, DragEventArgs e)
		{
            // A top-level form asks to save first and stops if PromptToSave returns false. An MDI
            // child skips that and sends every dropped file, in order, to its parent's Dialog,
            // which is taken from MdiParent.Tag.
            Array a = (Array)e.Data.GetData(DataFormats.FileDrop);
			int len = a.GetLength(0);
			if (!form.IsMdiChild && !PromptToSave()) return;
			Dialog d = form.IsMdiChild ? (Dialog)form.MdiParent.Tag : this;
			for (int i = 0; i < len; i++) d.DoMdiOpen((String)a.GetValue(i));
		}
		private void AddPivot(Control c,Pivot pvt)
		{
			// pList stays null until the first pivot is added, and AddPivots uses that null to
			// decide whether to hook Resize.
			if (pList == null) pList = new System.Collections.ArrayList();
			pList.Add(new PivotData(c,pvt));
		}
		private void AddPivotToControl(Control c)
		{
			// Matches exact type names, and only records controls whose Pivoting is not None. A
			// pivoting Tab_Control is also given this Dialog as Dlg.
			switch (c.GetType().Name)
			{
				case "Drawing_Panel":
					Drawing_Panel dp = (Drawing_Panel)c;
					if (dp.Pivoting != Pivot.None) AddPivot(c, dp.Pivoting);
					break;
				case "List_Box":
					List_Box lb = (List_Box)c;
					if (lb.Pivoting != Pivot.None) AddPivot(c, lb.Pivoting);
					break;
				case "Combo_Box":
					Combo_Box cb = (Combo_Box)c;
					if (cb.Pivoting != Pivot.None) AddPivot(c, cb.Pivoting);
					break;
				case "CheckedList_Box":
					CheckedList_Box cl = (CheckedList_Box)c;
					if (cl.Pivoting != Pivot.None) AddPivot(c, cl.Pivoting);
					break;
				case "List_View":
					List_View lv = (List_View)c;
					if (lv.Pivoting != Pivot.None) AddPivot(c, lv.Pivoting);
					break;
				case "Tab_Control":
					Tab_Control tc = (Tab_Control)c;
					if (tc.Pivoting != Pivot.None) { tc.Dlg = this; AddPivot(c, tc.Pivoting); }
					break;
				case "Tree_View":
					Tree_View tv = (Tree_View)c;
					if (tv.Pivoting != Pivot.None) AddPivot(c, tv.Pivoting);
					break;
				case "Group_Box":
					Group_Box gb = (Group_Box)c;
					if (gb.Pivoting != Pivot.None) AddPivot(c, gb.Pivoting);
					break;
				case "Text_Box":
					Text_Box qt = (Text_Box)c;
					if (qt.Pivoting != Pivot.None) AddPivot(c, qt.Pivoting);
					break;
				case "RichText_Box":
					RichText_Box qr = (RichText_Box)c;
					if (qr.Pivoting != Pivot.None) AddPivot(c, qr.Pivoting);
					break;
				case "Explorer_Box":
					Explorer_Box eb = (Explorer_Box)c;
					if (eb.Pivoting != Pivot.None) AddPivot(c, eb.Pivoting);
					break;
			}
		}
		private void AddPivotsToCollection(Control.ControlCollection collection)
		{
			foreach (Control c in collection)
			{
				AddPivotToControl(c);
                if (c.Controls.Count > 0) AddPivotsToCollection(c.Controls);
			}
		}
		private void AddPivots()
		{
			// Only forms with a sizable border get pivots.
			if (form.FormBorderStyle != FormBorderStyle.Sizable && form.FormBorderStyle != FormBorderStyle.SizableToolWindow) return;
			AddPivotsToCollection(form.Controls);
			// Controls in ctList are checked as well, but their children are not.
			foreach (Control c in ctList) AddPivotToControl(c);
			if (pList != null) form.Resize += FormResize;
		}
		/// <summary>
		/// Stretches each visible control so that its right and bottom margins stay fixed; with a
		/// parent width of 400, an X of 10 and a rightMargin of 20, the width becomes 370. Vertical
		/// pivots skip the width, Horizontal pivots skip the height, and any other value changes
		/// both. Hidden controls are skipped and keep their old size.
		/// </summary>
		internal void FormResize(object sender, EventArgs e)
		{
			foreach (PivotData pv in pList)
			{
				Control c = pv.control;
				if (c.Visible)
				{
					if (pv.pivoted != Pivot.Vertical) c.Width = c.Parent.Width - c.Location.X - pv.rightMargin;
					if (pv.pivoted != Pivot.Horizontal) c.Height = c.Parent.Height - c.Location.Y - pv.bottomMargin;
				}
			}
		}
		private void MenuComplete(object sender, EventArgs e)
		{
			// Once the menu closes, clears the text last written to the status panel and forgets
			// that panel.
			if (mnData.lastPanel != null) { SetText(mnData.lastPanel, ""); mnData.lastPanel = null; }
		}
	}
}
