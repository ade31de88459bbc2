namespace Quabeto.VisualClearWin
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// Panel that shows a Drawing. A buffered drawing is kept in a bitmap of BitmapSize and copied
	/// to the screen at each Paint, scrolled by the scroll bars when it is larger than the panel. An
	/// unbuffered drawing is drawn straight onto the Graphics of each Paint by the Paint callbacks.
	/// A drag with the selection button records start and end, in panel coordinates, and shows the
	/// selection in the Selection style while it lasts.
	/// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.Panel))]
	public class Drawing_Panel : System.Windows.Forms.Panel
	{
		internal SelectPanel selectPanel = null;
		internal static Point start;
		internal static Point end;
		internal HScrollBar hScrollBar = null;
		internal VScrollBar vScrollBar = null;
		internal MouseButtons mouseButtons = MouseButtons.Left;
		internal Color selectionColor = Color.Black;

		private System.ComponentModel.Container components = null;

		private Drawing drawing;
		private Size bitmapSize = Size.Empty;
		private bool loaded = false;
		private bool selecting = false;
		private Selection selection = Selection.DashedFrame;
		private Pivot pivoted = Pivot.None;

		public Drawing_Panel()
		{
			InitializeComponent();
			drawing = new Drawing(this);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
				    components.Dispose();
				}
				drawing.Dispose(disposing);
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.hScrollBar = new HScrollBar();
			this.vScrollBar = new VScrollBar();
			this.hScrollBar.Dock = DockStyle.Bottom;
			this.vScrollBar.Dock = DockStyle.Right;
			this.hScrollBar.Visible = false;
			this.vScrollBar.Visible = false;
			this.hScrollBar.Scroll += new ScrollEventHandler(this.ControlScroll);
			this.vScrollBar.Scroll += new ScrollEventHandler(this.ControlScroll);
			this.Controls.Add(this.hScrollBar);
			this.Controls.Add(this.vScrollBar);
		}

		public Drawing Drawing
		{
			get { return drawing; }
		}

		/// <summary>
		/// The size of the buffered drawing. Left unset, it is the panel's client size when the
		/// drawing is first loaded.
		/// </summary>
		[Category("Layout"), Description("The size of the buffered drawing; scroll bars appear when it is larger than the panel.")]
		public Size BitmapSize
		{
			get { return bitmapSize; }
			set { bitmapSize = value; }
		}

		[Category("Behavior"), DefaultValue(Selection.DashedFrame), Description("How a drag with the selection button is shown.")]
		public Selection Selection
		{
			get { return selection; }
			set { selection = value; }
		}

		[Category("Data"), DefaultValue(Pivot.None), Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized.")]
		public Pivot Pivoting
		{
			get { return pivoted; }
			set { pivoted = value; }
		}

		/// <summary>
		/// Gives the drawing its bitmap. A drawing already loaded keeps its content unless reload
		/// is true, so drawing done before the form loads is not lost.
		/// </summary>
		internal void LoadControl(bool reload)
		{
			if (bitmapSize.IsEmpty) bitmapSize = ClientSize;
			// After an unbuffered Paint the drawing has no Graphics, and LoadDrawing disposes the
			// old one, so a reload (LoadImage turns buffering back on) gets one on the bitmap first.
			if (reload) drawing.SetGraphics(Graphics.FromImage(drawing.bitmap));
			if (reload || !loaded) drawing.LoadDrawing(reload);
			loaded = true;
			SetScrollBars();
			Invalidate();
		}

		internal void ResetDrawing()
		{
			drawing.Dispose(true);
			drawing = new Drawing(this);
			loaded = false;
			Invalidate();
		}

		internal void RemoveSelectPanel()
		{
			if (selectPanel == null) return;
			Controls.Remove(selectPanel);
			selectPanel.Dispose();
			selectPanel = null;
			Invalidate();
		}

		/// <summary>
		/// Shows a scroll bar for each direction in which the drawing is larger than the room left
		/// by the other bar, and keeps the drawing's scroll offsets within range.
		/// </summary>
		private void SetScrollBars()
		{
			int w = ClientSize.Width;
			int h = ClientSize.Height;
			bool hs = bitmapSize.Width > w;
			bool vs = bitmapSize.Height > (hs ? h - hScrollBar.Height : h);
			if (vs && !hs) hs = bitmapSize.Width > w - vScrollBar.Width;
			if (hs) h -= hScrollBar.Height;
			if (vs) w -= vScrollBar.Width;
			SetScrollBar(hScrollBar, hs, bitmapSize.Width, w);
			SetScrollBar(vScrollBar, vs, bitmapSize.Height, h);
			drawing.scrollX = hScrollBar.Value;
			drawing.scrollY = vScrollBar.Value;
		}

		private static void SetScrollBar(ScrollBar bar, bool visible, int size, int room)
		{
			bar.Visible = visible;
			if (!visible) { bar.Value = 0; return; }
			// The largest value reachable is Maximum - LargeChange + 1, which is size - room.
			bar.Maximum = size - 1;
			bar.LargeChange = Math.Max(room, 1);
			bar.SmallChange = Math.Max(room / 10, 1);
			if (bar.Value > size - room) bar.Value = size - room;
		}

		private void ControlScroll(object sender, ScrollEventArgs e)
		{
			drawing.scrollX = hScrollBar.Value;
			drawing.scrollY = vScrollBar.Value;
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (drawing != null && loaded) SetScrollBars();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// An unbuffered drawing has a Graphics only while the Paint callbacks run.
			if (drawing.Buffered)
			{
				drawing.DoDrawing(e);
				base.OnPaint(e);
			}
			else
			{
				drawing.SetGraphics(e.Graphics);
				try { base.OnPaint(e); }
				finally { drawing.SetGraphics(null); }
			}
			if (selecting) PaintSelection(e.Graphics);
		}

		private void PaintSelection(Graphics g)
		{
			Rectangle r = new Rectangle(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y),
			                            Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
			Pen pen = new Pen(selectionColor);
			switch (selection)
			{
			case Selection.Line: g.DrawLine(pen, start, end); break;
			case Selection.DashedFrame: pen.DashStyle = DashStyle.Dash; g.DrawRectangle(pen, r); break;
			case Selection.ThickFrame: pen.Width = 3; g.DrawRectangle(pen, r); break;
			case Selection.FilledRectangle: g.FillRectangle(new SolidBrush(selectionColor), r); break;
			}
			pen.Dispose();
		}

		/// <summary>
		/// The points are recorded before the callbacks run, so a MouseDown, MouseMove or MouseUp
		/// callback reads the current drag through #MouseStartX and #MouseStartY.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == mouseButtons)
			{
				start = new Point(e.X, e.Y);
				end = start;
				selecting = true;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (selecting)
			{
				end = new Point(e.X, e.Y);
				Invalidate();
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (selecting && e.Button == mouseButtons)
			{
				end = new Point(e.X, e.Y);
				selecting = false;
				Invalidate();
			}
			base.OnMouseUp(e);
		}
	}
}
