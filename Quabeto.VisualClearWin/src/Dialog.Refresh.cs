/*
 * Pushes native variables back into their linked controls and records the margins that pivoted
 * controls keep to their parent. RefreshAll walks cList, picks each control's case by its runtime
 * type name, and skips controls whose autoRefresh is off. Text links go through
 * RefreshControlText, which copies Length bytes into a string.
 */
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
		/// Brings every control that was linked with refresh on up to date from its variable.
		/// Each control is written only when its value differs, so nothing fires needlessly.
		/// </summary>
		private unsafe void RefreshAll()
		{
			// Matching on GetType().Name means a class derived from one of these controls finds no
			// case and is never refreshed.
			foreach (Control c in cList)
				switch (c.GetType().Name)
				{
					case "Int32_Box": Int32_Box ib = (Int32_Box)c; if (ib.autoRefresh && ib.Value != *ib.pValue) ib.Value = *ib.pValue; break;
					case "Double_Box": Double_Box db = (Double_Box)c; if (db.autoRefresh && db.Value != *db.pValue) db.Value = *db.pValue; break;
					case "Check_Box": Check_Box cb = (Check_Box)c; if (cb.autoRefresh && cb.Checked != (*cb.pValue != 0)) cb.Checked = *cb.pValue != 0; break;
					case "Radio_Button": Radio_Button rb = (Radio_Button)c; if (rb.autoRefresh && rb.Checked != (*rb.pValue != 0)) rb.Checked = *rb.pValue != 0; break;
					// Track_Bar, Tab_Control, Tree_View, Combo_Box and List_Box are written
					// through their Val setters; Combo_Box's Val, for one, turns an out-of-range
					// index into no selection.
					case "Track_Bar": Track_Bar tb = (Track_Bar)c; if (tb.autoRefresh && tb.Value != *tb.pValue) tb.Val = *tb.pValue; break;
					case "Tab_Control": Tab_Control tc = (Tab_Control)c; if (tc.autoRefresh && tc.SelectedIndex != *tc.pValue) tc.Val = *tc.pValue; break;
					case "Tree_View": Tree_View tv = (Tree_View)c; if (tv.autoRefresh && tv.Val != *tv.pValue) tv.Val = *tv.pValue; break;
					case "Color_Picker": Color_Picker cp = (Color_Picker)c; if (cp.autoRefresh && cp.Value != *cp.pValue) cp.Value = *cp.pValue; break;
					case "Double_UpDown": Double_UpDown du = (Double_UpDown)c; if (du.autoRefresh && du.Value != *du.pValue) du.Value = *du.pValue; break;
					case "Decimal_UpDown":
						Decimal_UpDown dx = (Decimal_UpDown)c;
						if (!dx.autoRefresh) break;
						// The int link is applied first and the double link second, so when both
						// are set and disagree, the double's value is the one left in the control.
						if (dx.pIntValue != null && dx.Value != *dx.pIntValue) dx.Value = *dx.pIntValue;
						if (dx.pValue != null && dx.Value != (decimal)*dx.pValue) dx.Value = (decimal)*dx.pValue;
						break;
					case "Combo_Box":
						Combo_Box cbb = (Combo_Box)c;
						if (cbb.autoRefresh && cbb.pValue != null && cbb.SelectedIndex != *cbb.pValue) cbb.Val = *cbb.pValue;
						if (cbb.autoRefreshText && cbb.pText != null) RefreshControlText(cbb, cbb.pText, cbb.Length);
						break;
					case "List_Box":
						List_Box lb = (List_Box)c;
						if (!lb.autoRefresh) break;
						// Multi-selection list boxes, checked list boxes and multi-select list
						// views go through SetArray(null) every time, with no comparison first.
						if (lb.SelectionMode == SelectionMode.One) { if (lb.SelectedIndex != *lb.pValue) lb.Val = *lb.pValue; }
						else lb.SetArray(null);
						break;
					case "CheckedList_Box": CheckedList_Box cl = (CheckedList_Box)c; if (cl.autoRefresh) cl.SetArray(null); break;
					case "List_View":
						List_View lv = (List_View)c;
						if (!lv.autoRefresh) break;
						if (lv.MultiSelect) lv.SetArray(null);
						else if (lv.Val != *lv.pValue) lv.Val = *lv.pValue;
						break;
					case "Text_Box": Text_Box t = (Text_Box)c; if (t.autoRefresh) RefreshControlText(t, t.pValue, t.Length); break;
					case "RichText_Box": RichText_Box rt = (RichText_Box)c; if (rt.autoRefresh) RefreshControlText(rt, rt.pValue, rt.Length); break;
					// A Property_Grid has no autoRefresh test here and is always refreshed.
					case "Property_Grid": ((Property_Grid)c).RefreshAll(); break;
				}
		}

		private unsafe void RefreshControlText(Control c, byte* pVal, int length)
		{
			string s = CopyString(pVal, length);
			if (c.Text != s) c.Text = s;
		}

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
				// Margins are measured once, from the parent's size at construction: a parent 360
				// wide and a control whose Right is 348 give rightMargin 12. c.Parent must already
				// be set.
				rightMargin = c.Parent.Width - c.Right;
				bottomMargin = c.Parent.Height - c.Bottom;
			}
		}
	}
}
