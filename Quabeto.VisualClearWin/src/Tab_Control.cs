using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	[ToolboxBitmap(typeof(System.Windows.Forms.TabControl))]
	public class Tab_Control : System.Windows.Forms.TabControl
	{
		private System.ComponentModel.IContainer components;
		
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton left;
		private System.Windows.Forms.ToolBarButton right;
		private System.Windows.Forms.ToolBarButton close;

		private System.Windows.Forms.Panel panel;

		internal Dialog Dlg = null;
		private Hashtable menuHashTable;
		private System.ComponentModel.CancelEventHandler pageClosingHandler;
/// <summary>
/// Address of an int outside managed memory that mirrors SelectedIndex; Link writes it only when it
/// is not null.
/// </summary>
unsafe internal int* pValue = null;
		internal bool autoRefresh = false;
																	   
		private Pivot pivoted = Pivot.None;
		private bool persists = false;
		private bool isMdiContainer = false;
		/// <summary>
		/// Index of the first visible tab as last sent to the native strip; it changes only while
		/// canScroll is true.
		/// </summary>
		private int scrollPos = 0;
		private bool canScroll = false;
		/// <summary>
		/// Last page, kept after it is closed so the control is never empty; AddPage removes it
		/// once a new page exists.
		/// </summary>
		private TabPage lastTab = null;
		/// <summary>
		/// Cleared by AddPage so that selection changes made while adding a page activate no
		/// Dialog.
		/// </summary>
		private bool enableActivate = true;

		[Category("Data"), Description("Occurs when the user clicks on the close button.")]
		public event System.ComponentModel.CancelEventHandler PageClosing
		{
			add 
			{
			    pageClosingHandler += value;
			}
			remove
			{
			    pageClosingHandler -= value;
			}
		}

		protected virtual void OnPageClosing(CancelEventArgs e)
		{
			if (pageClosingHandler != null) pageClosingHandler(this, e);
		}

unsafe public Tab_Control()
		{
			InitializeComponent();

			menuHashTable = new Hashtable();
			ControlResize(null, null);
		}

		 protected override void Dispose(bool disposing)
		 {
			if(disposing)
			{
				if(components != null)
				{
				    components.Dispose();
				}
			}
			base.Dispose(disposing);
		 }

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Quabeto.VisualClearWin.Tab_Control));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.left = new System.Windows.Forms.ToolBarButton();
			this.right = new System.Windows.Forms.ToolBarButton();
			this.close = new System.Windows.Forms.ToolBarButton();
			this.panel = new System.Windows.Forms.Panel();
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList.ImageSize = new System.Drawing.Size(8, 12);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.White;
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.left,
																					   this.right,
																					   this.close});
			this.toolBar.ButtonSize = new System.Drawing.Size(8, 12);
			this.toolBar.Divider = false;
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(112, 12);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(48, 13);
			this.toolBar.TabIndex = 1;
			this.toolBar.Wrappable = false;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// left
			// 
			this.left.ImageIndex = 0;
			this.left.ToolTipText = "Left Scroll";
			// 
			// right
			// 
			this.right.ImageIndex = 1;
			this.right.ToolTipText = "Right Scroll";
			// 
			// close
			// 
			this.close.ImageIndex = 2;
			this.close.ToolTipText = "Close";
			// 
			// panel
			// 
			this.panel.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.panel.Location = new System.Drawing.Point(0, 0);
			this.panel.Name = "panel";
			this.panel.TabIndex = 0;
			this.panel.Visible = false;
			
			this.Resize += new System.EventHandler(this.ControlResize);
			this.SelectedIndexChanged +=new EventHandler(ControlSelectedIndexChanged);
		}

		private void ControlSelectedIndexChanged(object sender, EventArgs e)
		{
			if (Dlg != null && Dlg.pList != null)
			{
				foreach (Dialog.PivotData d in Dlg.pList)
				{
					Control c = d.control;
					// Pivoted controls on the shown page keep their right and bottom margins:
					// Vertical pivots change only height, Horizontal only width, others both.
					if (TabPages[SelectedIndex] == c.Parent)
					{
						if (d.pivoted != Pivot.Vertical) c.Width  = c.Parent.Width  - c.Location.X - d.rightMargin;
						if (d.pivoted != Pivot.Horizontal) c.Height = c.Parent.Height - c.Location.Y - d.bottomMargin;
					}
				}
			}

			Link();
			TabPage tabPage = SelectedTab;
			if (tabPage != null)
			{
				Dialog d = tabPage.Tag as Dialog;
				if (d != null)
					if (enableActivate) d.tabMdiParent.TabMdiChildActivate(d, menuHashTable[tabPage] as MainMenu) ;
			}
		}

		private void EnableScrollButtons()
		{
			toolBar.Buttons[0].Enabled = canScroll && (scrollPos > 0);
			// Right stays enabled until the last tab is the first one shown.
			toolBar.Buttons[1].Enabled = canScroll && (scrollPos < (TabCount - 1));
		}

		private void ControlResize(object sender, EventArgs e)
		{
			if (toolBar != null)
			{
				int x = Location.X + this.Width - toolBar.Width;
				int y = Location.Y;
				toolBar.Location = new Point(x, y);

				// For newer tab controls to test if they've scroll buttons

				IntPtr h1 = UnManagedMethods.GetWindow(Handle, (uint) UnManagedMethods.GetWindows.GW_CHILD);
				// h1 is the first child window and h2 its last sibling; the native strip shows an
				// msctls_updown32 child when its tabs overflow.
				IntPtr h2 = UnManagedMethods.GetWindow(h1, (uint) UnManagedMethods.GetWindows.GW_HWNDLAST);
				System.Text.StringBuilder sb = new System.Text.StringBuilder(36);
				UnManagedMethods.GetClassName(h2, sb, 36);
				string s = sb.ToString().ToLower();
				canScroll = UnManagedMethods.IsWindowVisible(h2) && (s == "msctls_updown32");

				// Without scroll arrows the strip goes back to the first tab; canScroll is raised
				// briefly because Scroll does nothing otherwise.
				if (! canScroll)
				{
					canScroll = true;
					while (scrollPos > 0) Scroll(false);
					canScroll = false;
				};
				EnableScrollButtons();
			}
		}

		private unsafe void Link()
		{
			if ((int) pValue != 0)
			{
				*pValue = SelectedIndex;
				Dlg.RefreshInteger(pValue);
			}
		}

		private void ControlShow()
		{
			if (! Visible)
			{
				panel.Hide();
				if (toolBar != null) toolBar.Show();
				Show();
			}
		}

		private void ControlHide()
		{
			panel.Location = Location;
			panel.Size = Size;
			panel.Show();
			if (toolBar != null) toolBar.Hide();
			Hide();
		}

		internal void LoadControl()
		{
			// Without IsMdiContainer the toolbar is disposed and set to null, which the null
			// checks elsewhere rely on.
			Parent.Controls.Add(panel);

			if (isMdiContainer)
			{
				Parent.Controls.Add(toolBar);
				toolBar.BringToFront();
			}
			else
			{
				toolBar.Dispose();
				toolBar = null;
			}

			if (TabCount > 0) ControlShow(); else ControlHide();
		}

		internal int Val
		{
			get	{ return SelectedIndex; }

			set {
				// Indexes out of range, such as 5 with three pages, select page 0.
				if (value >= Controls.Count) SelectedIndex = 0;
				else if (value < 0) SelectedIndex = 0;
				else SelectedIndex = value;
				Link();
			}
		}

		[Category("Data"), Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized."), DefaultValue(Pivot.None)]
		public Pivot Pivoting
		{
			get { return pivoted; }
			set { pivoted = value; }
		}

		internal void RegistryTransfer(bool load)
		{
			if (! persists) return;
			int i = Val;

			if (load)
			{
				Dlg.RegistryItemTransfer(Name, ref i, load);
				Val = i;
			}
			else Dlg.RegistryItemTransfer(Name, ref i, load);
		}

		private void Scroll(bool goRight)
		{
			if (canScroll)
			{
				if (goRight)
				{
					if (scrollPos < (TabCount - 1)) scrollPos++;
				}
				else 
				{
					if (scrollPos > 0) scrollPos--;
				}
				EnableScrollButtons();

				// Sends WM_HSCROLL to this control with the position in the high word and
				// SB_THUMBPOSITION in the low word; scrollPos 2 gives (2 << 16) plus that code.
				Message m = Message.Create(Handle, 0x114, (IntPtr) ((scrollPos << 16) + (int) UnManagedMethods.SBType.SB_THUMBPOSITION), IntPtr.Zero);
				WndProc(ref m);
			}
		}

		public void AddPage(TabPage page)
		{
			enableActivate = false;
			TabPages.Add(page);	// Will go to first page, need to force to new page

			if (lastTab != null)
			{
				TabPages.Remove(lastTab);
				lastTab = null;
			}

			ControlShow();
			ControlResize(null, null);
			SelectedTab = page;

			Dialog d = page.Tag as Dialog;
			enableActivate = true;

			if (d != null)
			{
				// Hashtable.Add throws if the same page is added twice.
				menuHashTable.Add(page, d.form.Menu);
				d.tabMdiParent.TabMdiChildActivate(d, menuHashTable[page] as MainMenu);
			}
		}

		internal void SetSelectedTabText(string text)
		{
			if (SelectedTab != null) SelectedTab.Text = text;
		}

		internal void CloseAll()
		{
			// Walks backward so removals leave lower indexes valid, and stops at the first page
			// whose close is refused.
			for (int n = TabPages.Count - 1; n >= 0; n--)
			    if (! RemovePage(n)) return;
		}

		// Current page

		internal void RemovePage()
		{
			RemovePage(SelectedIndex);
		}

		// Close an arbitrary tab

		public bool RemovePage(int index)
		{
			// -1 means the selected page; other out-of-range indexes find no page and count as
			// success. Returns false when a PageClosing handler cancels or PromptToSave returns
			// false.
			TabPage page = null;

			if (index == -1) page = SelectedTab;
			else if ((index >= 0) && (index < TabPages.Count)) page = TabPages[index];
			if (page == null) return true;

			// Fire the PageClosing event

			CancelEventArgs e = new CancelEventArgs();
			OnPageClosing(e);
			if (e.Cancel) return false;

			// Close the Dialog if there is one

			Dialog d = page.Tag as Dialog;		   
			if (d != null) if (! d.PromptToSave()) return false;

			// The last page is kept but hidden with the control, and the MDI parent is activated
			// with no menu.
			if (TabPages.Count > 1) TabPages.Remove(page);
			else
			{
				lastTab = page;
				ControlHide();
				if (d != null) d.tabMdiParent.TabMdiChildActivate(d.tabMdiParent, null);
			}

			if (d != null)
			{
				// Hands the closed file name to the MDI parent for its recent file list before the
				// Dialog closes and its page links are cleared.
				d.tabMdiParent.setStringData("#FileName", d.GetStringData("#FileName"));
				d.tabMdiParent.UpdateRecentFileList();
				d.CloseDialog();
				page.Tag = null;
				menuHashTable.Remove(page);
			}

			return true;
		}

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (toolBar != null)
			{
				switch (toolBar.Buttons.IndexOf(e.Button))
				{
					case 0: Scroll(false);
						break;
					case 1: Scroll(true);
						break;
					case 2: RemovePage(-1);
						break;
				}; // end switch
			}
		}

		[Category("Data"),  Description("Set to true to save and load dynamic data using the Registry."), DefaultValue(false)]
		public bool Persists
		{
			get { return persists; }
			set { persists = value; }
		}

		[Category("Data"),  Description("Provides a close button for tab controls with top Alignment and single line tabs."), DefaultValue(false)]
		public bool IsMdiContainer
		{
			get { return isMdiContainer; }
			// Stays false unless tabs are top aligned and single line, so Alignment and Multiline
			// must be set first.
			set { isMdiContainer = (value && (Alignment == TabAlignment.Top) && (! Multiline)); }
		}

	}
}
