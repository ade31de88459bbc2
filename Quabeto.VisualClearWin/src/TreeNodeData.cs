/*
 * Pairs an index, -1 until set, with any data object.
 */
using System;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	internal class TreeNodeData
	{
		internal int Index = -1;
		internal object Data = null;

		public TreeNodeData()
		{
		}
	}
}
