namespace Quabeto.VisualClearWin
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// A web browser. Once a document is complete the box adds itself to it as an edit designer,
	/// so the document's events reach the box and are raised again as HtmlEvent.
	/// </summary>
	[ToolboxBitmap(typeof(WebBrowser))]
	public class Explorer_Box : Control, mshtml.IHTMLEditDesigner
	{
		internal AxWebBrowser axWebBrowser = null;

		private System.ComponentModel.Container components = null;

		private string url = "";

		private bool loaded = false;

		private object document = null;

		private Pivot pivoted = Pivot.None;

		/// <summary>Raised for each event of the document, before the document handles it.</summary>
		public event HtmlEventHandler HtmlEvent;

		public Explorer_Box()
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
			this.axWebBrowser = new AxWebBrowser();
			this.axWebBrowser.Name = "axWebBrowser";
			this.axWebBrowser.Dock = DockStyle.Fill;
			this.axWebBrowser.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(this.DocumentLoaded);
			this.Controls.Add(this.axWebBrowser);
		}

		/// <summary>
		/// The page to show. Before the dialog loads the box the address is only kept, and
		/// LoadControl goes to it.
		/// </summary>
		[Category("Data"), DefaultValue(""), Description("The address of the page to show.")]
		public string URL
		{
			get { return url; }
			set
			{
				url = value;
				if (loaded) axWebBrowser.Navigate(url);
			}
		}

		[Category("Data"), Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized."), DefaultValue(Pivot.None)]
		public Pivot Pivoting
		{
			get { return pivoted; }
			set { pivoted = value; }
		}

		/// <summary>
		/// Loads the page given before the dialog was shown.
		/// </summary>
		internal void LoadControl()
		{
			loaded = true;
			if (url != "") axWebBrowser.Navigate(url);
		}

		internal string GetDocumentURL()
		{
			return axWebBrowser.LocationURL;
		}

		/// <summary>
		/// Asks for a number of rows and columns and puts an empty table of that size in place of
		/// the document's selection. Without a document, or with no text selection, there is
		/// nowhere to put it and nothing is asked.
		/// </summary>
		internal DialogResult InsertTable()
		{
			mshtml.IHTMLDocument2 doc = axWebBrowser.Document as mshtml.IHTMLDocument2;
			mshtml.IHTMLTxtRange range = doc == null ? null : doc.selection.createRange() as mshtml.IHTMLTxtRange;
			if (range == null) return DialogResult.Cancel;

			Form form = new Form();
			form.Text = "Insert Table";
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MinimizeBox = false;
			form.MaximizeBox = false;
			form.StartPosition = FormStartPosition.CenterParent;
			form.ClientSize = new Size(200, 100);
			NumericUpDown rows = TableSize(form, "Rows", 10);
			NumericUpDown columns = TableSize(form, "Columns", 40);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(20, 70);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new Point(105, 70);
			form.Controls.Add(ok);
			form.Controls.Add(cancel);
			form.AcceptButton = ok;
			form.CancelButton = cancel;

			DialogResult result = form.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				StringBuilder html = new StringBuilder("<table border=\"1\">");
				for (int i = 0; i < rows.Value; i++)
				{
					html.Append("<tr>");
					for (int j = 0; j < columns.Value; j++) html.Append("<td>&nbsp;</td>");
					html.Append("</tr>");
				}
				range.pasteHTML(html.Append("</table>").ToString());
			}
			form.Dispose();
			return result;
		}

		private static NumericUpDown TableSize(Form form, string text, int top)
		{
			Label label = new Label();
			label.Text = text;
			label.Location = new Point(20, top + 2);
			label.Size = new Size(70, 20);
			NumericUpDown box = new NumericUpDown();
			box.Minimum = 1;
			box.Value = 2;
			box.Location = new Point(100, top);
			box.Size = new Size(80, 20);
			form.Controls.Add(label);
			form.Controls.Add(box);
			return box;
		}

		/// <summary>
		/// Each new document needs the designer added once. Frames complete with the same top
		/// document, which already has it.
		/// </summary>
		private void DocumentLoaded(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			IServiceProvider provider = axWebBrowser.Document as IServiceProvider;
			if (provider == null || provider == document) return;
			document = provider;
			Guid sid = new Guid("3050f7f9-98b5-11cf-bb82-00aa00bdce0b");// SID_SHTMLEditServices
			Guid iid = typeof(IHTMLEditServices).GUID;
			IntPtr p;
			if (provider.QueryService(ref sid, ref iid, out p) != HRESULT.S_OK) return;
			IHTMLEditServices services = (IHTMLEditServices)Marshal.GetObjectForIUnknown(p);
			Marshal.Release(p);
			services.AddDesigner(this);
		}

		// S_FALSE lets the document go on to handle each event as usual.
		int mshtml.IHTMLEditDesigner.PreHandleEvent(int inEvtDispId, mshtml.IHTMLEventObj pIEventObj)
		{
			if (HtmlEvent != null) HtmlEvent(this, new HtmlEventArgs(pIEventObj));
			return HRESULT.S_FALSE;
		}

		int mshtml.IHTMLEditDesigner.PostHandleEvent(int inEvtDispId, mshtml.IHTMLEventObj pIEventObj)
		{ return HRESULT.S_FALSE; }

		int mshtml.IHTMLEditDesigner.TranslateAccelerator(int inEvtDispId, mshtml.IHTMLEventObj pIEventObj)
		{ return HRESULT.S_FALSE; }

		int mshtml.IHTMLEditDesigner.PostEditorEventNotify(int inEvtDispId, mshtml.IHTMLEventObj pIEventObj)
		{ return HRESULT.S_FALSE; }
	}
}
