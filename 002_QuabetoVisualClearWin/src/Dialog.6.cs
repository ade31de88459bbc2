namespace Quabeto.VisualClearWin
{
	using System.Windows.Forms;

	public partial class Dialog
	{
		private static string callingFunction = null;
		internal static int VCWerror = 0;
		private static bool FormInvoke = false;
		private static Dialog mdiChild = null;

		/// <summary>
		/// A pivoted control, with the right and bottom margins that it keeps to its parent's
		/// edges.
		/// </summary>
		internal class PivotData
		{
			internal Control control;
			internal Pivot pivoted;
			internal int rightMargin;
			internal int bottomMargin;

			internal PivotData(Control c, Pivot pivot)
			{
				control = c;
				pivoted = pivot;
				rightMargin = c.Parent.Width - c.Right;
				bottomMargin = c.Parent.Height - c.Bottom;
			}
		}
	}
}
