/*
 * Wraps a GDI+ Graphics so callers can draw lines, shapes, curves, text, images, resources and
 * single pixels using a shared pen, fill brush, text brush, font and string format held in fields.
 * In buffered mode the Graphics draws into an off-screen bitmap. After each draw, the owning
 * Drawing_Panel is invalidated for the touched area, shifted by the scroll offset. DoDrawing then
 * copies the clipped part of the bitmap to the screen during Paint. In unbuffered mode the
 * Graphics comes from outside and the invalidation branches are skipped. Most public drawing calls
 * start with TestGraphics, and the image and pixel calls report failure through Dialog.VCWerror
 * instead of throwing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Quabeto.VisualClearWin
{
  public class Drawing
  {
    /// <summary>
    /// Win32 imports, declared with int handles, that DrawFortranRsc uses to reach a loaded module
    /// and read a bitmap or raw image resource from it; DeleteObject frees the bitmap handle once
    /// its contents are in a managed Image.
    /// </summary>
    [DllImport("gdi32.dll")]
    public static extern int DeleteObject(int hObject);

    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    static extern int GetModuleHandle(string pModuleName);

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    static extern int LoadBitmapA(int hModule, string lpName);

    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    static extern int FindResource(int hModule, string lpName, string lpType);

    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    static extern int LoadResource(int hModule, int hResInfo);

    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    static extern int SizeofResource(int hModule, int hResInfo);

    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    static extern int LockResource(int hResData);

    /// <summary>
    /// Chooses between drawing into the private bitmap and invalidating the panel (true) or drawing
    /// straight onto a supplied Graphics (false); the unbuffered constructor clears it and the
    /// Buffered property can change it later.
    /// </summary>
    bool buffered = true;

    /// <summary>
    /// Target of every drawing call: a Graphics on bitmap when buffered, otherwise the one passed
    /// in or set through SetGraphics, which may still be null for an unbuffered drawing.
    /// </summary>
    Graphics graphics = null;
    internal Bitmap bitmap = null;
    Drawing_Panel control = null;
    /// <summary>
    /// Set by LoadDrawing; while it is false TestGraphics asks the panel to load, so the first
    /// drawing call prepares the bitmap.
    /// </summary>
    bool started = false;

    Pen linePen = new Pen(Color.Black,1);
    /// <summary>
    /// Tension used by DrawCurve, DrawClosedCurve and FillClosedCurve; CurveTension only accepts
    /// values from 0 to 1.
    /// </summary>
    float curveTension = 0.5f;

    SolidBrush fillBrush = new SolidBrush(Color.Black);
    /// <summary>
    /// Fill mode for the closed-curve calls only; CurveWinding switches it.
    /// </summary>
    FillMode fillMode = FillMode.Alternate;

    SolidBrush stringBrush = new SolidBrush(Color.Black);
    StringFormat stringFormat = new StringFormat();
    /// <summary>
    /// When both sizes are nonzero DrawString lays text out in a box of this size at the given
    /// point; if either is zero it draws from a point and measures the text to find what to
    /// invalidate.
    /// </summary>
    float stringWidth = 0;
    float stringHeight = 0;
    Font font = null;
    FontStyle fontstyle = FontStyle.Regular;
    /// <summary>
    /// The Font is built lazily: setters only record name, size and style and raise this flag, and
    /// DrawString, GetFontHeight and MeasureString dispose the old Font and create a new one while
    /// it is set.
    /// </summary>
    bool fontChanged = true;
    string fontName = "Microsoft Sans Serif";
    float fontSize = 8.25f;

    Color pixelColor = Color.Black;
    /// <summary>
    /// Bounding box of pixels drawn since the last InvalidatePixels; in the reset state max is
    /// below min, so InvalidatePixels sees an empty box and does nothing.
    /// </summary>
    int pixelxmin = 100000;
    int pixelymin = 100000;
    int pixelxmax = 0;
    int pixelymax = 0;

    /// <summary>
    /// Panel scroll offset: drawing coordinates are bitmap coordinates, so invalidated rectangles
    /// subtract it to reach panel client coordinates and mouse positions add it.
    /// </summary>
    internal int scrollX = 0;
    internal int scrollY = 0;

    /// <summary>
    /// The 2 by 2 bitmap is only a placeholder so graphics and bitmap exist before the first
    /// LoadDrawing gives the real size.
    /// </summary>
    internal Drawing(Drawing_Panel c)
    {
      if (buffered)
      {
        bitmap = new Bitmap(2,2);
        graphics = Graphics.FromImage(bitmap);
        control = c;
      }
    }

    /// <summary>
    /// Draws directly on the given Graphics and leaves control null, so every invalidation branch
    /// guarded by buffered is skipped.
    /// </summary>
    internal Drawing(Graphics gg)  // unbuffered only
    {
      graphics = gg;
      buffered = false;
    }

    /// <summary>
    /// The source is the clip rectangle shifted by the scroll offset and the destination is the
    /// clip itself; e.g. clip (10,20,50,30) with scroll (100,0) copies bitmap area (110,20,50,30)
    /// to screen point (10,20).
    /// </summary>
    internal void DoDrawing(PaintEventArgs e)
    {
      int x = e.ClipRectangle.X + scrollX;
      int y = e.ClipRectangle.Y + scrollY;
      Rectangle r = new Rectangle(x, y, e.ClipRectangle.Width, e.ClipRectangle.Height);
      e.Graphics.DrawImage(bitmap, e.ClipRectangle.X, e.ClipRectangle.Y, r, GraphicsUnit.Pixel);
    }

    internal void SetGraphics(Graphics gg) { graphics = gg; }

    /// <summary>
    /// Releases the pen, brushes, format and font; graphics and bitmap are disposed only when
    /// buffered, since an unbuffered Graphics was supplied from outside.
    /// </summary>
    internal void Dispose(bool disposing)
    {
      if (disposing)
      {
        linePen.Dispose();
        stringFormat.Dispose();
        fillBrush.Dispose();
        stringBrush.Dispose();
        if (font != null) font.Dispose();
        if (buffered)
        {
          graphics.Dispose();
          bitmap.Dispose();
        }
      }
    }

    private void ErrorMessage(string msg)
    {
      MessageBox.Show("ERROR:" + msg, "Visual ClearWin");
    }

    /// <summary>
    /// The bitmap is recreated only when reload is true or the panel's BitmapSize is larger in
    /// either dimension, so a smaller size keeps the old, larger bitmap. Either way the whole
    /// bitmap is then filled with the panel's BackColor and started is set. E.g. an 800x600 bitmap
    /// with BitmapSize 1000x500 is wider than it, so a new 1000x500 bitmap is made.
    /// </summary>
    internal void LoadDrawing(bool reload)
    {
      if (reload || control.BitmapSize.Width > bitmap.Width || control.BitmapSize.Height > bitmap.Height)
      {
        graphics.Dispose();
        bitmap.Dispose();
        bitmap = new Bitmap(control.BitmapSize.Width, control.BitmapSize.Height);
        graphics = Graphics.FromImage(bitmap); 
      }
      using (SolidBrush brush = new SolidBrush(control.BackColor))
        graphics.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
      started = true;
    }

    /// <summary>
    /// Buffered: if LoadDrawing has not run yet, calls the panel's LoadControl(false). Unbuffered:
    /// throws when no Graphics has been supplied.
    /// </summary>
    internal void TestGraphics()
    {
      if(buffered)
      {
        if(!started) control.LoadControl(false);
      }
      else
      {
        if(graphics == null) throw new Exception("Unbuffered drawing can only be used in response to a Paint or Print event.");
      }
    }

    /// <summary>
    /// Takes the event args stored in Dialog.FunctionPointer.eventArgs; the cast throws if they are
    /// some other event type, and null gets an explicit exception.
    /// </summary>
    MouseEventArgs mouseEventArgs()
    {
      MouseEventArgs me = (MouseEventArgs)Dialog.FunctionPointer.eventArgs;
      if(me == null) throw new Exception("There is no current mouse event.");
      return me;
    }

    /// <summary>
    /// Matches the property name exactly and case-sensitively; mouse positions are turned from
    /// panel into bitmap coordinates by adding the scroll offset, and an unknown name throws.
    /// </summary>
    public int GetDrawingData(string property)
    {
      int res = 0;
      switch (property)
      {
        case "MouseX":
          res = mouseEventArgs().X + scrollX;
          break;
        case "MouseY":
          res = mouseEventArgs().Y + scrollY;
          break;
        case "MouseStartX":
          res = Drawing_Panel.start.X + scrollX;
          break;
        case "MouseStartY" :
          res = Drawing_Panel.start.Y + scrollY;
          break;
        case "ScrollX":
          res = scrollX;
          break;
        case "ScrollY":
          res = scrollY;
          break;
        default:
          throw new Exception("GetDrawingProperty does not recognise the property " + property + ".");
      }
      return res;
    }

    /// <summary>
    /// While the device context is held, GDI+ refuses drawing calls on the same Graphics, so
    /// ReleaseHdc must follow before further drawing.
    /// </summary>
    public int GetHdc() 
    {
      TestGraphics();
      return (int)graphics.GetHdc();
    }

    public void ReleaseHdc(int hdc) 
    {
      TestGraphics();
      graphics.ReleaseHdc((IntPtr)hdc);
    }

    /// <summary>
    /// Invalidates the points' bounding box widened by half the pen width on each side. A new
    /// minimum can never also be a new maximum, so the else-if is enough, and p must hold at least
    /// one point. E.g. (10,10),(50,30) with pen width 3: w=4, d=2, rectangle (8,8,44,24) before the
    /// scroll shift.
    /// </summary>
    private void Invalidate(Point[] p)
    {
      int n = p.GetLength(0);
      int x = p[0].X;
      int y = p[0].Y;
      int xmin = x;
      int ymin = y;
      int xmax = x;
      int ymax = y;
      for (int i = 1 ; i < n ; i++) {
         x = p[i].X;
         if      (x < xmin) xmin = x;
         else if (x > xmax) xmax = x;
         y = p[i].Y;
         if      (y < ymin) ymin = y;
         else if (y > ymax) ymax = y;
      }
      int w = (int)linePen.Width + 1;
      int d = w/2;
      control.Invalidate(new Rectangle(xmin - d - scrollX, ymin - d - scrollY, 
                         xmax - xmin + w, ymax - ymin + w));
    }

    /// <summary>
    /// Invalidates the area an image covers when drawn at (x,y) in bitmap coordinates, turned into
    /// panel coordinates with the scroll offset.
    /// </summary>
    private void Invalidate(Image image, float x, float y)
    {
      GraphicsUnit g = GraphicsUnit.Pixel;
      // The image bounds start at its own origin, so they are moved to where it was drawn.
      RectangleF r = image.GetBounds(ref g);
      r.X += x - scrollX;
      r.Y += y - scrollY;
      using (Region region = new Region(r)) control.Invalidate(region);
    }

    /// <summary>
    /// Outline shapes invalidate their box grown by the pen; e.g. with a 1-pixel pen w=2 and d=1,
    /// so the rectangle starts one pixel left and up and is two pixels wider and higher.
    /// </summary>
    public void DrawEllipse(int x, int y, int width, int height)
    {
      TestGraphics();
      graphics.DrawEllipse(linePen, x, y, width, height);
      if (buffered)
      {
        int w = (int)linePen.Width + 1;
        int d = w/2;
        control.Invalidate(new Rectangle(x - d - scrollX, y - d - scrollY, width + w, height + w));
      }
    }

    /// <summary>
    /// Filled shapes use no pen, so only one extra pixel of width and height is invalidated.
    /// </summary>
    public void FillEllipse(int x, int y, int width, int height)
    {
      TestGraphics();
      graphics.FillEllipse(fillBrush, x, y, width, height);
      if (buffered) control.Invalidate(new Rectangle(x - scrollX, y - scrollY, width + 1, height + 1));
    }

    /// <summary>
    /// The whole ellipse box is invalidated, not just the swept part of it.
    /// </summary>
    public void DrawArc(int x, int y, int width, int height, int startAngle, int sweepAngle)
    {
      TestGraphics();
      graphics.DrawArc(linePen, x, y, width, height, startAngle, sweepAngle);
      if (buffered)
      {
        int w = (int)linePen.Width + 1;
        int d = w/2;
        control.Invalidate(new Rectangle(x - d - scrollX, y - d - scrollY, width + w, height + w));
      }
    }

    public void FillPie(int x, int y, int width, int height, int startAngle, int sweepAngle)
    {
      TestGraphics();
      graphics.FillPie(fillBrush, x, y, width, height, startAngle, sweepAngle);
      if (buffered) control.Invalidate(new Rectangle(x - scrollX, y - scrollY, width + 1, height + 1));
    }

    /// <summary>
    /// Endpoints may come in either order; Min and Abs give the same box, e.g. (30,5)-(10,25) with
    /// a 1-pixel pen gives (9,4,22,22) before scroll.
    /// </summary>
    public void DrawLine(int x1, int y1, int x2, int y2)
    { 
      TestGraphics();
      graphics.DrawLine(linePen, x1, y1, x2, y2);
      if (buffered) 
      {
        int w = (int)linePen.Width + 1;
        int d = w/2;
        control.Invalidate(new Rectangle(Math.Min(x1,x2) - d - scrollX, Math.Min(y1,y2) - d - scrollY,
                                         Math.Abs(x2-x1) + w, Math.Abs(y2-y1) + w)); 
      }
    }

    public void DrawRectangle(int x, int y, int width, int height)
    {
      TestGraphics();
      graphics.DrawRectangle(linePen, x, y, width, height);
      if (buffered)
      {
        int w = (int)linePen.Width + 1;
        int d = w/2;
        control.Invalidate(new Rectangle(x - d - scrollX, y - d - scrollY, width + w, height + w));
      }
    }

    public void FillRectangle(int x, int y, int width, int height)
    {
      TestGraphics();
      graphics.FillRectangle(fillBrush, x, y, width, height);
      if (buffered) control.Invalidate(new Rectangle(x - scrollX, y - scrollY, width + 1, height + 1));
    }

    /// <summary>
    /// Works on the area under the SelectPanel, whose panel location is shifted by the scroll
    /// offset into the bitmap. Without paste, Cut, Copy and CopyTo clone that area: CopyTo returns
    /// the clone, while Cut and Copy place it on the clipboard and dispose it. Cut and Delete then
    /// paint the area white. With paste, only Paste draws the panel's BackgroundImage into the
    /// bitmap. All paths except CopyTo return null.
    /// </summary>
    internal Bitmap GraphicsSelection(SelectPanel panel, string op)
    {
      if (graphics == null) throw new Exception("GraphicsSelection can only be used with a buffered drawing.");
      TestGraphics();
      int x = panel.Location.X;
      int y = panel.Location.Y;
      int w = panel.Size.Width;
      int h = panel.Size.Height;
      Bitmap image;
      Image img;
      if (!panel.paste)
      {
        if (op == "Cut" || op == "Copy" || op == "CopyTo")
        {  
          image = bitmap.Clone(new Rectangle(x + scrollX, y + scrollY, w, h), bitmap.PixelFormat);
          if (op == "CopyTo") return image;
          // With copy set to true the clipboard keeps its own copy of the data, so the clone can
          // be disposed right away.
          System.Windows.Forms.Clipboard.SetDataObject(image, true);
          image.Dispose();
        }
  
        if (op == "Cut" || op == "Delete")
        {
          graphics.FillRectangle(Brushes.White, x + scrollX, y + scrollY, w, h);
          control.Invalidate(new Rectangle(x, y, w + 1, h + 1));
        }
      }
  
      else  // Paste into background
      {
        if (op == "Paste")
	{
          img = panel.BackgroundImage;
          graphics.DrawImage(img, x + scrollX, y + scrollY);  
          Invalidate(img, x + scrollX, y + scrollY);
	}
      }
      return null;
    }

    /// <summary>
    /// Paints the whole target with the fill brush, unlike ClearDrawing, which uses the panel's
    /// BackColor.
    /// </summary>
    public void FillDrawing()
    {
      TestGraphics();
      // An unbuffered drawing has no bitmap of its own, so the area its Graphics shows is filled.
      graphics.FillRectangle(fillBrush, buffered ? new RectangleF(0, 0, bitmap.Width, bitmap.Height) : graphics.VisibleClipBounds);
      if (buffered) control.Invalidate();
    }

    /// <summary>
    /// Does nothing for an unbuffered drawing; buffered, it repeats the BackColor fill that
    /// LoadDrawing applies and repaints the whole panel.
    /// </summary>
    public void ClearDrawing()
    {
      TestGraphics();
      if (buffered)
      {
        using (SolidBrush brush = new SolidBrush(control.BackColor))
          graphics.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
        control.Invalidate();
      }
    }

    public void DrawLines(Point[] points)
    {
      TestGraphics();
      graphics.DrawLines(linePen, points);
      if (buffered) Invalidate(points);
    }

    /// <summary>
    /// Pointer overloads build a Point array from two parallel arrays that must each hold at least
    /// n readable ints, then behave like the Point[] overload.
    /// </summary>
    public unsafe void DrawLines(int* x, int* y, int n)
    {
      TestGraphics();
      Point[] points = new Point[n];
      for (int i = 0 ; i < n ; i++) {points[i].X = x[i]; points[i].Y = y[i];}
      graphics.DrawLines(linePen, points);
      if (buffered) Invalidate(points);
    }

    /// <summary>
    /// GDI+ needs 3k+1 points for k connected curves, so other counts make DrawBeziers throw.
    /// </summary>
    public void DrawBeziers(Point[] points)
    {
      TestGraphics();
      graphics.DrawBeziers(linePen, points);
      if (buffered) Invalidate(points);
    }

    public unsafe void DrawBeziers(int* x, int* y, int n)
    {
      TestGraphics();
      Point[] points = new Point[n];
      for (int i = 0 ; i < n ; i++) { points[i].X = x[i]; points[i].Y = y[i]; }
      graphics.DrawBeziers(linePen, points);
      if (buffered) Invalidate(points);
    }

    /// <summary>
    /// A zero width or height stands for the whole panel rather than an empty area; other values
    /// are bitmap coordinates shifted into panel coordinates.
    /// </summary>
    public void InvalidateRectangle(int x, int y, int width, int height)
    {
      if (width == 0 || height == 0) control.Invalidate();  
      else control.Invalidate(new Rectangle(x - scrollX, y - scrollY, width, height));
    }

    /// <summary>
    /// Makes the panel repaint its invalidated areas now instead of when the message loop reaches
    /// them.
    /// </summary>
    public void Update()
    {
      control.Update();
    }

    /// <summary>
    /// Draws a cardinal spline through the points using the current curveTension.
    /// </summary>
    public void DrawCurve(Point[] points)
    {
      TestGraphics();
      graphics.DrawCurve(linePen, points, curveTension);
      if (buffered) Invalidate(points);
    }

    public unsafe void DrawCurve(int* x, int* y, int n)
    {
      TestGraphics();
      Point[] points = new Point[n];
      for (int i = 0 ; i < n ; i++) {points[i].X = x[i]; points[i].Y = y[i];}
      graphics.DrawCurve(linePen, points, curveTension);
      if (buffered) Invalidate(points);
    }

    public void DrawClosedCurve(Point[] points)
    {
      TestGraphics();
      graphics.DrawClosedCurve(linePen, points, curveTension, fillMode);
      if (buffered) Invalidate(points);
    }

    public unsafe void DrawClosedCurve(int* x, int* y, int n)
    {
      TestGraphics();
      Point[] points = new Point[n];
      for (int i = 0 ; i < n ; i++) {points[i].X = x[i]; points[i].Y = y[i];}
      graphics.DrawClosedCurve(linePen, points, curveTension, fillMode);
      if (buffered) Invalidate(points);
    }

    /// <summary>
    /// This GDI+ overload takes the fill mode before the tension, the reverse of DrawClosedCurve.
    /// </summary>
    public void FillClosedCurve(Point[] points)
    {
      TestGraphics();
      graphics.FillClosedCurve(fillBrush, points, fillMode, curveTension);
      if (buffered) Invalidate(points);
    }

    public unsafe void FillClosedCurve(int* x, int* y, int n)
    {
      TestGraphics();
      Point[] points = new Point[n];
      for (int i = 0 ; i < n ; i++) {points[i].X = x[i]; points[i].Y = y[i];}
      graphics.FillClosedCurve(fillBrush, points, fillMode, curveTension);
      if (buffered) Invalidate(points);
    }

    /// <summary>
    /// Reports status in Dialog.VCWerror instead of throwing: res stays 1 if the file cannot be
    /// loaded, becomes 2 once it has loaded so a later failure leaves 2, and is 0 on success; every
    /// exception is swallowed.
    /// </summary>
    public void DrawImage(string fileName, int x, int y)
    {
      TestGraphics();
      int res = 1;
      try
      {
        Image image = Image.FromFile(fileName);
        res = 2;
        graphics.DrawImage(image, x, y);
        res = 0;
        if (buffered) Invalidate(image, x, y);
        image.Dispose();
      }
      catch { }
      Dialog.VCWerror = res;
    }

    /// <summary>
    /// Uses the same VCWerror codes as the positioned overload; an unbuffered drawing just draws
    /// the image at the origin.
    /// </summary>
    public void DrawImage(string fileName)
    {
      TestGraphics();
      int res = 1;
      try
      {
        Image image = Image.FromFile(fileName);
        // A buffered drawing is resized to the image and reloaded, which clears it, before the
        // image is drawn at the origin.
        if (buffered)
        {
          control.BitmapSize = image.Size;
          control.LoadControl(true);
        }
        res = 2;
        graphics.DrawImage(image, 0,0);
        res = 0;
        if (buffered) control.Invalidate();
        image.Dispose();
      }
      catch { }
      Dialog.VCWerror = res;
    }

    /// <summary>
    /// Copies another buffered drawing's bitmap to (x,y) at its pixel width and height, so a
    /// differing resolution setting does not rescale it; no TestGraphics call or invalidation
    /// happens here.
    /// </summary>
    internal void DrawImage(Drawing d, float x, float y)
    {
      Bitmap image = d.bitmap;
      if (image == null) throw new Exception ("DrawImage cannot copy from an unbuffered drawing.");
      graphics.DrawImage(image, x, y, image.Width, image.Height);
    }

    /// <summary>
    /// Tries every compiled .resources stream in the assembly: dropping the suffix gives the base
    /// name a ResourceManager needs, e.g. X.Properties.Resources.resources gives
    /// X.Properties.Resources. The first stream that holds an object named rscName is drawn and
    /// true returned, otherwise false.
    /// </summary>
    private bool DrawCsharpRsc(Assembly ass, string rscName, int x, int y)
    {
      string[] nm = ass.GetManifestResourceNames();
      string ext = ".resources";
      int n = ext.Length;
      for (int i=0 ; i < nm.GetLength(0) ; i++)
      {
        if (nm[i].EndsWith(ext))
        {
          string projName = nm[i].Remove(nm[i].Length - n, n);
          System.Resources.ResourceManager mgr = new System.Resources.ResourceManager(projName, ass);
          Image image = (Image)mgr.GetObject(rscName);
          if (image != null)
          {
            graphics.DrawImage(image,x,y);
            if (buffered) Invalidate(image, x, y);
            image.Dispose();
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Looks the name up through Win32 in the module loaded from the file named by the assembly's
    /// CodeBase. A bitmap resource is tried first; failing that, a resource of type IMAGE is copied
    /// byte by byte into an array and decoded with Image.FromStream. Returns false when the module
    /// is not found or neither resource can be loaded.
    /// </summary>
    private bool DrawFortranRsc(Assembly ass, string rscName, int x, int y)
    {
      int hModule = GetModuleHandle(ass.CodeBase.Remove(0, 8));
      if (hModule != 0)
      {
        int hrs = LoadBitmapA(hModule, rscName);
        if (hrs != 0)
        {
          // FromHbitmap creates a separate GDI+ bitmap, so the GDI handle can be deleted after
          // drawing.
          Image image = Image.FromHbitmap((IntPtr)hrs);
          graphics.DrawImage(image, x, y);
          if (buffered) Invalidate(image, x, y);
          image.Dispose();
          DeleteObject(hrs);
          return true;
        }
        hrs = FindResource(hModule, rscName, "IMAGE");
        if (hrs != 0)
        {
          int hInfo = LoadResource(hModule, hrs);
          if (hInfo != 0)
          {
            int numBytes = SizeofResource(hModule, hrs);
            byte[] imgdata = new byte[numBytes];
            unsafe
            {
              byte* bptr = (byte*)LockResource(hInfo);
              for (int i = 0 ; i < numBytes ; i++) imgdata[i] = bptr[i];
            }
            MemoryStream str = new MemoryStream(imgdata);
            Image image = Image.FromStream(str);
            graphics.DrawImage(image, x, y);
            if (buffered) Invalidate(image, x, y);
            image.Dispose();
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Tries, in order, managed resources of the calling assembly, native resources of its module,
    /// then managed resources of the entry assembly; if all fail nothing is drawn and no error is
    /// reported.
    /// </summary>
    public void DrawResource(string rscName, int x, int y)
    {
      TestGraphics();
      Assembly ass = System.Reflection.Assembly.GetCallingAssembly();
      if(DrawCsharpRsc(ass, rscName, x, y)) return;
      if(DrawFortranRsc(ass, rscName, x, y)) return;
      ass = System.Reflection.Assembly.GetEntryAssembly();
      if(DrawCsharpRsc(ass, rscName, x, y)) return;
    }

    /// <summary>
    /// Returns the previous tension; a value outside 0 to 1 keeps it unchanged and shows a message
    /// box instead of throwing, e.g. 1.5 leaves 0.5 in place and returns 0.5.
    /// </summary>
    public float CurveTension(float tension)
    {
      float oldTension = curveTension;
      if (tension >= 0 && tension <= 1) curveTension = tension;
      else ErrorMessage("SetCurveTension value is out of range.");
      return oldTension;
    }

    /// <summary>
    /// Zero selects alternate filling and any other value selects winding.
    /// </summary>
    public void CurveWinding(int on)
    {
      if (on == 0) fillMode = FillMode.Alternate;
      else         fillMode = FillMode.Winding;
    }

    public void DrawPolygon(Point[] points)
    {
      TestGraphics();
      graphics.DrawPolygon(linePen, points);
      if (buffered) Invalidate(points);
    }

    public unsafe void DrawPolygon(int* x, int* y, int n)
    {
      TestGraphics();
      Point[] points = new Point[n];
      for (int i = 0 ; i < n ; i++) {points[i].X = x[i]; points[i].Y = y[i];}
      graphics.DrawPolygon(linePen, points);
      if (buffered) Invalidate(points);
    }

    /// <summary>
    /// Uses GDI+'s default fill mode, not the fillMode field, which only the closed-curve calls
    /// pass.
    /// </summary>
    public void FillPolygon(Point[] points)
    {
      TestGraphics();
      graphics.FillPolygon(fillBrush, points);
      if (buffered) Invalidate(points);
    }

    public unsafe void FillPolygon(int* x, int* y, int n)
    {
      TestGraphics();
      Point[] points = new Point[n];
      for (int i = 0 ; i < n ; i++) {points[i].X = x[i]; points[i].Y = y[i];}
      graphics.FillPolygon(fillBrush, points);
      if (buffered) Invalidate(points);
    }    

    /// <summary>
    /// Rebuilds the font first if a setter marked it changed. With both string dimensions nonzero,
    /// the text is laid out inside that box and the box is invalidated. Otherwise the text is drawn
    /// from the point and measured with the same font and format to find the area to invalidate.
    /// </summary>
    public void DrawString(string s, float x, float y)
    {
      TestGraphics();
      if (fontChanged) 
      {
        if (font != null) font.Dispose();
        font = new Font(fontName, fontSize, fontstyle);
        fontChanged = false;
      }
      RectangleF r;
      if(stringWidth != 0 && stringHeight != 0)
      {
        r = new RectangleF(x, y, stringWidth, stringHeight);
        graphics.DrawString(s, font, stringBrush, r, stringFormat);
        if (buffered)
        {
          r.X -= scrollX; 
          r.Y -= scrollY;
          using (Region region = new Region(r)) control.Invalidate(region);
        }
      }
      else
      {
        graphics.DrawString(s, font, stringBrush, x, y, stringFormat);
        if (buffered)
	{
          float w; float h;
          MeasureString(s, x, y, out w, out h);
          r = new RectangleF(x - scrollX, y - scrollY, w, h);
          using (Region region = new Region(r)) control.Invalidate(region);
	}
      }
    }

    /// <summary>
    /// The four tests are independent, so the first pixel after a reset sets both min and max; e.g.
    /// after a reset, pixel (5,7) gives min (5,7) and max (5,7).
    /// </summary>
    private void InvalidatePixel(int x, int y)
    {
      if (x > pixelxmax) pixelxmax = x;
      if (x < pixelxmin) pixelxmin = x;
      if (y > pixelymax) pixelymax = y;
      if (y < pixelymin) pixelymin = y;
    }

    /// <summary>
    /// Pixels are invalidated only here, in one batch, so DrawPixel and SetPixel callers must call
    /// this to see them. Both ends are inclusive, hence the +1, and the bounds are reset
    /// afterwards. E.g. pixels (5,7) and (9,8) give (5,7,5,2) before scroll.
    /// </summary>
    public void InvalidatePixels()
    {
      if (pixelxmax >= pixelxmin) 
      {
        control.Invalidate(new Rectangle(pixelxmin - scrollX, pixelymin - scrollY, 
                           pixelxmax - pixelxmin + 1, pixelymax - pixelymin + 1));
        pixelxmin = 100000;
        pixelymin = 100000;
        pixelxmax = 0;
        pixelymax = 0;
      }
    }

    /// <summary>
    /// Writes into the bitmap with the last colour set by SetPixel, black at first; a coordinate
    /// outside the bitmap makes Bitmap.SetPixel throw, which becomes VCWerror 1.
    /// </summary>
    public void DrawPixel(int x, int y)
    {
      int res = 0;
      TestGraphics();
      if(!buffered) throw new Exception("DrawPixel/SetPixel can only be used with a buffered drawing.");
      InvalidatePixel(x,y);
      try
      {
        bitmap.SetPixel(x, y, pixelColor);
      }
      catch
      {
        res = 1;
      }
      Dialog.VCWerror = res;
    }

    /// <summary>
    /// Color.FromArgb throws for a component outside 0 to 255, unlike LineRGB, which masks them.
    /// </summary>
    public void SetPixel(int x, int y, int r, int g, int b)
    {
      pixelColor = Color.FromArgb(r,g,b);
      DrawPixel(x, y);
    }

    /// <summary>
    /// Returns 0xRRGGBB with alpha masked off; e.g. opaque red, ARGB 0xFFFF0000, gives 0xFF0000.
    /// </summary>
    public int GetPixel(int x, int y)
    {
      TestGraphics();
      if(!buffered) throw new Exception("GetPixel can only be used with a buffered drawing.");
      return (bitmap.GetPixel(x,y).ToArgb() & 0xffffff);
    }

    /// <summary>
    /// Each component is masked to its low byte, so 256 becomes 0 and -1 becomes 255, and the
    /// colour is opaque.
    /// </summary>
    public void LineRGB(int r, int g, int b) 
    {
      linePen.Color = Color.FromArgb(r & 0xff, g & 0xff, b & 0xff);
    }

    /// <summary>
    /// The int packs alpha in the top byte, followed by red, green and blue.
    /// </summary>
    public void LineARGB(int argb)
    {
      linePen.Color = Color.FromArgb(argb);
    }

    /// <summary>
    /// Keeps the current red, green and blue, replaces only alpha and returns the old alpha.
    /// </summary>
    public int LineAlpha(int alpha)
    {
      int a = linePen.Color.A;
      linePen.Color = Color.FromArgb(alpha & 0xff, linePen.Color);
      return a;
    }

    /// <summary>
    /// Returns the old width; the invalidation margins use the integer part of the new width.
    /// </summary>
    public float LineWidth(float width)
    {
      float w = linePen.Width;
      linePen.Width = width;
      return w;
    }

    /// <summary>
    /// The int is cast straight to DashStyle, and to LineCap in the two cap setters below, each
    /// returning the previous value as an int.
    /// </summary>
    public int LineDashStyle(int style)
    {
      int s = (int)linePen.DashStyle;
      linePen.DashStyle = (DashStyle)style;
      return s;
    }

    public int LineStartCap(int style)
    {
      int s = (int)linePen.StartCap;
      linePen.StartCap = (LineCap)style;
      return s;
    }

    public int LineEndCap(int style)
    {
      int s = (int)linePen.EndCap;
      linePen.EndCap = (LineCap)style;
      return s;
    }

    /// <summary>
    /// Uses the same masking as LineRGB, for the brush used by fills and FillDrawing.
    /// </summary>
    public void FillRGB(int r, int g, int b) 
    {
      fillBrush.Color = Color.FromArgb(r & 0xff, g & 0xff, b & 0xff);
    }

    public void FillARGB(int argb)
    {
      fillBrush.Color = Color.FromArgb(argb);
    }

    /// <summary>
    /// Sets the colour for DrawString text only.
    /// </summary>
    public void StringRGB(int r, int g, int b) 
    {
      stringBrush.Color = Color.FromArgb(r & 0xff, g & 0xff, b & 0xff);
    }

    public void StringARGB(int argb)
    {
      stringBrush.Color = Color.FromArgb(argb);
    }

    /// <summary>
    /// Only a different size marks the font for rebuilding; returns the old size.
    /// </summary>
    public float StringFontSize(float size)
    {
      float s = fontSize;
      if(fontSize != size)
      {
        fontSize = size;
        fontChanged = true; 
      }
      return s;
    }

    public void StringFontName(string name)
    {
      if(fontName != name)
      { 
        fontName = name; 
        fontChanged = true;
      }
    }

    /// <summary>
    /// Combines the four flags into one FontStyle, where all false gives Regular, and marks the
    /// font only if the result differs.
    /// </summary>
    public void StringFontStyle(bool bold, bool italic, bool underline, bool strikeout)
    {
      FontStyle s = FontStyle.Regular;
      if (bold)      s = s | FontStyle.Bold;
      if (italic)    s = s | FontStyle.Italic;
      if (underline) s = s | FontStyle.Underline;
      if (strikeout) s = s | FontStyle.Strikeout;
      if (s != fontstyle)
      { 
        fontstyle = s; 
        fontChanged = true; 
      }
    }

    /// <summary>
    /// Copies only the font's name, style and size, so the next text call builds its own Font and
    /// the given one stays with its owner.
    /// </summary>
    internal void SetFont(Font font)
    {
      fontName = font.Name;
      fontstyle = font.Style;
      fontSize  = font.Size;
      fontChanged = true;
    }

    public void SetFont(Control ctrl)
    {
      SetFont(ctrl.Font);
    }

    /// <summary>
    /// Returns the line spacing of the current font at the Graphics' resolution, building a pending
    /// font first.
    /// </summary>
    public float GetFontHeight()
    {
      TestGraphics();
      if(fontChanged)
      {
        if (font != null) font.Dispose();
        font = new Font(fontName, fontSize, fontstyle);
        fontChanged = false;
      }
      return font.GetHeight(graphics);
    }

    /// <summary>
    /// A zero width or height returns DrawString to point layout.
    /// </summary>
    public void StringDimensions(float width, float height)
    {
      stringWidth  = width; 
      stringHeight = height;
    }
 
    /// <summary>
    /// Measures with the same font and stringFormat that DrawString uses in point layout, so the
    /// size matches the area DrawString invalidates there.
    /// </summary>
    public void MeasureString(string s, float x, float y, out float width, out float height)
    {
      width = 0;
      height = 0;
      TestGraphics();
      if(fontChanged) 
      {
        if (font != null) font.Dispose();
        font = new Font(fontName, fontSize, fontstyle);
        fontChanged = false;
      }
      SizeF size = graphics.MeasureString(s, font, new PointF(x,y), stringFormat);
      width  = size.Width;
      height = size.Height;
    }

    /// <summary>
    /// Option names match case-insensitively; reset replaces the format with a new default one, and
    /// an unknown name shows a message box and changes nothing.
    /// </summary>
    public void StringFormat(string format, int val)
    {
      string fmt = format.ToLower();
      if (fmt == "reset")
      { 
        stringFormat.Dispose(); 
        stringFormat = new System.Drawing.StringFormat();
      }
      else if (fmt == "alignment")       stringFormat.Alignment = (StringAlignment)val;
      else if (fmt == "formatflags")     stringFormat.FormatFlags = (StringFormatFlags)val;
      else if (fmt == "linealignment")   stringFormat.LineAlignment = (StringAlignment)val;
      else if (fmt == "trimming")        stringFormat.Trimming = (StringTrimming)val;
      else                               ErrorMessage("The first argument in SetStringFormat was not recognised.");
    }

    /// <summary>
    /// Each of these three setters returns the previous value; the setting lives on the current
    /// Graphics, so a new one made by LoadDrawing starts from defaults.
    /// </summary>
    public int GraphicsCompositingMode(int val)
    {
      TestGraphics();
      int oldVal = (int)graphics.CompositingMode;
      graphics.CompositingMode = (CompositingMode)val;
      return oldVal;
    }

    public int GraphicsCompositingQuality(int val)
    {
      TestGraphics();
      int oldVal = (int)graphics.CompositingQuality;
      graphics.CompositingQuality = (CompositingQuality)val;
      return oldVal;
    }

    public int GraphicsInterpolationMode(int val)
    {
      TestGraphics();
      int oldVal = (int)graphics.InterpolationMode;
      graphics.InterpolationMode = (InterpolationMode)val;
      return oldVal;
    }

    /// <summary>
    /// Only changes the flag; it neither creates nor drops the bitmap, Graphics or panel that the
    /// constructors set up.
    /// </summary>
    public bool Buffered 
    {
      get { return buffered; }
      set { buffered = value; }
    }

  } //--- end class Drawing ---//
}
