/*
 * Tests a Drawing bound to a panel: pen, fill and text colours, images loaded, scrolled and saved,
 * unbuffered painting, mouse selection, copy and paste of a selected area, resources from a
 * calling assembly, and printing. Px reads the drawing's own bitmap, while Screen paints the
 * control into a bitmap to see what the user sees. Mouse and Drag raise the protected mouse
 * handlers, and Answer fills in the next file dialog from a timer.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Quabeto.Fortran;
using Quabeto.VisualClearWin;
using Xunit;

namespace Quabeto.Tests
{
	public class DrawingTests
	{
		/// <summary>
		/// RGB values with alpha dropped; Green is 0x80 in the green byte, the value of
		/// Color.Green.
		/// </summary>
		const int White = 0xffffff, Red = 0xff0000, Green = 0x008000, Blue = 0x0000ff;

		static Dialog Open()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.DrawingForm");
			// DoEvents lets the form finish its first layout and paint before pixels are read.
			dlg.Show(); Application.DoEvents();
			return dlg;
		}

		/// <summary>
		/// Takes xy in pairs: Px(d, 10, 20, 30, 40) reads the points 10,20 and 30,40.
		/// </summary>
		static int[] Px(Drawing d, params int[] xy) { return Enumerable.Range(0, xy.Length / 2).Select(i => d.GetPixel(xy[2 * i], xy[2 * i + 1])).ToArray(); }

		/// <summary>The panel as it is painted on the screen (Mono paints the client area at the bitmap origin).</summary>
		static int[] Screen(Control c, params int[] xy)
		{
			Application.DoEvents();
			Bitmap b = new Bitmap(c.Width, c.Height); c.DrawToBitmap(b, new Rectangle(Point.Empty, c.Size));
			// Alpha is masked off so results compare with the RGB constants.
			return Enumerable.Range(0, xy.Length / 2).Select(i => b.GetPixel(xy[2 * i], xy[2 * i + 1]).ToArgb() & 0xffffff).ToArray();
		}

		static void Mouse(Control c, string ev, MouseButtons button, int x, int y)
		{
			typeof(Control).GetMethod("OnMouse" + ev, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
		}

		static void Drag(Control c, int x1, int y1, int x2, int y2)
		{
			// A drag is a left-button press, one move to the end point and a release there.
			Mouse(c, "Down", MouseButtons.Left, x1, y1); Mouse(c, "Move", MouseButtons.Left, x2, y2); Mouse(c, "Up", MouseButtons.Left, x2, y2);
		}

		/// <summary>Answers the next file dialog with the file name, as a user would.</summary>
		static void Answer(string file)
		{
			Timer t = new Timer { Interval = 200 };
			t.Tick += (s, e) =>
			{
				// Answers the newest form at the first tick, so the file dialog must be open by
				// then: every editable combo box gets the name, then the first Save or Open button
				// is clicked.
				t.Stop(); Form f = Application.OpenForms[Application.OpenForms.Count - 1];
				foreach (ComboBox c in All(f).OfType<ComboBox>().Where(c => c.DropDownStyle != ComboBoxStyle.DropDownList)) c.Text = file;
				All(f).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
			};
			t.Start();
		}
		/// <summary>
		/// Flattens the control tree, each control before its children.
		/// </summary>
		static Control[] All(Control c) { return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k))).ToArray(); }

		[Fact]
		public unsafe void DrawingCallsDrawInTheColoursWidthsAndFontsSet()
		{
			Dialog dlg = Open(); Drawing d = dlg.GetDrawing("Draw_Panel"); Control p = dlg.GetControl("Draw_Panel");
			d.LineRGB(255, 0, 0); d.LineWidth(5); d.DrawLine(10, 10, 110, 10);
			d.LineRGB(0, 128, 0); d.LineWidth(1); d.DrawRectangle(10, 20, 50, 30);
			d.FillRGB(0, 0, 255); d.FillEllipse(70, 20, 40, 40);
			d.LineWidth(3); d.DrawCurve(new[] { new Point(120, 20), new Point(150, 50), new Point(180, 20) });
			d.FillPolygon(new[] { new Point(120, 60), new Point(180, 60), new Point(150, 100) });
			d.SetPixel(190, 140, 1, 2, 3);
			// The 5-wide line at y 10 covers y 8 and 12 but not 14; the rectangle edge at x 10 is
			// green, its inside white; the ellipse centre 90,40 is blue; the curve passes 150,50;
			// the triangle covers 150,70; SetPixel wrote 1,2,3.
			Assert.Equal(new[] { Red, Red, White, Green, White, Blue, Green, Blue, 0x010203 },
				Px(d, 60, 8, 60, 12, 60, 14, 10, 35, 35, 35, 90, 40, 150, 50, 150, 70, 190, 140));
			Assert.Equal(new[] { Red, Green, Blue }, Screen(p, 60, 10, 10, 35, 90, 40));
			d.StringRGB(255, 0, 255); d.StringFontSize(20); d.StringFontStyle(true, false, false, false); d.DrawString("W", 10, 60);
			float w, h; d.MeasureString("W", 10, 60, out w, out h);
			// Every magenta pixel must lie inside the measured box from 10,60, and the count
			// checks the size and weight.
			int n = 0; for (int x = 0; x < 200 - 2; x++) for (int y = 55; y < 148; y++) if (d.GetPixel(x, y) == 0xff00ff) { n++; Assert.True(x >= 10 && x < 10 + w && y >= 60 && y < 60 + h); }
			Assert.InRange(n, 150, 1000); // a 20pt bold W: regular gives about 100, 8.25pt about 20
			int dw, dh; dlg.GetDrawingSize("Draw_Panel", &dw, &dh);
			Assert.Equal(new[] { 197, 147 }, new[] { dw, dh });
			dlg.CloseDialog();
		}

		[Fact]
		public void ShowKeepsTheDrawingAndResetDrawingGivesAFreshOne()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.DrawingForm"); Drawing d = dlg.GetDrawing("Draw_Panel");
			d.FillRGB(0, 0, 255); d.FillRectangle(0, 0, 50, 50);
			dlg.Show(); // loading the form keeps what was drawn before
			// The fresh drawing's fill colour starts at black, 0, not the blue set on the old one.
			Assert.Equal(new[] { Blue }, Screen(dlg.GetControl("Draw_Panel"), 10, 10));
			Drawing r = dlg.ResetDrawing("Draw_Panel");
			Assert.NotSame(d, r); Assert.Same(r, dlg.GetDrawing("Draw_Panel"));
			Assert.Equal(new[] { White }, Screen(dlg.GetControl("Draw_Panel"), 10, 10));
			r.FillRectangle(0, 0, 50, 50);
			Assert.Equal(new[] { 0 }, Px(r, 10, 10));
			dlg.CloseDialog();
		}

		[Fact]
		public void LoadImageSizesTheDrawingScrollsItAndSaveImageWritesIt()
		{
			Dialog dlg = Open(); Drawing d = dlg.GetDrawing("Draw_Panel"); Control p = dlg.GetControl("Draw_Panel");
			string f = Path.GetTempFileName() + ".png", g = Path.GetTempFileName() + ".png";
			Bitmap img = new Bitmap(300, 100);
			using (Graphics gr = Graphics.FromImage(img)) { gr.Clear(Color.Red); gr.FillRectangle(Brushes.Blue, 250, 0, 50, 100); }
			img.Save(f);
			dlg.LoadImage("Draw_Panel", f);
			// The 300 by 100 image, red with blue from x 250, is wider than the panel, so a
			// horizontal scroll bar shows.
			Assert.Equal(new[] { Red, Blue }, Px(d, 10, 10, 260, 10));
			HScrollBar bar = p.Controls.OfType<HScrollBar>().Single(); Assert.True(bar.Visible);
			// Setting Value raises no event, so OnScroll is raised by reflection as a user's
			// scroll would.
			bar.Value = 100; typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, 100) });
			Assert.Equal(100, d.GetDrawingData("ScrollX"));
			// Scrolled by 100, panel x 140 shows image x 240 (red) and 160 shows 260 (blue).
			Assert.Equal(new[] { Red, Blue }, Screen(p, 140, 10, 160, 10));
			// SaveImage writes the whole drawing at the loaded size, not only the part in view.
			dlg.SaveImage("Draw_Panel", g);
			Bitmap s = new Bitmap(g);
			Assert.Equal(new[] { 300, 100, Red, Blue }, new[] { s.Width, s.Height, s.GetPixel(10, 10).ToArgb() & White, s.GetPixel(260, 10).ToArgb() & White });
			dlg.CloseDialog();
		}

		[Fact]
		public void AnUnbufferedPanelDrawsOnlyInPaintAndLoadImageBuffersItAgain()
		{
			Dialog dlg = Open(); Drawing d = dlg.GetDrawing("Draw_Panel");
			// Unbuffered, the drawing is drawn only by Paint routine 611; outside it drawing and
			// saving throw.
			d.Buffered = false;
			RTLibrary1.Register(611, () => { Drawing pd = dlg.GetDrawing("Draw_Panel"); pd.FillRGB(0, 0, 255); pd.FillRectangle(0, 0, 30, 30); return 0; });
			dlg.OnEvent("Draw_Panel", "Paint", 611);
			Assert.Equal(new[] { Blue, White }, Screen(dlg.GetControl("Draw_Panel"), 10, 10, 40, 40));
			Assert.Throws<Exception>(() => d.FillRectangle(0, 0, 5, 5));
			Assert.Throws<Exception>(() => dlg.SaveImage("Draw_Panel", Path.GetTempFileName()));
			string f = Path.GetTempFileName() + ".png"; new Bitmap(5, 5).Save(f);
			// LoadImage makes the drawing buffered again, with LastError 0.
			dlg.LoadImage("Draw_Panel", f); // buffered again
			Assert.Equal(0, Dialog.LastError());
			dlg.CloseDialog();
		}

		[Fact]
		public void ADragWithTheSelectionButtonSetsTheStartAndShowsTheSelection()
		{
			Dialog dlg = Open(); Control p = dlg.GetControl("Draw_Panel");
			dlg.SetProperty("Draw_Panel", "PanelSelection", (int)Selection.FilledRectangle);
			dlg.SetProperty("Draw_Panel", "PanelSelectionColour", Color.Red.ToArgb());
			// While the left button drags from 20,30 to 60,70 a red filled rectangle shows; on
			// release it goes and #MouseStartX and Y hold the press point.
			Mouse(p, "Down", MouseButtons.Left, 20, 30); Mouse(p, "Move", MouseButtons.Left, 60, 70);
			Assert.Equal(new[] { Red, White }, Screen(p, 40, 50, 70, 80));
			Mouse(p, "Up", MouseButtons.Left, 60, 70);
			Assert.Equal(new[] { White }, Screen(p, 40, 50));
			Assert.Equal(new[] { 20, 30 }, new[] { dlg.GetIntegerData("#MouseStartX"), dlg.GetIntegerData("#MouseStartY") });
			// With Right as the selection button, a left drag keeps the old start and a right
			// press at 7,8 sets it.
			dlg.SetProperty("Draw_Panel", "PanelSelectionButton", (int)MouseButtons.Right);
			Drag(p, 1, 2, 3, 4);
			Assert.Equal(20, dlg.GetIntegerData("#MouseStartX"));
			Mouse(p, "Down", MouseButtons.Right, 7, 8); Mouse(p, "Up", MouseButtons.Right, 9, 9);
			Assert.Equal(new[] { 7, 8 }, new[] { dlg.GetIntegerData("#MouseStartX"), dlg.GetIntegerData("#MouseStartY") });
			dlg.CloseDialog();
		}

		[Fact]
		public void GraphicsSelectionShowsCopiesCutsDeletesSelectsAllAndPastes()
		{
			Dialog dlg = Open(); Drawing d = dlg.GetDrawing("Draw_Panel"); Control p = dlg.GetControl("Draw_Panel");
			d.FillRGB(0, 0, 255); d.FillRectangle(0, 0, 60, 60);
			// With nothing copied there is no bitmap to paste, and no selection.
			Clipboard.Clear();
			Assert.False(Dialog.ClipboardGetDataPresent("Bitmap"));
			dlg.GraphicsSelection("Draw_Panel", "Paste");
			// With nothing copied, Paste adds no selection and the panel keeps its two controls.
			Assert.Equal(2, p.Controls.Count);
			// The drag includes both end points, so 10 to 30 gives a 21 by 21 selection.
			Drag(p, 10, 10, 30, 30); dlg.GraphicsSelection("Draw_Panel", "Show");
			Assert.Equal(new Rectangle(10, 10, 21, 21), p.Controls.Cast<Control>().Single(c => c.GetType().Name == "SelectPanel").Bounds);
			dlg.GraphicsSelection("Draw_Panel", "Copy");
			// Copy keeps the drawing and the selection; Cut whitens the area and drops the
			// selection; SelectAll shows one again; Paste brings the blue back at 20,20 while
			// 40,40 stays white.
			Assert.Equal(new[] { Blue }, Px(d, 20, 20)); Assert.Equal(3, p.Controls.Count);
			dlg.GraphicsSelection("Draw_Panel", "Cut");
			Assert.Equal(new[] { White, Blue }, Px(d, 20, 20, 40, 40)); Assert.Equal(2, p.Controls.Count);
			dlg.GraphicsSelection("Draw_Panel", "SelectAll");
			Assert.Equal(new[] { White }, Px(d, 40, 40)); Assert.Equal(3, p.Controls.Count);
			dlg.GraphicsSelection("Draw_Panel", "Paste");
			Assert.Equal(new[] { White, Blue }, Px(d, 20, 20, 40, 40));
			dlg.GraphicsSelection("Draw_Panel", "Hide");
			// Delete whitens the 35 to 45 selection, so 40,40 turns white while 50,50 stays blue.
			Drag(p, 35, 35, 45, 45); dlg.GraphicsSelection("Draw_Panel", "Show"); dlg.GraphicsSelection("Draw_Panel", "Delete");
			Assert.Equal(new[] { White, Blue }, Px(d, 40, 40, 50, 50)); Assert.Equal(2, p.Controls.Count);
			dlg.CloseDialog();
		}

		[Fact]
		public void GraphicsSelectionCopiesToAndPastesFromAFile()
		{
			Dialog dlg = Open(); Drawing d = dlg.GetDrawing("Draw_Panel"); Control p = dlg.GetControl("Draw_Panel");
			string f = Path.GetTempFileName() + ".png";
			d.FillRGB(0, 0, 255); d.FillRectangle(0, 0, 30, 30);
			Drag(p, 20, 20, 39, 39); dlg.GraphicsSelection("Draw_Panel", "Show");
			Answer(f); dlg.GraphicsSelection("Draw_Panel", "CopyTo");
			Bitmap s = new Bitmap(f);
			// The selection 20 to 39 is 20 by 20 over the corner of the blue 0 to 29 square, so
			// the file is blue at 5,5 and white at 15,15; after ClearDrawing the pasted file shows
			// the same pixels in the drawing.
			Assert.Equal(new[] { 20, 20, Blue, White }, new[] { s.Width, s.Height, s.GetPixel(5, 5).ToArgb() & White, s.GetPixel(15, 15).ToArgb() & White });
			d.ClearDrawing();
			Answer(f); dlg.GraphicsSelection("Draw_Panel", "PasteFrom");
			dlg.GraphicsSelection("Draw_Panel", "Hide");
			Assert.Equal(new[] { Blue, White }, Px(d, 5, 5, 15, 15));
			dlg.CloseDialog();
		}

		[Fact]
		public void DrawResourceDrawsAnImageOfTheCallingAssemblyAndNothingForAnUnknownName()
		{
			Dialog dlg = Open(); Drawing d = dlg.GetDrawing("Draw_Panel");
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()); Directory.CreateDirectory(dir);
			Bitmap img = new Bitmap(8, 8); using (Graphics g = Graphics.FromImage(img)) g.Clear(Color.Blue);
			using (ResourceWriter w = new ResourceWriter(Path.Combine(dir, "Images.resources"))) w.AddResource("Square", img);
			// Compiles a small assembly embedding an 8 by 8 blue Square resource, so DrawResource
			// is called from an assembly holding it; NoInlining keeps Draw a stack frame of its
			// own.
			CompilerParameters cp = new CompilerParameters(new[] { typeof(Drawing).Assembly.Location, "System.Drawing.dll" }, Path.Combine(dir, "Caller.dll"));
			cp.EmbeddedResources.Add(Path.Combine(dir, "Images.resources"));
			CompilerResults cr = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(cp,
				"public static class Caller { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]" +
				" public static void Draw(Quabeto.VisualClearWin.Drawing d, string n, int x) { d.DrawResource(n, x, 10); } }");
			MethodInfo draw = Assembly.LoadFrom(cp.OutputAssembly).GetType("Caller").GetMethod("Draw");
			Rectangle shown = Rectangle.Empty;
			dlg.GetControl("Draw_Panel").Invalidated += (s, e) => shown = e.InvalidRect;
			draw.Invoke(null, new object[] { d, "Square", 10 });
			// Drawing at 10,10 invalidates exactly the 8 by 8 image; the unknown name draws
			// nothing, so 32,12 and the pixels just outside the square stay white.
			Assert.Equal(new Rectangle(10, 10, 8, 8), shown);
			draw.Invoke(null, new object[] { d, "Nowhere", 30 });
			Assert.Equal(new[] { White, Blue, Blue, White, White }, Px(d, 9, 12, 10, 12, 17, 17, 18, 12, 32, 12));
			dlg.CloseDialog();
		}

		[Fact]
		public void PrintDrawingPrintsTheBitmapAtTheMarginsFromAPrintCallback()
		{
			Dialog dlg = Open(); Drawing d = dlg.GetDrawing("Draw_Panel");
			d.FillRGB(0, 0, 255); d.FillRectangle(0, 0, 10, 10);
			// The page is filled first, then the drawing printed on it.
			RTLibrary1.Register(621, () => { Drawing pd = Dialog.GetDrawing(); pd.FillRGB(255, 0, 0); pd.FillDrawing(); dlg.PrintDrawing("Draw_Panel"); return 0; });
			dlg.OnPrintPage("Print_Document", 621);
			Bitmap page = new Bitmap(300, 300);
			PrintPageEventArgs e = new PrintPageEventArgs(Graphics.FromImage(page), new Rectangle(40, 50, 200, 200), new Rectangle(0, 0, 300, 300), null);
			// Set true first, so the false afterwards shows the page handler cleared it.
			e.HasMorePages = true;
			// OnPrintPage is protected, so reflection raises it on the form's Print_Document with
			// a 300 by 300 page and margins starting at 40,50.
			typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(((TestForms.DrawingForm)dlg.GetControl("Draw_Panel").FindForm()).Print_Document, new object[] { e });
			Assert.Equal(new[] { Red, Blue, Blue, White }, new[] { 39, 40, 49, 50 }.Select(x => page.GetPixel(x, x + 10).ToArgb() & White).ToArray());
			Assert.False(e.HasMorePages);
			dlg.CloseDialog();
		}
	}
}
