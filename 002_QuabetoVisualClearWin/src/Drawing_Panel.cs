namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class Drawing_Panel : Panel
	{
		internal SelectPanel selectPanel = null;
		internal static Point start;
		internal static Point end;
		internal HScrollBar hScrollBar = null;
		internal VScrollBar vScrollBar = null;
		internal MouseButtons mouseButtons = MouseButtons.Left;
		internal Color selectionColor = Color.Black;
		public Drawing Drawing { get { throw new NotImplementedException(); } }
		public Size BitmapSize { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public Selection Selection { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public Pivot Pivoting { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		internal void LoadControl(bool reload) { throw new NotImplementedException(); }
		internal void ResetDrawing() { throw new NotImplementedException(); }
		internal void RemoveSelectPanel() { throw new NotImplementedException(); }
	}
}
