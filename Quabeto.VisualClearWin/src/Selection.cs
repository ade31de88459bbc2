/*
 * Declares the Pivot resize modes and the Selection drawing styles.
 */
using System.Windows.Forms;
using mshtml;

namespace Quabeto.VisualClearWin
{
    public enum Pivot
    {
        None, Full, Horizontal, Vertical
    }
    public enum Selection
    {
        None, Line, DashedFrame, ThickFrame, FilledRectangle
    }
}
