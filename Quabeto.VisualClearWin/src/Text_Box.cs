/*
 * Extends the text box so that each text change is copied to an outside buffer and the text can be
 * kept in the registry. Find searches by RichTextBoxFinds options, starting just past the
 * selection, wrapping once, and reports in Dialog.VCWerror.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	[ToolboxBitmap(typeof(System.Windows.Forms.TextBox))]
	public class Text_Box : System.Windows.Forms.TextBox
	{
		private System.ComponentModel.Container components = null;

		internal Dialog Dlg = null;
		internal bool autoRefresh;
/// <summary>
/// Buffer outside managed memory that receives the text; Length is passed with it to
/// Dlg.RefreshText.
/// </summary>
unsafe internal byte* pValue = null;
		internal int Length;

		private Pivot pivoted = Pivot.None;
		private bool persists = false;

		public unsafe Text_Box()
		{
			InitializeComponent();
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
			this.TextChanged += new System.EventHandler(this.ControlTextChanged);
  
			// AllowDrop is still false here; DragDrop is only raised once it is set.
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ControlDragDrop);
		}

		private unsafe void ControlTextChanged(object sender, System.EventArgs e)
		{
			if ((int) pValue != 0)
			{
			    Dlg.RefreshText(this, pValue, Length);
			}
		}

		private void ControlDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.Text))
				Text = e.Data.GetData(DataFormats.Text).ToString();
		}

		/// <summary>
		/// Returns the match index or -1. VCWerror is 0 for a hit without wrapping, 1 after
		/// wrapping to the top, 2 after wrapping to the end, even when the wrapped search then
		/// finds one.
		/// </summary>
		public int Find(string str, RichTextBoxFinds options)
		{
			Dialog.VCWerror = 0;
			if (str.Length == 0) return -1;

			int start;
			int end = Text.Length;

			bool matchCase = ((options & RichTextBoxFinds.MatchCase) != 0);
			bool wholeWord = ((options & RichTextBoxFinds.WholeWord) != 0);
			bool noHighlight = ((options & RichTextBoxFinds.NoHighlight) != 0);
			bool reverse = ((options & RichTextBoxFinds.Reverse) != 0);

			string txt;
			if (matchCase) txt = Text;
			else
			{
				txt = Text.ToLower();
				str = str.ToLower();
			}

			if (! reverse)
			{
				// A forward search begins after the selection: start 10 and length 3 give 12, so
				// IndexOf looks from 13.
				start = SelectionStart + SelectionLength - 1;
				if (start <= -1) start = - 1;
			}
			else
			{
				start = SelectionStart + 1;
				if (start > end) start = end;
			}

			bool retry = false;

			while (true)
			{
				while (true)
				{
					if (! reverse)
						start = txt.IndexOf(str, start + 1);
					else
						start = start > 0 ? txt.LastIndexOf(str, start - 1) : -1;

					if (start < 0) break;
					if (wholeWord)
					{
						// A hit touching a word character on either side is skipped, and the
						// search resumes from it.
						if (start > 0 && Dialog.IsWordChar(txt[start - 1])) continue;
						int char2 = start + str.Length;
						if (char2 < end && Dialog.IsWordChar(txt[char2])) continue;
					}

					if (! noHighlight)
					{
						SelectionStart = start;
						SelectionLength = str.Length;
						ScrollToCaret();
					}

					return start;
				}

				if (retry) break;
				retry = true;

				if (! reverse)
				{
					Dialog.VCWerror = 1;
					// A search that began at the top has already covered all text, so it does not
					// wrap.
					if (SelectionStart == 0) return -1;
					start = -1;
				}
				else
				{
					Dialog.VCWerror = 2;
					if (SelectionStart == end - 1) return -1;
					start = end;
				}
			}

			return -1;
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
			string s = Text;

			if (load)
			{
				Dlg.RegistryItemTransfer(Name, ref s, load);
				Text = s;
			}
			else Dlg.RegistryItemTransfer(Name, ref s, load);
		}

		[Category("Data"),  Description("For a single line edit box set to true to save and load dynamic data using the Registry."), DefaultValue(false)]
		public bool Persists
		{
			get { return persists; }
			// Multiline boxes never persist, so Multiline must be set before Persists.
			set { if (Multiline) persists = false; else persists = value; }
		}
	}
}
