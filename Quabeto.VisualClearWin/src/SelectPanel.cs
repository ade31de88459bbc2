/*
 * Shows a rectangular selection over a Drawing_Panel as a child panel that can be moved, resized
 * by eight grab handles, or carry a lifted image. The constructor picks the first bounds and image
 * by operation name and registers the panel with its parent. Mouse down records a frame and the
 * hit-tested handle in mouseDown. Mouse move then either drags the panel or redraws an inverted
 * frame from start and end, and mouse up turns that frame into new bounds and resets mouseDown to
 * -1. Once paste is set, the image lives in BackgroundImage and the panel can only be moved.
 */
namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;

	internal class SelectPanel : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Dash length of the border and base size of the grab handles; handles and hit zones use
		/// del + 1, that is 5 pixels.
		/// </summary>
		private const int del = 4;
		
		/// <summary>
		/// Corners of the resize frame in this panel's coordinates while a handle is dragged.
		/// </summary>
		private System.Drawing.Point start;
		private System.Drawing.Point end;
		private System.Drawing.Point pos;

		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// -1 while no button is held, 0 while the panel is moved, 1 to 8 for the grabbed handle as
		/// returned by MouseState.
		/// </summary>
		private int mouseDown = -1;
		/// <summary>
		/// True once the panel carries image content; this turns off handle resizing and draws the
		/// handles as inactive.
		/// </summary>
		internal bool paste = false;

		public SelectPanel(Control c, string operation)
		{
			InitializeComponent();

			Cursor = Cursors.Cross;

			switch (operation)
			{
			case "Show":
			{
				int x1 = Drawing_Panel.start.X;
				int y1 = Drawing_Panel.start.Y;
				int x2 = Drawing_Panel.end.X;
				int y2 = Drawing_Panel.end.Y;

				// Endpoints are inclusive and may come in any order: start (10,20) and end (4,5)
				// give Location (4,5) and Size (7,16).
				Location = new System.Drawing.Point(Math.Min(x1, x2), Math.Min(y1, y2));
				Size = new System.Drawing.Size(Math.Abs(x2 - x1) + 1, Math.Abs(y2 - y1) + 1);
				break;
			}

			case "SelectAll":
			{
				Location = new Point(0, 0);

				Drawing_Panel panel = (Drawing_Panel) c;
				Drawing drawing = panel.Drawing;
				drawing.TestGraphics();
				System.Drawing.Bitmap bmp = drawing.bitmap;

				Size = panel.BitmapSize;
				Bitmap tmp = bmp.Clone(new Rectangle(0, 0, Width, Height), bmp.PixelFormat);
				// GetHbitmap returns a GDI handle the caller must release, so it is deleted once
				// FromHbitmap has built the background image.
				IntPtr hBmp = tmp.GetHbitmap();
				BackgroundImage = System.Drawing.Image.FromHbitmap(hBmp);
				VisualClearWin.Drawing.DeleteObject((int) hBmp);
				tmp.Dispose();

				// After the copy, the selected area is handed to GraphicsSelection with "Delete",
				// so the panel now floats the only copy of those pixels.
				drawing.GraphicsSelection(this, "Delete");
				paste = true;
				break;
			}

			case "Paste":
			{
				paste = true;
				Location = new System.Drawing.Point(0, 0);

				// Expects the clipboard to hold a System.Drawing.Bitmap, whose size the panel
				// takes at the top-left corner.
				Bitmap bmp = (Bitmap) Clipboard.GetDataObject().GetData("System.Drawing.Bitmap");
				Size = new Size(bmp.Width, bmp.Height);
				IntPtr hBmp = bmp.GetHbitmap();
				BackgroundImage = System.Drawing.Image.FromHbitmap(hBmp);
				VisualClearWin.Drawing.DeleteObject((int) hBmp);
				break;
			}

            case "PasteFrom":
            {
                paste = true;
                Location = new Point(0, 0);
                Size = new System.Drawing.Size(10, 10);
                break;
            }

			}; // end switch

			// c must be a Drawing_Panel for every operation, because it is cast here to record
			// this panel as its selection.
			c.Controls.Add(this);
			((Drawing_Panel) c).selectPanel = this;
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
			this.BackColor = Color.Transparent;
			this.Cursor = System.Windows.Forms.Cursors.SizeAll;
			this.SetStyle(ControlStyles.UserPaint, true);

			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ControlPaint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDown);				 
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
		}

		private void ControlPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (paste && (mouseDown != -1)) return;

			Graphics g = CreateGraphics();

			int del = SelectPanel.del;
			
			// Two passes with one dash pattern, the second white and offset by one dash, give an
			// alternating dark blue and white border.
			Pen penDot = new Pen(Color.DarkBlue);
			penDot.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
			penDot.DashPattern = new float[] {SelectPanel.del, SelectPanel.del};
			g.DrawRectangle(penDot, 0, 0, Size.Width - 1, Size.Height - 1);

			penDot.Color = Color.White;
			penDot.DashOffset = SelectPanel.del;
			g.DrawRectangle(penDot, 0, 0, Size.Width - 1, Size.Height - 1);

			// Handles are 5 pixels square at corners and edge midpoints: for a 100 by 60 panel
			// they sit at x 0, 47, 95 and y 0, 27, 55, the zones MouseState tests.
			del++;
			int height = Size.Height - del;
			bool state = ! paste;
			System.Windows.Forms.ControlPaint.DrawGrabHandle(g, new Rectangle(0, 0, del, del), true, state);
			System.Windows.Forms.ControlPaint.DrawGrabHandle(g, new Rectangle(0, height, del, del), true, state);
			System.Windows.Forms.ControlPaint.DrawGrabHandle(g, new Rectangle(0, height / 2, del, del), true, state);
			int width = Size.Width - del;
			System.Windows.Forms.ControlPaint.DrawGrabHandle(g, new Rectangle(width, 0, del, del), true, state);
			System.Windows.Forms.ControlPaint.DrawGrabHandle(g, new Rectangle(width, height, del, del), true, state);
			System.Windows.Forms.ControlPaint.DrawGrabHandle(g, new Rectangle(width, height / 2, del, del), true, state);
			width /= 2;
			System.Windows.Forms.ControlPaint.DrawGrabHandle(g, new Rectangle(width, 0, del, del), true, state);
			System.Windows.Forms.ControlPaint.DrawGrabHandle(g, new Rectangle(width, height, del, del), true, state);

			penDot.Dispose();
			g.Dispose();
		}

		private void DrawSelection()
		{
			// DrawReversibleFrame inverts screen pixels, so a second call with the same start and
			// end erases the frame; each draw must be paired with an erase before start or end
			// change.
			if (mouseDown > 0)
				System.Windows.Forms.ControlPaint.DrawReversibleFrame(new Rectangle(PointToScreen(start),
					new System.Drawing.Size(end.X - start.X, end.Y - start.Y)),
					Color.Black, FrameStyle.Dashed);
		}

		/// <summary>
		/// Returns 1 top-left, 2 top-right, 3 bottom-right, 4 bottom-left, 5 top middle, 6 right
		/// middle, 7 bottom middle, 8 left middle, else 0 for the body. For 100 by 60, the left
		/// column is x up to 5, the right from 95, the side midpoint band y 27 to 32.
		/// </summary>
		private int MouseState(MouseEventArgs e)
		{
			if (paste) return 0;

			int state = 0;
			int del = SelectPanel.del + 1;
			int height = Size.Height - del;
			int middle = height / 2;
			int width = Size.Width - del;
			
			if (e.X <= del)
			{
				if (e.Y <= del) state = 1;
				else if (e.Y >= height) state = 4;
				else if ((e.Y >= middle) && (e.Y <= middle + del)) state = 8;
			}
			else if (e.X >= width)
			{
				if (e.Y <= del) state = 2;
				else if (e.Y >= height) state = 3;
				else if ((e.Y >= middle) && (e.Y <= middle + del)) state = 6;
			}
			else
			{
				width /= 2;
				if (e.Y <= del)
				{
					if ((e.X >= width) && (e.X <= width + del)) state = 5;
				}
				else if (e.Y >= Size.Height - del)
				{
					if ((e.X >= width) && (e.X <= width + del)) state = 7;
				}
			}

			return state;
		}

		private void ControlMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (mouseDown != -1)
			{
				if (mouseDown == 0) // Move control
				{
					// Moves by the offset from the mouse-down point, since e is relative to this
					// panel, which moves with the mouse.
					int x = Location.X + e.X - pos.X;
					int y = Location.Y + e.Y - pos.Y;

					// Keeps at least 3 pixels inside the left and top edges, and keeps the left
					// edge at most Parent.Width - 6 so part of the panel stays visible.
					if (x < 3 - Width) x = 3 - Width;
					if (y < 3 - Height) y = 3 - Height;
					if (x > Parent.Width - SelectPanel.del - 2) x = Parent.Width - SelectPanel.del - 2;
					if (y > Parent.Height - SelectPanel.del - 2) y = Parent.Height - SelectPanel.del - 2;
					Location = new Point(x, y);
				}
				else // Drag selection
				{
					DrawSelection();

					// Works on copies so that a rejected position leaves the last valid frame in
					// start and end.
					Point p1 = start;
					Point p2 = end;

					switch (mouseDown)
					{
					case 1:
						{
							p1.X = e.X;
							p1.Y = e.Y;
							break;
						}

					case 2:
						{
							p1.Y = e.Y;
							p2.X = e.X;
							break;
						}

					case 3:
						{
							p2.X = e.X;
							p2.Y = e.Y;
							break;
						}

					case 4:
						{
							p1.X = e.X;
							p2.Y = e.Y;
							break;
						}

					case 5:
						{
							p1.Y = e.Y;
							break;
						}

					case 6:
						{
							p2.X = e.X; 
							break;
						}

					case 7:
						{
							p2.Y = e.Y;
							break;
						}

					case 8:
						{
							p1.X = e.X;
							break;
						}
						
					}; // end switch

					// A new frame is kept only if it is wider and taller than 8 pixels and lies
					// inside the parent's client area, without any visible scroll bar.
					int right = Parent.Width - 1;
					int bottom = Parent.Height - 1;
					Drawing_Panel panel = (Drawing_Panel) Parent;
												   
					if (panel.vScrollBar.Visible) right = right - panel.vScrollBar.Width - 2;
					if (panel.hScrollBar.Visible) bottom = bottom - panel.hScrollBar.Height - 2;

					if ((p2.X - p1.X > 8) && (p2.Y - p1.Y > 8) &&
						((Location.X + p1.X) >= 0) && ((Location.Y + p1.Y) >= 0) &&
						((Location.X + p2.X) < right) && ((Location.Y + p2.Y) < bottom))
					{
						start = p1;
						end = p2;
					}

					DrawSelection();
				}
			}
			else
			{
				switch (MouseState(e))
				{
				case 0: Cursor = Cursors.SizeAll;
					break;
				case 1: Cursor = Cursors.SizeNWSE;
					break;
				case 2: Cursor = Cursors.SizeNESW;
					break;
				case 3: Cursor = Cursors.SizeNWSE;
					break;
				case 4: Cursor = Cursors.SizeNESW;
					break;
				case 5: Cursor = Cursors.SizeNS;
					break;
				case 6: Cursor = Cursors.SizeWE;
					break;
				case 7: Cursor = Cursors.SizeNS;
					break;
				case 8: Cursor = Cursors.SizeWE;
					break;
				}
			}
		}

		private void ControlMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (mouseDown != -1) return;

			// The frame starts inset by 2 on each side: for a 100 by 60 panel, start is (2,2) and
			// end (98,58).
			int del = SelectPanel.del / 2;
			start = new Point(del, del);
			end = new Point(Size.Width - del, Size.Height - del);

			pos = new Point(e.X, e.Y);
			mouseDown = MouseState(e);

			// Pressing the body of an unpasted selection cuts it: the area beneath, shifted by the
			// drawing's scroll offsets into bitmap coordinates, goes into BackgroundImage and is
			// removed from the drawing.
			if ((mouseDown == 0) && (! paste)) // Cut
			{
				Drawing_Panel panel = (Drawing_Panel) Parent;
				Drawing drawing = panel.Drawing;
				drawing.TestGraphics();
				System.Drawing.Bitmap bmp = drawing.bitmap;

				Bitmap tmp = bmp.Clone(new Rectangle(Location.X + drawing.scrollX,
					Location.Y + drawing.scrollY, Size.Width, Size.Height), bmp.PixelFormat);
				IntPtr hBmp = tmp.GetHbitmap();
				BackgroundImage = System.Drawing.Image.FromHbitmap(hBmp);
				VisualClearWin.Drawing.DeleteObject((int) hBmp);
				tmp.Dispose();

				drawing.GraphicsSelection(this, "Delete");
				paste = true;
			}

			DrawSelection();
		}

		private void ControlMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (mouseDown == -1) return;

			DrawSelection();

			int del = SelectPanel.del / 2;
			// Reverses the inset taken at mouse down, so an unchanged frame (2,2) to (98,58) gives
			// back a 100 by 60 panel at the same Location.
			Location = new System.Drawing.Point(Location.X + start.X - del, Location.Y + start.Y - del);
			Size = new Size(Math.Abs(end.X - start.X) + SelectPanel.del, Math.Abs(end.Y - start.Y) + SelectPanel.del);
			Parent.Invalidate(true);
			mouseDown = -1;
		}

	}
}
