/*
 * Declares the user32 calls for stepping to a window's child or last sibling, reading a window's
 * class name as ANSI text into a caller-sized buffer, and testing visibility, with the constants
 * these need.
 */
namespace Quabeto.VisualClearWin
{
	using System;
	using System.Runtime.InteropServices;
	using System.Text;

	internal class UnManagedMethods
	{
		internal enum GetWindows : uint
		{
			GW_HWNDLAST = 1,
			GW_CHILD = 5
		}

		internal enum SBType
		{
			SB_THUMBPOSITION = 4
		}

		[DllImport("user32.dll")]
		internal static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

		[DllImport("user32.dll", CharSet = CharSet.Ansi)]
		internal static extern int GetClassName(IntPtr hWnd, StringBuilder sb, int max);

		[DllImport("user32.dll")]
		internal static extern bool IsWindowVisible(IntPtr hWnd);
	}
}
