/*
 * Gives the Dialog class runtime operations on named form elements: menu accelerators, tips and
 * images, a progress bar in the status bar, controls added or removed at run time, text and image
 * files, text search and printing, and commands sent to a web browser control. Elements are found
 * by name through GetObject, GetFirstComponent and GetControl. Misuse throws an exception, while
 * recoverable failures such as a file error or a missing selection set VCWerror. Controls made by
 * AddControl live in ctList, which GetControl searches before the form's own controls. The print
 * helpers read static state on FunctionPointer, so they only work while a print page event is in
 * progress.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.InteropServices;
using mshtml;
using SHDocVw;
namespace Quabeto.VisualClearWin
{	public partial class Dialog
	{
//********************************************************************
	public void SetMenuAccelerator(string name,string accel)
	{ if (callingFunction==null)
	  callingFunction="SetMenuAccelerator";//nested call
	  // callingFunction may already be set by a caller such as AddAccelerator so that error
	  // messages name the outer method; it is cleared at the end of a successful call so a later
	  // direct call names itself.
	  string	field;
	  object	obj;
	  //get the menu item
	  GetObject(name,callingFunction,out field,out obj);
	  // GetObject reports through field what kind of element the name found; anything but a
	  // MenuItem is rejected.
	  if (field!="MenuItem")
	  throw new Exception(callingFunction+" could not find "+name+".");
	  MenuItem	mItem=(MenuItem)obj;
	  //analyse the accelerator string
	  string	aString=accel.ToUpper();
	  // i doubles as the found flag of the letter and digit scan below and stays 0 unless a
	  // character is taken; number holds the function key number.
	  int		i=0,number=0;	//default number parses as none
	  // shortcut adds up Keys modifier bits and one key code, and the total is cast to Shortcut at
	  // the end; for example Keys.Control plus 'S' (83) is the value of Shortcut.CtrlS. SHIFT and
	  // CTRL are tried only when the ALT check returns false.
	  int		shortcut=0;
	  //do the modifier keys first
	  if (!RemoveString("ALT",(int)Keys.Alt,ref aString,ref shortcut))
	  { RemoveString("SHIFT",(int)Keys.Shift,ref aString,ref shortcut);
		RemoveString("CTRL",(int)Keys.Control,ref aString,ref shortcut);
	  }//found alt, or not alt, 0or other modifier
	  //try the function keys
	  if (! (RemoveString("DEL",(int)Shortcut.Del,ref aString,ref shortcut) ||
			RemoveString("INS",(int)Shortcut.Ins,ref aString,ref shortcut) ||
			RemoveString("BKSP",(int)Keys.Back,ref aString,ref shortcut) )
		)
	  {	int j=aString.IndexOf("F");j++;//get indexOf("F")+1
		// j is one past the first F, so it is 0 when there is none. A digit 1 to 9 after it
		// selects a function key: "F5" gives number 5 and adds 116, which is Keys.F5. When F is
		// the last character the test fails, and the letter scan then takes the first letter or
		// digit, which is F when nothing else is left.
		if (j>0 && j<aString.Length
			&& aString[j]<='9' && aString[j]>='1')
		{	number=aString[j]-48;j++;
			// A 1 followed by 0, 1 or 2 makes F10 to F12, while "F13" stops after the 1 and gives
			// F1.
			if (number==1 && j<aString.Length
				&& aString[j]<='2' && aString[j]>='0')
				number=10+aString[j]-48;
			shortcut+=111+number;// Keys.F1=111+1
		}
		else
		{ for (j=0;j<aString.Length;j++)
		  {	i=(int)aString[j];
			// Letters and digits have the same codes in ASCII and in Keys (Keys.A is 65, Keys.D0
			// is 48), so the character code is added directly; only the first letter or digit
			// counts.
			if ( (i>=(int)'A' && i<=(int)'Z') ||
				 (i>=(int)'0' && i<=(int)'9') )
			  { shortcut+=i;
				break;
			  }
		  // Each non-matching character resets i, so after the loop i is nonzero only if the break
		  // was taken.
		  i=0;//not found, continue to look
		}
		// With no function key and no letter or digit the accelerator cannot be built; the message
		// names the menu item, not the accelerator text.
		if (i==0) throw new Exception(callingFunction+
			" does not recognise "+name+".");
	  } }//try the alphanumeric keys if functionkeys didn't work
	  //finally assign the accelerator to the menu item
	  mItem.Shortcut=(Shortcut)shortcut;
	  callingFunction=null;//finally
	}
//********************************************************************
	public void MenuTip(string menuItemName, string tip)
	{MenuTip(null,menuItemName,tip); }
	/// <summary>
	/// The named panel, or the default chosen below, is stored with the tip and the Dialog that
	/// owns the status bar.
	/// </summary>
	public void MenuTip(string panelName,string menuItemName, string tip)
	{	string	field;
		object	obj;
		GetObject(menuItemName,"MenuTip",out field,out obj);
		if (field!="MenuItem")
		throw new Exception("MenuTip could not find "+menuItemName+".");
		MenuItem	mItem=(MenuItem)obj;
		//then find a status bar
		Dialog	dlg=this;
		// With no panel given, the tip goes to the first panel of the first status bar, taken from
		// the MDI or tab parent when this form is a child.
		if (panelName==null)
		{	if (form.IsMdiChild)
			dlg=(Dialog)form.MdiParent.Tag;
			// A tabbed child takes precedence over the MDI parent when both apply.
			if (isTabMdiChild) dlg=tabMdiParent;
			dlg.GetFirstComponent("StatusBar","MenuTip",out field,out obj);
			panelName=dlg.GetFirstPanel((StatusBar)obj);
			// When the status bar has no panels, field still holds the status bar name from
			// the lookup, so the tip is shown on the bar itself.
			if (panelName==null) panelName=field;
		}
		// The item is stored so the tip entry can be matched to its menu item later.
		mnData	mndata=new mnData(dlg,panelName,tip,mItem);
		// Each call adds one more Select handler and one more mnList entry, so calling twice for
		// the same item registers the tip twice.
		mItem.Select+=new EventHandler(mndata.Select);
		mnList.Add(mndata);
	}
	/// <summary>
	/// Scans the reflected fields in fieldInfo for a StatusBarPanel held by the form whose parent
	/// is the given bar and which is that bar's first panel, and returns the field's name so later
	/// GetObject calls can find the panel; null means no such field.
	/// </summary>
	private string GetFirstPanel(StatusBar statusBar)
	{ for (int i=0;i<fieldInfo.Length;i++)
	  { FieldInfo	fInfo=(FieldInfo)fieldInfo.GetValue(i);
		if (fInfo.FieldType.Name=="StatusBarPanel")
		{ StatusBarPanel	statusBarPanel=
			(StatusBarPanel)fInfo.GetValue(form);
		  // Panels[0] is read only after Parent matched, so the bar has at least one panel and the
		  // index cannot be out of range.
		  if (statusBarPanel.Parent==statusBar &&
			statusBar.Panels[0]==statusBarPanel) return fInfo.Name;
		}
	  }
	return null;
	}
//********************************************************************
	public void MenuImage(string menuItemName, int indexValue)
	{	string	field;
		object	obj;
		GetObject(menuItemName,"MenuImage",out field,out obj);
		if (field!="MenuItem")
		throw new Exception("MenuImage could not find "+menuItemName+".");
		MenuItem	mItem=(MenuItem)obj;
		// A menu item can sit under a main menu or a context menu; the context menu is tried when
		// there is no main menu.
		Menu	parentMenu=mItem.GetMainMenu();
		if (parentMenu==null) parentMenu=mItem.GetContextMenu();
		string	imageIndex=indexValue.ToString();
		// GetExtendedMenuType separates the enhanced menu classes: 0 is a plain menu, 1 Main_Menu
		// and 2 Context_Menu, matching the casts below; the image index is passed as a string.
		switch(GetExtendedMenuType(parentMenu))
		{ case 0: throw new Exception("MenuImage parent menu is not an enhanced menu.");
		  case 1: ((Main_Menu)parentMenu).SetImageIndex(mItem,imageIndex);
			break;
		  case 2:((Context_Menu)parentMenu).SetImageIndex(mItem,imageIndex);
			break;
		}
	}
//********************************************************************
	public void Progress(bool step)
	{	string	field;
		object	obj;
		// An MDI or tabbed child shows progress in its parent's status bar, as MenuTip does.
		Dialog	dlg=form.IsMdiChild?(Dialog)form.MdiParent.Tag:this;
		if (isTabMdiChild) dlg=tabMdiParent;
		dlg.GetFirstComponent("StatusBar","ProgressBar",out field,out obj);
		StatusBar	statusBar=(StatusBar)obj;
		ProgressBar	progressBar=null;
		// Any control already inside the status bar is taken to be the progress bar from an
		// earlier call.
		if (statusBar.Controls.Count>0)
		progressBar=(ProgressBar)statusBar.Controls[0];
		if (step)
		{	//the first progress step
			if (progressBar==null)
			{	string	panelName=dlg.GetFirstPanel(statusBar);
				progressBar=new ProgressBar();
				progressBar.Location=new Point(2,4);//e.g. border
				int	w=0;
				// Without a panel the bar spans the whole status bar, less 16 pixels when a sizing
				// grip is drawn; with a panel it takes the first panel's width.
				if (panelName==null)
				{	w=statusBar.Width;
					if (statusBar.SizingGrip)
					w-=16;
				}
				else
				{	//resize the width
					dlg.GetObject(panelName,"ProgressBar",out field,out obj);
					StatusBarPanel	statusBarPanel=(StatusBarPanel)obj;
					w=statusBarPanel.Width;
				}
				w-=4;//subtract borders
				int	h=statusBar.Height-6;
				progressBar.Size=new Size(w,h);
				statusBar.Controls.Add(progressBar);
				progressBar.Minimum=0;
				// Maximum is the width in pixels and Step grows with the height: a 100 pixel panel
				// on a 22 pixel status bar gives w=96, h=16 and Step=2*12/3+2=10, so ten steps
				// fill the bar.
				progressBar.Maximum=w;progressBar.Value=0;
				progressBar.Step=2*(h-4)/3+2;
				progressBar.Show();
			}
			else progressBar.PerformStep();
		}
		else
		{	//the progress responsibility is over
			if (progressBar!=null)
			{	progressBar.Hide();
				progressBar.Dispose();
			}
			// This removes every child control of the status bar, not only the progress bar.
			statusBar.Controls.Clear();
		}
	}
//********************************************************************
	public void AddAccelerator(string name,string accel,int fptr)
	{ if (form.ContextMenu==null)
	  form.ContextMenu=new ContextMenu();//create one
	  FunctionPointer	fp=new FunctionPointer(this,fptr,"AcceleratorKey");
		MenuItem	mItem=new MenuItem("",new EventHandler(fp.Event));
		mItem.Visible=false;// this allows form menu to work properly
		form.ContextMenu.MenuItems.Add(mItem);
		dList.Add(new MenuItemPlus(mItem,name));
		// The item list lets menu item lookups and removal find this item.
		mList.Add(mItem);
		// callingFunction is set before SetMenuAccelerator so its error messages name
		// AddAccelerator.
		callingFunction="AddAccelerator";
		SetMenuAccelerator(name,accel);
	}
	public void RemoveAccelerator(string name)
	{ callingFunction="RemoveAccelerator";
	  RemoveMenuItem(name);
	}
//********************************************************************
	private Control GetControl(string name, bool all)
	{ foreach (Control ctrl in ctList) if (ctrl.Name==name) return ctrl;
	  if (all) return FindControl(form.Controls,name);
	  else return null;
	}
//********************************************************************
	public void AddControl(string Class,string name,int x,int y,int w,int h)
	{ Control	ctrl=GetControl(name,true);
	  if (ctrl!=null)
	  throw new Exception(
	  "AddControl failed because there is already a control with the name "+name);
	  // Only the listed wrapper classes can be created, and the class string must match exactly,
	  // including case.
	  switch (Class)
	  { case "Check_Box": ctrl=new Check_Box(); break;
		case "Combo_Box": ctrl=new Combo_Box(); break;
		case "Decimal_UpDown": ctrl=new Decimal_UpDown(); break;
		case "Double_Box": ctrl=new Double_Box(); break;
		case "Double_UpDown": ctrl=new Double_UpDown(); break;
		case "Drawing_Panel": ctrl=new Drawing_Panel(); break;
		case "Group_Box": ctrl=new Group_Box(); break;
		case "Int32_Box": ctrl=new Int32_Box(); break;
		case "List_Box": ctrl=new List_Box(); break;
		case "CheckedList_Box": ctrl=new CheckedList_Box(); break;
		case "List_View": ctrl=new List_View(); break;
		case "Radio_Button": ctrl=new Radio_Button(); break;
		case "Tab_Control": ctrl=new Tab_Control(); break;
		case "Track_Bar": ctrl=new Track_Bar(); break;
		case "Tree_View": ctrl=new Tree_View(); break;
		default: throw new Exception
		("AddControl does not support this kind of control.");
	  }
	  ctrl.Name=name;
	  ctrl.Location=new Point(x,y);
	  ctrl.Size=new Size(w,h);
	  // The control is recorded in ctList and put on the form.
	  ctList.Add(ctrl);
	  // Added controls go straight onto the form, so x and y are form client coordinates.
	  form.Controls.Add(ctrl);
	}
	public void RemoveControl(string name)
	{ Control	ctrl=GetControl(name,false);
	  if (ctrl!=null) { ctList.Remove(ctrl); form.Controls.Remove(ctrl); hashTable.Remove(name); }
	  else throw new Exception("RemoveControl "+name+
	  " does not match a previous call to AddControl.");
	}
	/// <summary>
	/// The caller supplies pointers to two ints, which receive the control's current width and
	/// height; both must point at writable memory.
	/// </summary>
	public unsafe void GetControlSize(string name,int* pWidth,int* pHeight)
	{ Control	ctrl=GetControl(name);
	  *pWidth=ctrl.Size.Width;
	  *pHeight=ctrl.Size.Height;
	}
	/// <summary>
	/// Works in two passes. If the drawing panel already has a selection, the first pass acts on
	/// it: Cut, Copy, Delete and CopyTo pass the operation through, while Hide, Show, SelectAll,
	/// Paste and PasteFrom all ask for "Paste" on the old selection. The second pass then starts a
	/// new selection for Show, SelectAll, Paste and PasteFrom and rejects unknown operations.
	/// </summary>
	public void GraphicsSelection(string name,string operation)
	{ Control	ctrl=GetControl(name);
	  if (ctrl.GetType().Name!="Drawing_Panel")
	  throw new Exception(name+" is not a drawing panel.");
	  Drawing_Panel	panel=(Drawing_Panel)ctrl;
	  bool	hasSelectPanel=panel.selectPanel!=null;
	  if (hasSelectPanel)
	  { switch (operation)
	    { case "Hide" :
		  case "Show":
		  case "SelectAll":
		  case "Paste":
		  case "PasteFrom": panel.Drawing.GraphicsSelection(panel.selectPanel,"Paste");break;
		  case "Cut": panel.Drawing.GraphicsSelection(panel.selectPanel,operation);break;
		  case "Copy": panel.Drawing.GraphicsSelection(panel.selectPanel,operation);break;
		  case "Delete": panel.Drawing.GraphicsSelection(panel.selectPanel,operation);break;
		  case "CopyTo":
			string	field;
			object	obj;
			// CopyTo uses the first SaveFileDialog component found on the form, and the file is
			// written only when the user confirms the dialog.
			GetFirstComponent("SaveFileDialog","GraphicsSelection",out field,out obj);
			SaveFileDialog sfdlg=(SaveFileDialog)obj;
			if (sfdlg.ShowDialog(form)==DialogResult.OK)
			{ Image	image=panel.Drawing.GraphicsSelection(panel.selectPanel,operation);
				image.Save(sfdlg.FileName);
				image.Dispose();
			}
			break;
	    }
		// Copy and CopyTo leave the selection in place; every other operation, including an
		// unrecognised one, removes it before the second switch runs.
		if (operation!="Copy" && operation!="CopyTo")
		panel.RemoveSelectPanel();
	  }
	  switch (operation)
	  { case "Hide":break;
		case "Cut":break;
		case "Copy":break;
		case "Delete":break;
		case "CopyTo":break;
		// The new SelectPanel is only constructed here with the drawing panel handed to it; this
		// method keeps no reference to it.
		case "Show": new SelectPanel(ctrl,operation);break;
		case "SelectAll":new SelectPanel(ctrl,operation);break;
		case "PasteFrom":
			string	field;
			object	obj;
			GetFirstComponent("OpenFileDialog","GraphicsSelection",out field,out obj);
			OpenFileDialog ofdlg=(OpenFileDialog)obj;
			if (ofdlg.ShowDialog(form)==DialogResult.OK)
			{ Image	image=Image.FromFile(ofdlg.FileName);
				SelectPanel	selectPanel=new SelectPanel(ctrl,operation);
				selectPanel.Size=image.Size;
				selectPanel.BackgroundImage=image;
			}
			break;
		case "Paste":
			// Paste starts a selection only when the clipboard holds a bitmap; otherwise it does
			// nothing.
			if (ClipboardGetDataPresent(DataFormats.Bitmap))
			new SelectPanel(ctrl,operation);
			break;
		default:
		throw new Exception("GraphicsSelection does not recognise the operation "+operation+".");
	  }
	}//endOfMethod
	/// <summary>
	/// Returns false rather than failing when the clipboard has no data object.
	/// </summary>
	public static bool ClipboardGetDataPresent(string Format)
	{ IDataObject	data=Clipboard.GetDataObject();
	  return data!=null && data.GetDataPresent(Format);}
//********************************************************************
	public unsafe void GetDrawingSize(string name, int* pWidth,int* pHeight)
	{ Control	ctrl=GetControl(name);
	  if (ctrl.GetType().Name!="Drawing_Panel")
	  throw new Exception(name+" is not a drawing panel.");
	   Drawing_Panel	panel=(Drawing_Panel)ctrl;
	   int	b=0;
	   switch (panel.BorderStyle)
	   { case BorderStyle.None: b=1;break;
		 case BorderStyle.FixedSingle: b=3;break;
	     case BorderStyle.Fixed3D: b=5;break;
	   }//endOfSwitch
	   //hope that Control size is from the grip and not the inner border
	   *pWidth=ctrl.Size.Width-b;
	   *pHeight=ctrl.Size.Height-b;
	}//endOfMethod
	public unsafe void GetControlLocation(string name,int*  pX,int* pY)
	{ Control	ctrl=GetControl(name);
	  *pX=ctrl.Location.X;
	  *pY=ctrl.Location.Y;
	}
	public void SetControlSize(string name,int w,int h)
	{ Control	ctrl=GetControl(name);
	  ctrl.Size=new Size(w,h);
	}
	public void SetControlLocation(string name,int x,int y)
	{ Control	ctrl=GetControl(name);
	  ctrl.Location=new Point(x,y);
	}
	/// <summary>
	/// The FunctionPointer is kept in fpList as well as in the event delegate, and each call adds
	/// another handler.
	/// </summary>
	public void OnTextChanged(string name, int fptr)
	{ Control	ctrl=GetControl(name);
	  FunctionPointer	fp=new FunctionPointer(this,fptr,"TextChanged");
	  ctrl.TextChanged+=new EventHandler(fp.Event);
	  fpList.Add(fp);
	}
	/// <summary>
	/// Controls are tried first: a tree view takes the text on its selected node and a list view on
	/// its single selected item, with VCWerror set to 1 when there is none. A name that is not a
	/// control may be a status bar panel or a menu item.
	/// </summary>
	public void SetText(string name, string text)
	{ VCWerror=0;
	  // check for a control first
	  Control	ctrl=GetControl(name,true);
	  if (ctrl!=null)
	  { switch (ctrl.GetType().Name)
	    {	case "TreeView":
		case "Tree_View":
			TreeView treeView=(TreeView)ctrl;
			TreeNode treeNode=treeView.SelectedNode;
			if (treeNode!=null) treeNode.Text=text;
			else VCWerror=1;
			break;
		case "ListView" : case "List_View":
			ListView	listView=(ListView)ctrl;
			// A MultiSelect list view is rejected outright, so the selected count below can only
			// be 0 or 1.
			if (listView.MultiSelect)
			throw new Exception
			("SetText cannot be used with a MultiSelect ListView.");
			if (listView.SelectedIndices.Count==1)
			{	int i=listView.SelectedIndices[0];
				listView.Items[i].Text=text;
			}
			else VCWerror=1;
			break;
		default: ctrl.Text=text;break;
	    }//endOfSwitch
	  }
	  else
	  {	string	field;
		object	obj;
		GetObject(name,"SetText",out field,out obj);
		switch (field)
		{ case "StatusBarPanel" :
			StatusBarPanel statusBarPanel=(StatusBarPanel)obj;
			statusBarPanel.Text=text;break;
		  case "MenuItem" :
			MenuItem	menuItem=(MenuItem)obj;
			menuItem.Text=text;break;
		  default: throw new Exception("SetText cannot find "+name+".");
		}//endOfSwitch
	  }//endOfIfElse
	}//endOfMethod
	/// <summary>
	/// The file name comes from the dialog's "#FileName" string data, as in WebNavigate, LoadImage,
	/// SaveText and SaveImage.
	/// </summary>
	public void LoadText(string name)
	{ string	text=GetStringData("#FileName");
	  if (text==null) throw new Exception
	  ("LoadText error:This Dialog does not have an associated file name.");
	  LoadText(name,text);
	}//endOfMethod
	/// <summary>
	/// Decides by exact runtime type name: TextBox and Text_Box count as plain, RichTextBox and
	/// RichText_Box as rich, and any other class, including a subclass with another name, throws.
	/// </summary>
	private bool IsPlainText(string name,string method,out Control c)
	{
		bool	isPlainText=true;
		c=GetControl(name);
		string	type=c.GetType().Name;
		switch (type)
		{ case "TextBox": break;
		  case "Text_Box": break;
		  case "RichTextBox":isPlainText=false;break;
		  case "RichText_Box":isPlainText=false;break;
		  default: throw new Exception
		  ("The class "+type+" is not supported in "+method+".");
		}//endOfSwitch
		return isPlainText;
	}
	public void LoadText(string name,string fileName)
	{ int	error=0;
		Control	c;
	  if (IsPlainText(name,"LoadText",out c))
	  { // handle the text box interface
		TextBox textBox=(TextBox)c;
		try
		{ StreamReader stream=new StreamReader(fileName);
		  FileInfo fileInfo=new FileInfo(fileName);
		  // The buffer is sized by the file's length in bytes, which is never smaller than the
		  // number of characters decoded from it, and only the n characters actually read are
		  // kept.
		  char[]	charArray=new char[fileInfo.Length];
		  int n=stream.Read(charArray,0,(int)fileInfo.Length);
		  textBox.Text=new string(charArray,0,n);
		  stream.Close();
		}
		catch {error=100;} //unable to set any positive VcwError value
		textBox.SelectionStart=0; //requires SelectionLength==0
	  }
	  else
	  { // handle the research text box interface
		RichTextBox richTextBox=(RichTextBox)c;
		// The box is emptied first, so a failed load leaves it empty with VCWerror set to 100.
		richTextBox.Text="";
		RichTextBoxStreamType richStreamType=RichTextBoxStreamType.PlainText;
		int	n=fileName.LastIndexOf(".");
		// The stream type comes from the extension, compared without case: "notes.RTF" loads as
		// rich text, while "rtf" with no dot, or ".rtf" with the dot at index 0, loads as plain
		// text.
		if (n>0 && fileName.Remove(0,n+1).ToLower()=="rtf") richStreamType=RichTextBoxStreamType.RichText;
		try
		{ richTextBox.LoadFile(fileName,richStreamType);}
		catch {error=100;} //unable to set any positive VcwError value
	  }//endOfIfElse
	  // VCWerror is 0 after a successful load and 100 after a failed one, on either path.
	  VCWerror=error;
	}//endOfMethod
	/// <summary>
	/// Accepts only a control whose runtime type is exactly Explorer_Box; others throw.
	/// </summary>
	private Explorer_Box GetExplorerBox(string method,string name)
	{	Control	c=GetControl(name);
		string	type=c.GetType().Name;
		switch (type)
		{ case "Explorer_Box": break;
		  default: throw new Exception
		  ("The class "+type+" is not supported in "+method+".");
		}//endOfSwitch
	return (Explorer_Box)c;
	}
	private AxWebBrowser GetBrowser(string method,string name)
	{ return GetExplorerBox(method,name).axWebBrowser;}
	public void WebNavigate(string name)
	{	string	fileName=GetStringData("#FileName");
		if (fileName==null) throw new Exception
		("WebNavigate error:This Dialog does not have an associated file name.");
		WebNavigate(name,fileName);
	}
	public void WebNavigate(string name,string url)
	{ GetExplorerBox("WebNavigate",name).URL=url;}
	/// <summary>
	/// Maps a command name to a browser call. The result stays E_FAIL if the call throws, since
	/// exceptions are swallowed, and becomes 0 once it returns; an unknown name throws only after
	/// the try block, so that exception is not swallowed.
	/// </summary>
	private int WebCommand(string name,string command)
	{	int result=HRESULT.E_FAIL;
		AxWebBrowser	browser=GetBrowser("WebCommand",name);
		if (browser==null) return result;
      bool	supported=true;
	try
	{ object	NULL=null;
      switch (command)
      { case "GoBack":browser.GoBack();break;
		case "GoForward":browser.GoForward();break;
		case "StopDownload":browser.Stop();break;
		case "Refresh":browser.Refresh2(ref NULL);break;
		case "WebPrint":
		browser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINT,
		SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT,
		ref NULL,ref NULL);
		break;
		default: supported=false;break;
    	}//endOfSwitch
	result=0;
	}//endOfTry
	catch {}// not essential and we are in an uncertain state
	if (!supported) throw new Exception
	("The command "+command+" is not supported in WebCommand.");
	return result;
	}//endOfMethod
	/// <summary>
	/// Some ids map to the named commands above; 2200 calls InsertTable on the Explorer_Box and, on
	/// OK, sends id 2342 and returns 0. Every other id goes on to the three-argument overload with
	/// no input value.
	/// </summary>
	public int WebCommand(string name,int command)
	{ switch (command)
	  { case 27:return WebCommand(name,"WebPrint");
		case 2200:
		if (GetExplorerBox("WebCommand",name).InsertTable()==DialogResult.OK)
		{ WebCommand(name,2342);return 0;}
		return -2147221245;
		case 2282:return WebCommand(name,"GoBack");
		case 2283:return WebCommand(name,"GoForward");
		case 2300:return WebCommand(name,"Refresh");
		case 2301:return WebCommand(name,"StopDownload");
		default: break;//try the dynamic call method
	  }//endOfSwitch
	  return WebCommand(name,command,null);
	}//endOfMethod
	/// <summary>
	/// Ids strictly between rfBase and fpBase go through ExecWB with rfBase subtracted, so rfBase+k
	/// runs browser command k; all others go to the document's command target under the fixed
	/// command group. Exceptions are swallowed and leave E_FAIL.
	/// </summary>
	public int WebCommand(string name, int id, object pvaIn)
	{	int result=HRESULT.E_FAIL;
		AxWebBrowser	browser=GetBrowser("WebCommand",name);
	try
	{ object NULL=null;
	  if (id>rfBase && id<fpBase)
	  //then RETURN_FALSE+i:i=id-RETURN_FLASE=(id-rfBase)
	  {	browser.ExecWB((SHDocVw.OLECMDID)(id-rfBase),
		SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT,ref pvaIn,ref NULL);
		result=0;
	  }
	  else
	  {	IOleCommandTarget target=(IOleCommandTarget)browser.Document;
		if (target==null) return result;
		Guid guid=new Guid("DE4BA900-59CA-11CF-9592-444553540000");
		result=target.Exec(ref guid,(uint)id,0,ref pvaIn,ref NULL);
	  }//endOfIfElse
	}// endOfTry
	catch {}
	return result;
	}//endOfMethod
	public int WebQueryString(string name,int id,ref string result)
	{	int retVal=HRESULT.E_FAIL;
		AxWebBrowser	browser=GetBrowser("WebCommand",name);
		// result is emptied first, so it stays empty when Exec fails or yields something other
		// than an int or string; an int becomes its decimal text.
		result=string.Empty;
	try
	{	IOleCommandTargetX target=(IOleCommandTargetX)browser.Document;//the interface name is a fudge
		if (target==null) return retVal;
		Guid guid=new Guid("DE4BA900-59CA-11CF-9592-444553540000");
		object	pvOut=System.Type.Missing;
		retVal=target.Exec(ref guid,(uint)id,0,0u,ref pvOut);
		if (retVal==0 && pvOut!=null)
		{ switch (System.Type.GetTypeCode(pvOut.GetType()))
		  {	case TypeCode.Int32: result=((int)pvOut).ToString();break;
			case TypeCode.String:result=(string)pvOut;break;
		  }
		}
	}//endOfTry
	catch {}
	return retVal;
	}//endOfMethod
	/// <summary>
	/// Uses the same id ranges as WebCommand: ids in the rfBase range go to WebQueryStatusWB
	/// without the offset, others are queried through the document's command target. The OLECMD
	/// lives on the stack, its address is passed for one command, and its cmdf flags are returned;
	/// no document gives 0. Nothing here catches exceptions.
	/// </summary>
	public unsafe int WebQueryStatus(string name,int id)
	{	AxWebBrowser	browser=GetBrowser("WebCommandQueryStatus",name);
		IOleCommandTargetX target=(IOleCommandTargetX)browser.Document;//the interface name is a fudge
		if (target==null) return 0;// assume disabled and unchecked
		if (id>rfBase && id<fpBase)
		return WebQueryStatusWB(name,id-rfBase);
		Guid guid=new Guid("DE4BA900-59CA-11CF-9592-444553540000");
		OLECMD	oleCmd=new OLECMD();
		oleCmd.cmdID = id;
		target.QueryStatus(ref guid,1u,(IntPtr)(&oleCmd),0u);
		return oleCmd.cmdf;
	}//endOfMethod
	public int WebQueryStatusWB(string name,int id)
	{	AxWebBrowser	browser=GetBrowser("WebQueryStatusWB",name);
		// The Stop command is answered from Busy rather than from the browser's query.
		if (id==(int)SHDocVw.OLECMDID.OLECMDID_STOP) return browser.Busy?3:1;
		return (int)browser.QueryStatusWB((SHDocVw.OLECMDID)id);
	}//endOfMethod
	public bool IsDocumentDirty(string name)
	{	AxWebBrowser	browser=GetBrowser("IsDocumentDirty",name);
		// IPersistStreamInit.IsDirty returns S_OK, which is 0, when the document has changes, so 0
		// means dirty; no document counts as clean.
		IPersistStreamInit  target=(IPersistStreamInit)browser.Document;
		return target!=null && target.IsDirty()==0;
	}
	public string GetDocumentURL(string name)
	{	return GetExplorerBox("GetDocumentURL",name).GetDocumentURL();}

	public void LoadImage(string name) //e.g JPG
	{	string	fileName=GetStringData("#FileName");
		if (fileName==null) throw new Exception
		("LoadImage error:This Dialog does not have an associated file name.");
		LoadImage(name,fileName);
	}
	/// <summary>
	/// Buffering is switched on before the image is drawn, which SaveImage and PrintDrawing
	/// require.
	/// </summary>
	public void LoadImage(string name,string fileName) //e.g JPG
	{	Control	c=GetControl(name);
		string	type=c.GetType().Name;
		switch (type)
		{ case "Drawing_Panel": break;
		  default: throw new Exception
		  ("The class "+type+" is not supported in LoadImage.");
		}//endOfSwitch
		Drawing_Panel   drawingPanel=(Drawing_Panel)c;
		Drawing	drawing=drawingPanel.Drawing;
		drawing.Buffered=true;
		drawing.DrawImage(fileName);// with no window border offset
	}
	public void SaveText(string name)
	{	string	fileName=GetStringData("#FileName");
		if (fileName==null) throw new Exception
		("SaveText error:This Dialog does not have an associated file name.");
		SaveText(name,fileName);
	}
	/// <summary>
	/// The extension decides the rich stream type as in LoadText; failures set VCWerror to 1 here,
	/// not 100.
	/// </summary>
	public void SaveText(string name,string fileName)
	{	VCWerror=0;
		Control	c;
		if (IsPlainText(name,"SaveText",out c))
		{ // assume a text box interface
		  TextBox textBox=(TextBox)c;
		  try
		  { StreamWriter stream=new StreamWriter(fileName);
			stream.Write(textBox.Text);
			stream.Close();
		  }
		  catch {VCWerror=1;} //unable to setany positive VcwError value
		}//end OfTextBoxInterface
		else
		{ // handle the research text box interface
		  RichTextBox richTextBox=(RichTextBox)c;
		  RichTextBoxStreamType richStreamType=RichTextBoxStreamType.PlainText;
		  int	n=fileName.LastIndexOf(".");
		 if (n>0 && fileName.Remove(0,n+1).ToLower()=="rtf") richStreamType=RichTextBoxStreamType.RichText;
		 try
		 { richTextBox.SaveFile(fileName,richStreamType);}
		 catch {VCWerror=1;} //unable to set any positive VcwError value
		}//endOfRichTextBoxInterface
	}
	public void SaveImage(string name)
	{	string	fileName=GetStringData("#FileName");
		if (fileName==null) throw new Exception
		("SaveImage error:This Dialog does not have an associated file name.");
		SaveImage(name,fileName);
	}
	/// <summary>
	/// Only a buffered drawing has a bitmap to save; LoadImage turns buffering on.
	/// </summary>
	public void SaveImage(string name,string fileName)
	{	VCWerror=0;
		Control	c=GetControl(name);
		string	type=c.GetType().Name;
		switch (type)
		{ case "Drawing_Panel": break;
		  default: throw new Exception
		  ("The class "+type+" is not supported in SaveImage.");
		}//endOfSwitch
		Drawing_Panel   drawingPanel=(Drawing_Panel)c;
		Drawing	drawing=drawingPanel.Drawing;
		if (!drawing.Buffered) throw new Exception
		("The drawing must be buffered in SaveImage.");
		try{ drawing.bitmap.Save(fileName);}
		catch {VCWerror=1;} //unable to set any positive VcwError value
	}//endOfMethod

	/// <summary>
	/// options is read as RichTextBoxFinds flags. In a rich text box a forward search runs from the
	/// end of the selection to the end of the text and a reverse search from the start to the
	/// selection start; on a miss it wraps to the other part and sets VCWerror to 1 forward or 2
	/// reverse.
	/// </summary>
	public int FindText(string name, string find, int options)
	{ 	Control	c;
		int res=-1;
		RichTextBoxFinds	richOptions=(RichTextBoxFinds)(options);
		form.Cursor=Cursors.WaitCursor;//the cursor may also need explicit handling
		if (IsPlainText(name,"FindText",out c))
		{ // handle the plain box interface
			Text_Box	textBox=(Text_Box)c;
			// VCWerror is left untouched on the plain text path.
			res=textBox.Find(find,richOptions);// with no Reverse option
		}
		else
		{ VCWerror=0;//clear the ugly wrapup
		  // handle the research text box interface
		  RichTextBox richTextBox=(RichTextBox)c;
		  int	start=richTextBox.SelectionStart;
		  int	finish=start+richTextBox.SelectionLength;
		  bool	reverse=(richOptions & RichTextBoxFinds.Reverse)!=0;
		  int	findStart=finish,findEnd=-1;
		  if (reverse){ findStart=0;findEnd=start;}
		  // Example: in "abcabc" with "abc" selected at 0, a forward find starts at 3 and returns
		  // 3; the next find starts at 6, misses, wraps to 0..3, returns 0 and sets VCWerror to 1.
		  // If both parts miss, -1 is returned.
		  res=richTextBox.Find(find,findStart,findEnd,richOptions);
		  if (res==-1)
		  { findStart=0;findEnd=start;
			VCWerror=1;
		    if (reverse){ findStart=finish;findEnd=-1;
		    VCWerror=2;}
		    res=richTextBox.Find(find,findStart,findEnd,richOptions);}
		  if (res!=-1 && (richOptions & RichTextBoxFinds.NoHighlight)==0)
		  richTextBox.Select(res,find.Length);
		}
		form.Cursor=null;//restore the cursor state
		return res;}//endOfMethod
	/// <summary>
	/// Replaces the current selection, or inserts at the caret when nothing is selected.
	/// </summary>
	public void ReplaceText(string name, string replace)
	{ Control	c;
		if (IsPlainText(name,"ReplaceText",out c))
		{ // handle the plain text box interface
			TextBox	textBox=(TextBox)c;
			textBox.SelectedText=replace;
		}
		else
		{ // handle the rich text box interface
		  RichTextBox richTextBox=(RichTextBox)c;
		  richTextBox.SelectedText=replace;
		}//endOfIfElse
	}//endOfMethod
//********************************************************************************************
	private static int GetPrintInteger(string name)
	{ PrintPageEventArgs eventArgs=(PrintPageEventArgs)FunctionPointer.eventArgs;
		if (eventArgs==null) throw new
		Exception("There is no current printing event.");
		int	res=0;
		switch (name)
		{	case "#PageNumber": res=FunctionPointer.CurrentPrintPage;break;
			case "#CopyNumber": res=FunctionPointer.CurrentPrintCopy;break;
			case "#LeftMargin": res=eventArgs.MarginBounds.Left;break;
			case "#RightMargin":res=eventArgs.MarginBounds.Right;break;
			case "#TopMargin": res=eventArgs.MarginBounds.Top;break;
			case "#BottomMargin":res=eventArgs.MarginBounds.Bottom;break;
			case "#Height":	res=eventArgs.MarginBounds.Height;break;
			case "#Width":	res=eventArgs.MarginBounds.Width;break;
		}//endOfSwitch
		return res;
	}//endOfMethod
	public static Drawing GetDrawing()
	{ if (FunctionPointer.CurrentPrintDrawing==null) throw new Exception("There is no current printing event.");
		return FunctionPointer.CurrentPrintDrawing;
	}//endOfMethod
	/// <summary>
	/// HasMorePages tells the print document whether to raise another page event.
	/// </summary>
	public static void MorePages(bool more)
	{ PrintPageEventArgs eventArgs=(PrintPageEventArgs)FunctionPointer.eventArgs;
		if (eventArgs==null) throw new Exception("There is no current printing event.");
		eventArgs.HasMorePages=more;
	}//endOfMethod
	public void PrintText(string name)
	{ Control	c;
		if (IsPlainText(name,"PrintText",out c))
		{ // handle the plain text box interface
			TextBox textBox=(TextBox)c;
			Drawing	drawing=GetDrawing();
			drawing.SetFont(textBox);
			float	x=GetPrintInteger("#LeftMargin");
			float	y=GetPrintInteger("#TopMargin");
			float	fontHeight=drawing.GetFontHeight();
			int	maxLinesPerPage=(int)(GetPrintInteger("#Height")/fontHeight);
			int totalLines=textBox.Lines.Length;
			int	i=(GetPrintInteger("#PageNumber")-1)*maxLinesPerPage;
			for (int j=0;j<maxLinesPerPage && i<totalLines;j++,i++)
			{ drawing.DrawString(textBox.Lines[i],x,y);y+=fontHeight;}
			MorePages((i<totalLines));
		}
		else
		{ // handle the  text box interface
			RichTextBox textBox=(RichTextBox)c;
			Drawing	drawing=GetDrawing();
			drawing.SetFont(textBox);
			float	x=GetPrintInteger("#LeftMargin");
			float	y=GetPrintInteger("#TopMargin");
			float	fontHeight=drawing.GetFontHeight();
			int	maxLinesPerPage=(int)(GetPrintInteger("#Height")/fontHeight);
			int totalLines=textBox.Lines.Length;
			int	i=(GetPrintInteger("#PageNumber")-1)*maxLinesPerPage;
			for (int j=0;j<maxLinesPerPage && i<totalLines;j++,i++)
			{ drawing.DrawString(textBox.Lines[i],x,y);y+=fontHeight;}
			MorePages((i<totalLines));
		}
	}//endOfMethod
	/// <summary>
	/// Draws the whole buffered drawing at the top-left margin and always ends the job after this
	/// page, so it is never split over sheets.
	/// </summary>
	public void PrintDrawing(string name)
	{	Control	c=GetControl(name);
		string	type=c.GetType().Name;
		switch (type)
		{ case "Drawing_Panel": break;
		  default: throw new Exception
		  ("The class "+type+" is not supported in PrintDrawing.");
		}//endOfSwitch
		Drawing_Panel   drawingPanel=(Drawing_Panel)c;
		Drawing	drawing=drawingPanel.Drawing;
		if (!drawing.Buffered) throw new Exception
		("PrintDrawing cannot print from an unbuffered Drawing_Panel.");
		//regard the image as 'textual', ie. fit on to one sheet
		float	x=GetPrintInteger("#LeftMargin");
		float	y=GetPrintInteger("#TopMargin");
		Drawing	gDrawing=GetDrawing();
		gDrawing.DrawImage(drawing,x,y);
		MorePages(false);
	}//endOfMethod
	}//endOfClass
}//endOfNamespace
