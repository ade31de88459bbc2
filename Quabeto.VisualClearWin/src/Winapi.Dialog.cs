#region Using directives

using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
#endregion

namespace Quabeto.VisualClearWin
{
	/// <summary>
	/// Wrapper class for Windows Forms
	/// </summary>
	public partial class Dialog
	{
		#region StandardCallback

		// Standard Menu Callbacks
		///<summary>
		///The standard callback that is called by some of the controls
		///</summary>
		///<remarks>
		///If you have not specified a callback for one of these controls this one will be called automatically.
		///</remarks>
		///<param name = "Event">The Event name</param>
		///<param name = "sender">The name of the calling control</param>
		public void StandardCallback(string Event, string sender)
		{
			// Commands act on the frame that owns the layout and file dialogs: a classic MDI child
			// forwards to its MDI parent, found through the parent form's Tag, which must hold its
			// Dialog.
			Dialog mp = (form.IsMdiChild)?(Dialog)form.MdiParent.Tag:this;

			// A tabbed MDI child is not a real MdiChild of any form, so its owner is taken from
			// tabMdiParent instead.
			if (isTabMdiChild) 
				mp= tabMdiParent;

			// SDI means no classic MDI container and no tabbed MDI on either side; New, Open, Save
			// and SaveAs then act on this dialog itself rather than on a child.
			bool isSDI = !mp.form.IsMdiContainer && !isTabMdiContainer && !isTabMdiChild;
			
			switch (Event) 
			{		
				case "Cascade":
					mp.form.LayoutMdi(MdiLayout.Cascade);
					return ;
				case "TileHorizontal":
					mp.form.LayoutMdi(MdiLayout.TileHorizontal);
					return ;
				case "TileVertical":
					mp.form.LayoutMdi(MdiLayout.TileVertical);
					return ;
				case "ArrangeIcons":
					mp.form.LayoutMdi(MdiLayout.ArrangeIcons);
					return ;
				case "Close":
					if (isTabMdiContainer || isTabMdiChild)
						mp.tabMdiControl.RemovePage();
					else
						CloseDialog() ; 
					return;
				case "CloseAll":
					if (!isTabMdiContainer)
					{
						if (form.IsMdiContainer)
						{
							// Children are walked from the last index down, and the loop stops at
							// the first child whose save prompt returns false, so any child still
							// left open stays open.
							for (int i = form.MdiChildren.Length - 1; i >= 0; i--)
							{
								Dialog dlg = (Dialog)form.MdiChildren[i].Tag;
								if (!dlg.PromptToSave()) break;
								dlg.CloseDialog();
							}
						}
					}
					else
						tabMdiControl.CloseAll();
					return ;
				case "Details":
					ListViewOp(View.Details);
					return ;
				case "LargeIcon":
					ListViewOp(View.LargeIcon);
					return ;
				case "List":
					ListViewOp(View.List);
					return ;
				case "SmallIcon":
					ListViewOp(View.SmallIcon);
					return ;
				case "Left":
					TreeViewOp(Event);
					return ;
				case "Right":
					TreeViewOp(Event);
					return ;
				case "Up":
					TreeViewOp(Event);
					return ;
				case "Down":
					TreeViewOp(Event);
					return ;
				case "ExpandAll":
					TreeViewOp(Event);
					return ;
				case "CollapseAll":
					TreeViewOp(Event);
					return ;
				case "WordWrap":
					TextOp(Event);
					return ;
				case "Font":
					TextOp(Event);
					return ;
				case "SelectAll":
					TextOp(Event);
					return ;
				case "Delete":
					TextOp(Event);
					return ;
				case "Cut":
					SendKeys.Send("^X");
					return ;
				case "Copy":
					SendKeys.Send("^C");
					return ;
				case "Paste":
					SendKeys.Send("^V");
					return ;
				case "Undo":
					SendKeys.Send("^Z");
					return ;
				case "Redo":
					SendKeys.Send("^Y");
					return ;
				case "Bold":
					RichTextOp(sender, Event);
					return ;
				case "Italic":
					RichTextOp(sender, Event);
					return ;
				case "Underline":
					RichTextOp(sender, Event);
					return ;
				case "Strikeout":
					RichTextOp(sender, Event);
					return ;
				case "DrawingCut":
					DrawingOp(Event);
					return ;
				case "DrawingCopy":
					DrawingOp(Event);
					return ;
				case "DrawingDelete":
					DrawingOp(Event);
					return ;				
				case "DrawingSelectAll":
					DrawingOp(Event);
					return ;
				case "DrawingPaste":
					DrawingOp(Event);
					return ;
				case "DrawingPasteFrom":
					DrawingOp(Event);
					return ;
				case "DrawingCopyTo":
					DrawingOp(Event);
					return ;
				case "GoBack":
					BrowserOp(Event);
					return ;
				case "GoForward":
					BrowserOp(Event);
					return ;
				case "StopDownload":
					BrowserOp(Event);
					return ;
				case "Refresh":
					BrowserOp(Event);
					return ;
				case "WebPrint":
					BrowserOp(Event);
					return ;
				case "Exit":
					// This library returns 0 for OK, which is the reverse of the DialogResult
					// convention, so dlgResult and form.DialogResult are both set.
					mp.dlgResult = 0;
					mp.form.DialogResult = DialogResult.OK;
					// A modal form closes by itself once DialogResult is set; only a modeless form
					// needs an explicit Close.
					if (!mp.form.Modal) 
						mp.form.Close() ; 
					// System.Windows.Forms goes for Windows conventions and, 0 = cancel, 1 = OK
					// vclPlus goes for C conventions and, 0 = OK , 1 = cancel
					return ;
				case "New":
					if (isSDI)
					{
						// In SDI the single document is replaced, so unsaved changes are offered
						// for saving first and the recent-file list is brought up to date.
						if (!PromptToSave()) return ;
						UpdateRecentFileList();
					}
					
					CancelEventArgs e = new CancelEventArgs();

					// "#FileType" is set to "[New]" only while OnCreating runs, and only if the
					// caller has not already set it, so the creating callback can tell New apart
					// from Open. It is cleared straight afterwards so a later create does not see
					// it.
					if (mp.GetStringData("#FileType")==null) mp.setStringData("#FileType", "[New]");
			
					mp.OnCreating(e);
					
					mp.setStringData("#FileType", null);
				
					if (e.Cancel) return;
					
					// The creating callback is expected to set mdiChild by calling CreateMdiChild.
					// In SDI no child is created, so the dialog itself takes the place of the new
					// document.
					if (mdiChild == null)
					{
						if (!isSDI) throw new Exception("You must call CreateMdiChild in a CreateChild callback");
						// For a VisualClearWin7+ SDI Form
						mdiChild = this;			
					}
					// newFileCount lives on the frame and is never reset here, so captions keep
					// counting up across all children: the third New gives "Untitled3".
					mp.newFileCount += 1;					
					string sFile = "Untitled" + mp.newFileCount.ToString();
					
					mdiChild.SetShortCaption(sFile);
					// A null "#FileName" marks the document as never saved, so a later Save asks
					// for a name through the SaveFileDialog.
					mdiChild.setStringData("#FileName", null);
					mdiChild.setIntegerData("#Modified", 0);
					// mdiChild is cleared so the next New must supply a fresh child again.
					mdiChild = null;
					return ;
				case "Open":
					if (isSDI)
					{
						if (!PromptToSave()) return ;
						UpdateRecentFileList();
					}
					
					string s;
					object ob;
					OpenFileDialog od;

					// The OpenFileDialog is taken from the frame's components under the "Open"
					// label; a missing dialog leaves ob null and the cast below fails.
					mp.GetFirstComponent("OpenFileDialog", "Open", out s, out ob);			
					od = (OpenFileDialog)ob;
					

					if (od.ShowDialog(form) != DialogResult.OK) return ;

					// With Multiselect each chosen file is opened through DoMdiOpen in turn, in
					// the order FileNames returns them.
					if (od.Multiselect)
					{
						int count = od.FileNames.Length;
						for (int i = 0; i < count; i++)
							mp.DoMdiOpen(od.FileNames[i]);
					}
					else	
						mp.DoMdiOpen(od.FileName);
					return ;
				case "SaveAs":
					Dialog ma = this;
					if (!isSDI) 
					{
						// In MDI modes the command applies to the active child; when no child is
						// active nothing happens.
						ma = mp.GetActiveMdiChild();
						if (ma == null) return;
					}

					ma.GetFirstComponent("SaveFileDialog", "SaveAs",out s, out ob);			
					SaveFileDialog sd = (SaveFileDialog)ob;
			
					if (sd.ShowDialog(form) != DialogResult.OK) return ;
					
					// The old name is kept so that it can be put back if the saving callback
					// cancels, leaving the document's name unchanged.
					string oldName = ma.GetStringData("#FileName");
					// "#FileName" is set before OnSaving, so the saving callback reads the new
					// target path from it.
					ma.setStringData("#FileName", sd.FileName );
					
					e = new CancelEventArgs(); 
					ma.OnSaving(e);
				
					if (e.Cancel) 
						ma.setStringData("#FileName", oldName );	
					else
					{	
						ma.setIntegerData("#Modified", 0);
						// sd is never null on this path; the check mirrors the Save case, where no
						// dialog is shown if a name already exists.
						if (sd!=null) ma.SetShortCaption(sd.FileName);
					}
					
					return ;
				case "Save":
					ma = this;
					if (!isSDI) 
					{
						ma = mp.GetActiveMdiChild();
						if (ma == null) return;
					}

					oldName = ma.GetStringData("#FileName");
					sd = null;
					// A document with no name yet is handled as SaveAs; a named one is saved
					// straight to its current path with no dialog.
					if (oldName == null)
					{
						ma.GetFirstComponent("SaveFileDialog", "Save", out s, out ob);						
						sd = (SaveFileDialog)ob;
						if (sd.ShowDialog(form) != DialogResult.OK) return ;
						ma.setStringData("#FileName", sd.FileName );
					}

					e = new CancelEventArgs(); 
					
					ma.OnSaving(e);
					
					if (e.Cancel) 
						ma.setStringData("#FileName", oldName );	
					else
					{	
						ma.setIntegerData("#Modified", 0);
						// The caption changes only when a new name was chosen; a plain save of a
						// named file leaves the caption as it is.
						if (sd!=null) ma.SetShortCaption(sd.FileName);
					}
					
					return ;
				case "Print":
					GetFirstComponent("PrintDialog", "Print", out s, out ob);
					
					PrintDialog pd = (PrintDialog)ob;

					if (pd.ShowDialog(form) == DialogResult.OK)
						if (pd.Document != null)
						{
							// The page counter is reset before each print run so the page callback
							// starts from the first page again.
							FunctionPointer.CurrentPrintPage = 0;
							pd.Document.Print();
						}
						else
							throw new Exception("Print:You must specify a Document in the properties of a PrintDialog.");

					return ;
				case "PrintPreview":
					GetFirstComponent("PrintPreviewDialog", "PrintPreview", out s, out ob);
		
					PrintPreviewDialog ppd = (PrintPreviewDialog)ob;
					
					if (ppd.Document!=null)
					{
						// Preview runs the same page callback as printing, so the counter has to
						// start at zero here too.
						FunctionPointer.CurrentPrintPage = 0;
						ppd.ShowDialog(form);
					}
					else
						throw new Exception("PrintPreview:You must specify a Document in the properties of a PrintPreviewDialog.");

					return ;
				case "PageSetup":
					GetFirstComponent("PageSetupDialog", "PageSetup", out s, out ob);

					PageSetupDialog psd = (PageSetupDialog)ob;
				
					if (psd.Document != null)
						psd.ShowDialog(form);
					else
						throw new Exception("PageSetup:You must specify a Document in the properties of a PageSetupDialog.");

					return ;
				default:
					// Commands of the form "htm<n>" pass the integer n to WebCommand on the first
					// Explorer_Box; for example, "htm5" sends 5.
					if (Event.StartsWith("htm"))
					{
						GetFirstComponent("Explorer_Box", "WebCommand", out s, out ob);					

						WebCommand(s, ToInteger(Event.Substring(3)));
					}
					else
						throw new Exception("Standard callback " + Event + " not recognised.");
					return ;
			}
		}

		#endregion

		#region methods
	
		/// <summary>
		/// Depth-first search by name. A name with a leading underscore also matches the control
		/// without it, so "_Edit" finds "Edit". The first match in collection order wins.
		/// </summary>
		private Control FindControl(Control.ControlCollection collection, string name)
		{
			foreach (Control child in collection)
			{
				if (child.Name == name || "_" + child.Name == name) 
					return child;

				if (child.Controls.Count > 0)
				{
					Control c = FindControl(child.Controls, name);
					if (c != null) return c;
				}

				// Tab pages are searched again through TabPages after the plain child walk has
				// already covered them; both tab control types are handled the same way.
				switch (child.GetType().Name)
				{
					case "TabControl":
						foreach (TabPage tp in ((TabControl)child).TabPages)
						{
							Control c = FindControl(tp.Controls, name);
							if (c != null) return c;
						}
						break;
					case "Tab_Control":
						foreach (TabPage tp in ((Tab_Control)child).TabPages)
						{
							Control c = FindControl(tp.Controls, name);
							if (c != null) return c;
						}
						break;
				}
			}

			return null;
		}

		/// <summary>
		/// For a tabbed MDI child the controls sit on the TabPage whose Tag is this dialog, inside
		/// the parent's tab control. Returns null when no page has that Tag.
		/// </summary>
		private Control GetControlFromParent(string name)
		{
			Tab_Control tc = tabMdiParent.tabMdiControl;
			if (tc != null)
			{
				foreach (TabPage page in tc.TabPages)
				{
					if (object.Equals(page.Tag, this))			
						return FindControl(page.Controls, name);
				}
			}
			return null;
		}

		///<summary>
		///Gets a control in a dialog
		///</summary>
		///<remarks>
		///Call GetControl when you need to call functions in the control's own class.
		///The 3 calls below are equivalent:
		///</remarks>
		///<example>
		///Dialog dlg = DialogCreateFromFile("Edit.rc", "Dlg_1", null);
		///
		///CheckBox ch1 = (CheckBox)dlg.GetControl("Check_1");
		///ch1.Checked = true;
		///
		///or
		///
		///CheckBox ch2;
		///dlg.setControl(ch2, "Check_1");
		///ch1.Checked = true;
		///
		///or
		///
		///CheckBox ch2;
		///dlg.GetControl(out ch2, "Check_1");
		///ch1.Checked = true;
		///
		///or
		///
		///Dialog.CheckBox ch2;
		///dlg.setControl(ch2, "Check_1");
		///ch1.Checked = true;
		///</example>
		///<param name = "name">The name of the control</param>
		///<returns> The system.windows.forms control</returns>
		public Control GetControl(string name) 
		{
			// Lookups are cached by the name that was asked for, so an underscore-prefixed name
			// and its plain form get separate cache entries.
			if (hashTable.Contains(name))
				return hashTable[name] as Control;
			else
			{
				Control cArg = FindControl(form.Controls, name);

				// ctList is searched by exact name only, after the form's own tree finds nothing.
				if (cArg == null)
					foreach (Control c in ctList)
						if (c.Name == name) 
						{
							cArg = c; 
							break;
						}

				// Look for controls in MDI Tab parent.
				if (cArg == null && isTabMdiChild) 
					cArg = GetControlFromParent(name);
								
				if (cArg == null) 
					throw new Exception("Control (" + name + ") not found.");
				
				// Only controls that were found are cached; an unknown name throws and is looked
				// up again on every call.
				hashTable.Add(name, cArg);	
				return cArg;
			}
		}

		///<summary>
		///Focuses a control
		///</summary>
		///<remarks>
		///Focuses the cursor on a particular control.
		///This can be very useful when the callback has made an error that invalidates a field, For example:
		///</remarks>
		///<example>
		///if (age.GetData() < 18) age.Focus();
		///</example>
		///<param name = "name">The name of the control</param>
		public void Focus(string name) 
		{			
			GetControl(name).Focus(); 
		}	

		///<summary>
		///Links an integer data-item with a control, use Refresh to update the control when the data changes.
		///</summary>
		///<remarks>
		///Seriously consider using LinkTextEx, if you need to get at the raw text.
		///</remarks>
		///<param name = "name">The name of the control</param>
		///<param name = "pVal">Pointer to the integer</param>
		///<param name = "refreshControl">If true control refreshed when data changes, if false data refreshed when new value set in control</param>
		///<category>methods</category>
		unsafe public void LinkInteger(string name, int *pVal) 
		{
			LinkInteger(name, pVal, true);
		}

		///<summary>
		///Links an integer data-item with a control, use Refresh to update the control when the data changes.
		///</summary>
		///<remarks>
		///Seriously consider using LinkTextEx, if you need to get at the raw text.
		///</remarks>
		///<example>
		///// Auto Refresh
		///// When the slider changes the int value is set and at the same time the text box is
		///// updated, when the int is set by the program the slider is updated to reflect the change.
		///dlg.LinkInteger("InputBox_4", &amp;pInteger, refreshControl);
		///TrackBar track = (TrackBar)dlg.GetControl("TrackBar_5");
		///
		///track.ValueChanged += new EventHandler(TrackValueChanged);
		///
		///private void TrackValueChanged(Object sender, EventArgs e)
		///{
		///   TrackBar track = (TrackBar)sender;
		///   Dialog dlg = (Dialog)track.Tag;
		///
		///   dlg.SetInteger("InputBox_4", track.Value);
		///}
		///</example>
		///<param name = "name">The name of the control</param>
		///<param name = "pVal">Pointer to the integer</param>
		///<param name = "refreshControl">If true control refreshed when data changes, if false data refreshed when new value set in control</param>
		///<category>methods</category>
		unsafe public void LinkInteger(string name, int *pVal, bool refresh) 
		{
			Control c = GetControl(name);
			
			switch (c.GetType().Name)
			{
				case "Int32_Box":
					Int32_Box n1 = (Int32_Box)c;
					// The control is first set from the current value of the variable, then keeps
					// the pointer. The memory must stay fixed and alive for as long as the link
					// lasts.
					n1.Value = *pVal;
					n1.Dlg = this;
					n1.pValue = pVal; 
					n1.autoRefresh = refresh;
					break;
				case "Check_Box":
					Check_Box cb = (Check_Box)c;
					cb.Checked = *pVal!=0;
					cb.Dlg = this;
					cb.pValue = pVal; 
					cb.autoRefresh = refresh;
					break;
				case "Radio_Button":
					Radio_Button rb = (Radio_Button)c;
					rb.Checked = *pVal!=0;
					rb.Dlg = this;
					rb.pValue = pVal; 
					rb.autoRefresh = refresh;
					break;
				case "Track_Bar":
					Track_Bar sb = (Track_Bar)c;
					sb.Val = *pVal;
					sb.Dlg = this;
					sb.pValue = pVal; 
					sb.autoRefresh = refresh;
					break;
				case "Tab_Control":
					Tab_Control tc = (Tab_Control)c;
					tc.Val = *pVal;
					tc.Dlg = this;
					tc.pValue = pVal; 
					tc.autoRefresh = refresh;
					break;				
				case "List_Box":
					List_Box lb = (List_Box)c;
					// An integer link holds a single index, so the list must allow only one
					// selection; multi-select lists use LinkIntegerArray instead.
					if (lb.SelectionMode!=SelectionMode.One) 
						throw new Exception("LinkInteger "+ name + " must use SelectionMode One.");
					lb.Val = *pVal;
					lb.Dlg = this;
					lb.pValue = pVal; 
					lb.autoRefresh = refresh;
					break;
				case "Combo_Box":
					Combo_Box cbb = (Combo_Box)c;
					cbb.Val = *pVal;
					cbb.Dlg = this;
					cbb.pValue = pVal; 
					cbb.autoRefresh = refresh;
					break;
				case "List_View":
					List_View lv = (List_View)c;
					if (lv.MultiSelect) 
						throw new Exception("LinkInteger " + name + " must have MultiSelect set to false.");
					lv.Val = *pVal;
					lv.Dlg = this;
					lv.pValue = pVal; 
					lv.autoRefresh = refresh;
					break;
				case "Tree_View":
					Tree_View tv = (Tree_View)c;
					// A tree view cannot take its value until the dialog has loaded, so before
					// that the load is queued in iaList and carried out on show.
					if (isLoaded)
					{
						tv.Val = *pVal;
					}
					else  // load on show
					{	
						iaList.Add(new iaData("LoadTreeView", name, pVal));
					}
					tv.Dlg = this;
					tv.pValue = pVal; 
					tv.autoRefresh = refresh;
					break;
				case "Decimal_UpDown":
					Decimal_UpDown dx = (Decimal_UpDown)c;
					// Decimal_UpDown stores an integer link in pIntValue, apart from the double
					// pointer that LinkDouble uses, so RefreshInteger and RefreshDouble can tell
					// the two apart.
					dx.Value = *pVal;
					dx.Dlg = this;
					dx.pIntValue = pVal; 
					dx.autoRefresh = refresh;
					break;
				case "Color_Picker":
					Color_Picker cp = (Color_Picker)c;
					cp.Value = *pVal;
					cp.Dlg = this;
					cp.pValue = pVal;
					cp.autoRefresh = refresh;
					break;				
				default:
					throw new Exception(name + " is not a linked integer control.");
			}
			
			// cList is what the Refresh methods search; linking the same control again updates its
			// pointer but does not add it twice.
			if (!cList.Contains(c)) cList.Add(c);
		}

		///<summary>
		///Links an integer array data-item with a control, use Refresh to update the control when the data changes.
		///</summary>
		///<remarks>		///
		///</remarks>
		///<param name = "name">The name of the control</param>
		///<param name = "pVal">Pointer to the integer array</param>
		///<param name = "refreshControl">If true control refreshed when data changes, if false data refreshed when new value set in control</param>
		///<category>methods</category>
		unsafe public void LinkIntegerArray(string name, int *pVal) 
		{
			// Unlike LinkInteger and LinkDouble, the short form of this method turns auto refresh
			// off.
			LinkIntegerArray(name, pVal, false);
		}

		///<summary>
		///Links an integer array data-item with a control, use Refresh to update the control when the data changes.
		///</summary>
		///<remarks>
		///</remarks>
		///<example>
		///// Linked array Refresh
		///// An extra utarget is created the list box, when an array is updated any controls linked with the array are refreshed.
		///unsafe public void LInitSelect() { dlg.LinkIntegerArray("ListBox_2", &amp;initSelect, refreshControl); }
		///unsafe public void RemoveSelect()
		///{
		///	initSelect[currentTag] = 0;
		///	dlg.RefreshIntegerArray(&amp;initSelect);
		///}
		///
		///unsafe public void ClearSelect()
		///{
		///   fixed(int *dp = initSelect)
		///   {
		///      for (int i = 0; i &lt; 6; i++) dp[i] = 0;
		///   }
		///   dlg.RefreshIntegerArray(&amp;initSelect);
		///}
		///</example>
		///<param name = "name">The name of the control</param>
		///<param name = "pVal">Pointer to the integer array</param>
		///<param name = "refreshControl">If true control refreshed when data changes, if false data refreshed when new value set in control</param>
		///<category>methods</category>
		unsafe public void LinkIntegerArray(string name, int *pVal, bool refresh) 
		{
			// Before load the link is also queued, with its refresh flag, to be run again on show,
			// because the list contents may not exist yet; the link below still goes ahead now.
			if (!isLoaded)
				iaList.Add(new iaData("LinkIntegerArray", name, pVal) { Bool = refresh });

			Control c = GetControl(name);

			switch (c.GetType().Name)
			{
				case "List_Box":
					List_Box lb = (List_Box)c;
					if (lb.SelectionMode!=SelectionMode.MultiSimple && 
						lb.SelectionMode!=SelectionMode.MultiExtended) 
						throw new Exception("LinkIntegerArray " + name + " must use a multiple SelectionMode.");
					lb.Dlg = this;
					lb.pValue = pVal; 
					lb.autoRefresh = refresh;
					// SetArray(null) pulls the selection from the linked array into the control at
					// once.
					lb.SetArray(null);
					break;
				case "CheckedList_Box":
					CheckedList_Box chkList = (CheckedList_Box)c;					
					chkList.Dlg = this;
					chkList.pValue = pVal; 
					chkList.autoRefresh = refresh;
					chkList.SetArray(null);
					break;
				case "List_View":
					List_View lv = (List_View)c;
					if (!lv.MultiSelect)
						throw new Exception("LinkIntegerArray " + name + " must have MultiSelect set to true.");
					lv.Dlg = this;
					lv.pValue = pVal; 
					lv.autoRefresh = refresh;
					lv.SetArray(null);
					break;
				default:
					throw new Exception(name + " is not a linked integer array control.");
			}

			if (!cList.Contains(c)) cList.Add(c);

		}

		///<summary>
		///Links a double data-item with a control, use Refresh to update the control when the data changes.
		///</summary>
		///<remarks>
		///Seriously consider using LinkTextEx, if you need to get at the raw text.
		///
		///LinkDouble(name, *Double, true);
		///</remarks>
		///<param name = "name">The name of the control</param>
		///<param name = "pVal">Pointer to the double</param>
		///<category>methods</category>
		unsafe public void LinkDouble(string name, double *pVal) 
		{
			LinkDouble(name, pVal, true);
		}


		///<summary>
		///Links a double data-item with a control, use Refresh to update the control when the data changes.
		///</summary>
		///<remarks>
		///Seriously consider using LinkTextEx, if you need to get at the raw text.
		///</remarks>


		///<param name = "name">The name of the control</param>
		///<param name = "pVal">Pointer to the double</param>
		///<param name = "refreshControl">If true control refreshed when data changes, if false data refreshed when new value set in control</param>
		///<category>methods</category>
		unsafe public void LinkDouble(string name, double *pVal, bool refresh) 
		{
			Control c = GetControl(name);

			switch (c.GetType().Name)
			{
				case "Double_Box":
					Double_Box t3 = (Double_Box)c;
					t3.Value = *pVal;
					t3.Dlg = this;
					t3.pValue = pVal;					
					t3.autoRefresh = refresh;
					break;
				case "Double_UpDown":
					Double_UpDown dup = (Double_UpDown)c;
					dup.Value = *pVal;
					dup.Dlg = this;
					dup.pValue = pVal;					
					dup.autoRefresh = refresh;
					break;
				case "Decimal_UpDown":
					Decimal_UpDown dd = (Decimal_UpDown)c;
					dd.Value = (decimal)(*pVal);
					dd.Dlg = this;
					dd.pValue = pVal;					
					dd.autoRefresh = refresh;
					break;
				default:
					throw new Exception(name + " is not a linked double control.");
			}

			if (!cList.Contains(c)) cList.Add(c);
		}

		internal unsafe static string CopyString(byte *pName)
		{
			// Reads a null-terminated string in the system ANSI code page.
			return new string ((sbyte*)pName);
		}

		internal unsafe static string CopyString(byte *pName, int nameLen)
		{
			// Reads a fixed-length field and trims the trailing blanks that pad it, so "AB  " with
			// a length of 4 gives "AB".
			return new string ((sbyte*)pName, 0, nameLen).TrimEnd(null);
		}

		/// <summary>
		/// Writes exactly valLen bytes: shorter text is padded with spaces and longer text is cut
		/// off, with no null terminator. For example, "AB" with a length of 4 writes "AB  ". A code
		/// page that turns one char into several bytes can shift what gets cut.
		/// </summary>
		internal unsafe static void CopyStringBack(string src, byte *pVal, int valLen)
		{
			int len = src.Length;
			if (valLen > len)
				len = valLen;

			// len is the larger of the text length and valLen, so the padded array always has at
			// least valLen entries for the copy loop.
			char[] chArray = new char[len];
			// This looks like a typo, I mean it to be this.
			chArray = src.PadRight(len, ' ').ToCharArray();
			
			byte[] array = System.Text.Encoding.Default.GetBytes(chArray);
							
			for (int i = 0; i < valLen; pVal++, i++)
				*pVal = array[i];
		}
		
		///<summary>
		///Links a text data-item with a control, use Refresh to update the control when the data changes.
		///</summary>
		///<remarks>
		///Uses the byte data-type in strings.
		///LinkText is useful to get at the raw text directly from the java primitive byte. If, for example, an ordinary LinkString
		///converted the data to now null character terminated form then crashes can occur, this method is safe to call
		///<para>
		///Links a text data-item with a control, use Refresh to update the control when the data changes.
		///</para>
		///<para>
		///Note that if you are linking a string resource to an winapi.edit, which changes the text as it is typed in the status bar only updates when you click on it.		///
		///</para>
		///</remarks>
		///<param name = "name">The name of the control</param>
		///<param name = "pVal">the string pointer to link</param>
		public unsafe static void LinkText(ref Dialog dlg, byte *pName, byte *pVal, int valLen) 
		{
			LinkTextEx(ref dlg, pName, pVal, valLen, -1);
		}

		///<summary>
		///Links a text data-item with a control, use Refresh to update the control when the data changes.
		///</summary>
		///<remarks>
		///Uses the byte data-type in strings.
		///LinkText is useful to get at the raw text directly from the byte array. 
		///Winapi.edit (only a multiline Winapi text box) can have two fundamentally different sets of data, the winapi data is a string and the client data can be a string or
		///array. Here, LinkText is connected with the client text, LinkTextEx can refresh the client text or the winapi data.
		///Linktext should be preferred to linkstring as linkstring would convert the character array into null character terminated form and crashes can occur.
		///</remarks>
		///<param name = "name">The name of the control</param>
		///<param name = "pVal">the string pointer to link</param>
		///<param name = "RefreshControl">if -1 then refresh on change, if 0 then don't refresh, otherwise refresh client data copy</param>
		public unsafe static void LinkTextEx(ref Dialog dlg, byte *pName, byte *pVal, int valLen, int Refresh) 
		{
			string name = CopyString(pName);

			Control c = dlg.GetControl(name);

			// Refresh 0 turns auto refresh off and any other value turns it on. A multiline text
			// box is stricter: only -1 turns it on there.
			bool autoRefresh = Refresh != 0;

			switch (c.GetType().Name)
			{
				case "Text_Box":
					Text_Box t1 = (Text_Box)c;
					t1.Text = CopyString(pVal, valLen);
					t1.Dlg = dlg;
					t1.pValue = pVal;
					t1.Length = valLen;
					if (t1.Multiline)
					{
						if (Refresh == -1 ) autoRefresh = true;
						else autoRefresh = false;
					}
					t1.autoRefresh = autoRefresh;
					break;
				case "Combo_Box":
					Combo_Box t2 = (Combo_Box)c;
					// The text link writes typed text back to the buffer, so the combo box must
					// allow free text; a DropDownList only allows picking from its items.
					if (t2.DropDownStyle==ComboBoxStyle.DropDownList) 
						throw new Exception("LinkText Combo_Box must not be a DropDownList.");
					t2.Text = CopyString(pVal, valLen);
					t2.Dlg = dlg;
					// A combo box keeps its text link in pText, apart from the index link in
					// pValue, so the same box can hold both links.
					t2.pText = pVal;
					t2.Length = valLen;
					t2.autoRefreshText = autoRefresh;
					break;
				case "RichText_Box":					
					RichText_Box t3 = (RichText_Box)c;
					t3.Text = CopyString(pVal, valLen);
					t3.Dlg = dlg;
					t3.pValue = pVal;
					t3.Length = valLen;
					if (t3.Multiline)
					{
						if (Refresh == -1 ) autoRefresh = true;
						else autoRefresh = false;						
					}
					t3.autoRefresh = autoRefresh;
					break;
				default:
					throw new Exception(name + " is not a linked string control.");
			}
			
			if (!dlg.cList.Contains(c)) dlg.cList.Add(c);
		}

		///<summary>
		///Refreshes integer linked controls
		///</summary>
		///<remarks>
		///Consider using autoRefresh if unsure what needs refreshing.
		///This method is dependent on weighting, the user must enter Refresh commands for all controls that are not defined with a higher weighting than the control the changed the data.
		///<para>
		///Control.Weighting are defined as follows:
		///
		///Different weightings define the control's level of protection from destructive input. For example, a text_box cannot damage the data as its constrained to the available
		///length, but a Track_bar can set a value outside its sub-range and plan for changes need to be implemented in a determined order.
		///
		///For integer values (int_32x) there are three levels:
		///11 Controls - These are controls that are strictly constrained by their control definition, for example, a radio_button never contains data, so
		///there is no question of out-of-range errors and they will refresh immediately as they are with the lowest priority.
		///12 controls - These controls, again, protect their own values against changes but do not protect calling controls in the same way as the lowest
		///priority controls. For example, a track_bar will never be set with an illegal value but it can push other controls out of range. The type is refreshed after
		///lowest priority controls are first refreshed, as the type may or may not be subjected to a range check.
		///13 controls - These are controls that offer no protection whatever for illegal input. After all lower types have been refreshed the controls may or may
		///not be altered. For example, the update of a track_bar (type 12) could alter text_box_int (type 13) values which will then have to be checked.</p>
		///</para>
		///</remarks>
		///<param name = "pVal">A pointer to a integer array linked with a control</param>
		///<seealso cref="LinkInteger">
		public unsafe void RefreshInteger(int *pVal) 
		{
			// A refresh that matches no control throws, so a pointer that was never linked is
			// reported instead of being ignored.
			bool success = false;
			
			foreach (Control c in cList)
				switch (c.GetType().Name)
				{
					case "Int32_Box":
						Int32_Box n1 = (Int32_Box)c;
						if (n1.pValue == pVal)
						{
							// Each control is written only when its value differs, so no change
							// events fire when nothing has changed.
							if (n1.Value != *pVal) n1.Value = *pVal;
							success = true;
						}
						break;
					case "Check_Box":
						Check_Box cb = (Check_Box)c;
						bool v = *pVal!=0;
						if (cb.pValue == pVal)
						{
							if (cb.Checked != v) cb.Checked = v;
							success = true;
						}
						break;
					case "Radio_Button":
						Radio_Button rb  = (Radio_Button)c;
						v = *pVal!=0;
						if (rb.pValue == pVal)
						{
							if (rb.Checked != v) rb.Checked = v;
							success = true;
						}
						break;
					case "Track_Bar":
						Track_Bar tb = (Track_Bar)c;
						if (tb.pValue == pVal)
						{
							if (tb.Value != *pVal) tb.Val = *pVal;
							success = true;
						}
						break;
					case "Tab_Control":
						Tab_Control tc = (Tab_Control)c;
						if (tc.pValue == pVal)
						{
							if (tc.SelectedIndex != *pVal) tc.Val = *pVal;
							success = true;
						}
						break;
					case "List_Box":
						List_Box lb = (List_Box)c;
						// Only the List_Box linked to this pointer must be in SelectionMode One.
						if (lb.pValue != pVal) break;
						if (lb.SelectionMode == SelectionMode.One)
						{
							if (lb.SelectedIndex != *pVal) lb.Val = *pVal;
							success = true;
						}
						else
							throw new Exception("RefreshInteger accesses a List_Box that is not set to SelectionMode One.");
						break;
					case "Combo_Box":
						Combo_Box cbb = (Combo_Box)c;
						if (cbb.pValue == pVal)
						{
							if (cbb.SelectedIndex != *pVal) cbb.Val = *pVal;
							success = true;
						}
						break;
					case "List_View":
						List_View lv = (List_View)c;
						if (lv.pValue != pVal) break;
						if (lv.MultiSelect)
							throw new Exception("RefreshInteger List_View must have MultiSelect set to false.");
						else
							if (lv.pValue == pVal) 
							{
								if (lv.Val != *pVal) lv.Val = *pVal;
								success = true;
							}
						break;
					case "Tree_View":
						Tree_View tv = (Tree_View)c;
						if (tv.pValue == pVal) 
						{
							if (tv.Val != *pVal) tv.Val = *pVal;
							success = true;
						}
						break;
					case "Decimal_UpDown":
						Decimal_UpDown dx = (Decimal_UpDown)c;
						decimal dxv = (decimal)(*pVal);
						if (dx.pIntValue == pVal)
						{
							if (dx.Value != dxv) dx.Value = dxv;
							success = true;
						}
						break;
					case "Color_Picker":
						Color_Picker cp = (Color_Picker)c;
						if (cp.pValue == pVal)
						{
							if (cp.Value != *pVal) cp.Value = *pVal;
							success = true;
						}
						break;
					case "Property_Grid":
						Property_Grid pg = (Property_Grid)c;
						// A property grid matches by the pointer address as an unsigned number and
						// reports through its return value whether it held that value.
						if (pg.Refresh((uint) pVal, (*pVal).ToString())) success = true;
						break;
				}

			if (!success) throw new Exception("RefreshInteger could not find a control that uses this integer.");
		}

		///<summary>
		///Refreshes integer array linked controls
		///</summary>
		///<param name = "pVal">A pointer to a integer array linked with a control</param>
		///<seealso cref="LinkIntegerArray">
		public unsafe void RefreshIntegerArray(int *pVal) 
		{
			bool success = false;

			foreach (Control c in cList)
				switch (c.GetType().Name)
				{
					case "List_Box":
						List_Box lb = (List_Box)c;
						if (lb.pValue != pVal) break;
						if (lb.SelectionMode!=SelectionMode.MultiSimple && 
							lb.SelectionMode!=SelectionMode.MultiExtended)
							throw new Exception("LinkIntegerArray List_Box must use a multiple SelectionMode.");
						else
						{
							if (lb.pValue == pVal) 
							{
								lb.SetArray(null);
								success = true;
							}							
						}
						break;
					case "CheckedList_Box":
						CheckedList_Box chkList = (CheckedList_Box)c;
						if (chkList.pValue == pVal) 
						{							
							chkList.SetArray(null);
							success = true;
						}
						break;
					case "List_View":
						List_View lv = (List_View)c;
						if (lv.pValue != pVal) break;
						if (!lv.MultiSelect)
							throw new Exception("LinkIntegerArray List_View must have MultiSelect set to true.");
						else
							if (lv.pValue == pVal) 
							{
								lv.SetArray(null);
								success = true;
							}
						break;
				}

			if (!success) throw new Exception("RefreshIntegerArray could not find a control that uses this array.");
		}
		///<summary>
		///Links a double data-item with a control, use Refresh to update the control when the data changes.
		///</summary>
		///<remarks>
		///Seriously consider using LinkTextEx, if you need to get at the raw text.
		///</remarks>
		///<param name = "pVal">Pointer to the double</param>
		///<example>
		///// Double auto refresh 
		///// Setting a single double, *pDouble, without a refresh loop that is triggered by updating the controls
		///fixed(double *pDouble = &amp;dData)  dlg.LinkDouble("InputBox_7", pDouble, refreshControl); 
		///
		///// Refresh Double
		///// Setting a single double, *pDouble, without a refresh loop that is triggered by updating the controls
		///// (dlg.RefreshDouble(pDouble) is preferred over dlg.Refresh(&amp;dData,typeof(double)) )
		///unsafe public void IncreaseDouble()
		///{
		///  *pDotDouble += 1 ; dlg.SetText("InputBox_2", (*pDotDouble).ToString("F4")); dlg.RefreshDouble(pDotDouble);
		///
		///  // A better Refresh (RefreshDouble(pDotDouble))
		///  //if (double.TryParse(TextBox_8.Text, out value)) (*pDotDouble).Val = value;
		///}
		///</example>
		///<category>methods</category>
		unsafe public void RefreshDouble(double *pVal) 
		{
			bool success = false;

			foreach (Control c in cList)
				switch (c.GetType().Name)
				{
					case "Double_Box":
						Double_Box dg = (Double_Box)c;
						if (dg.pValue == pVal)
						{
							if (dg.Value != *pVal) dg.Value = *pVal;
							success = true;
						}
						break;
					case "Double_UpDown":
						Double_UpDown du = (Double_UpDown)c;
						if (du.pValue == pVal)
						{
							if (du.Value != *pVal) du.Value = *pVal;
							success = true;
						}
						break;
					case "Decimal_UpDown":
						Decimal_UpDown dd = (Decimal_UpDown)c;
						decimal dxv = (decimal)(*pVal);
						if (dd.pValue == pVal)
						{
							if (dd.Value != dxv) dd.Value = dxv;
							success = true;
						}
						break;
					case "Property_Grid":
						Property_Grid pg = (Property_Grid)c;
						if (pg.Refresh((uint) pVal, (*pVal).ToString())) success = true;
						break;

				}

			if (!success) throw new Exception("RefreshDouble could not find a control that uses this double.");
		}

		unsafe internal void RefreshText(Control sender, byte *pVal, int valLen)
		{
			// The control that made the change is skipped; every other control linked to the same
			// buffer gets its text, and the text is then written back into the buffer.
			foreach (Control c in cList)
				if (c!=sender)
					switch (c.GetType().Name)
					{
						case "Text_Box":
							Text_Box tb = (Text_Box)c;
							if (tb.pValue == pVal)
							{
								if (tb.Text != sender.Text) tb.Text = sender.Text;
							}
							break;
						case "Combo_Box":
							Combo_Box cb = (Combo_Box)c;
							if (cb.pText == pVal)
							{
								if (cb.Text != sender.Text) cb.Text = sender.Text;
							}
							break;
						case "RichText_Box":
							RichText_Box rb = (RichText_Box)c;
							if (rb.pValue == pVal)
							{
								if (rb.Text != sender.Text) rb.Text = sender.Text;
							}
							break;
						case "Property_Grid":
							Property_Grid pg= (Property_Grid)c;
							pg.Refresh((uint) pVal, sender.Text);
							break;
					}

			CopyStringBack(sender.Text, pVal, valLen);
		}
		#endregion
	}
}
