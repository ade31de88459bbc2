/*
 * A GroupBox that only carries a Pivoting choice, None by default, shown in the designer's Data
 * category; it adds no behaviour of its own.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	[ToolboxBitmap(typeof(GroupBox))]
	public class Group_Box : System.Windows.Forms.GroupBox
	{
		private Pivot pivoted = Pivot.None;

		[Category("Data"), Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized."), DefaultValue(Pivot.None)]
		public Pivot Pivoting
		{
			get { return pivoted; }
			set { pivoted = value; }
		}
	}
}
