using System;
using System.Linq;
using System.Runtime.InteropServices;
using Quabeto.Fortran;
using Quabeto.VisualClearWin;
using TestForms;
using Xunit;

namespace Quabeto.Tests
{
	public unsafe class ValueControlsTests
	{
		static Dialog Open(out ValueControlsForm f)
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.ValueControlsForm");
			f = (ValueControlsForm)dlg.GetForm(); return dlg;
		}
		static byte* Ansi(string s) { return (byte*)Marshal.StringToHGlobalAnsi(s); }
		static int[] Ints(int* p, int n) { int[] a = new int[n]; Marshal.Copy((IntPtr)p, a, 0, n); return a; }
		static void Set(int* p, params int[] a) { Marshal.Copy(a, 0, (IntPtr)p, a.Length); }
		static void Put(byte* t, string s) { Marshal.Copy(System.Text.Encoding.ASCII.GetBytes(s), 0, (IntPtr)t, s.Length); }

		[Fact]
		public void IntDoubleAndTextLinksGoBothWays()
		{
			Dialog dlg = Open(out ValueControlsForm f);
			int* v = stackalloc int[6]; double* d = stackalloc double[1]; byte* t = Ansi("c   ");
			Set(v, 3, 1, 2, 1, 0, 4); d[0] = 1.5;
			Dialog.LinkText(ref dlg, Ansi("Combo"), t, 4);
			string[] names = { "Int_Box", "Chk_Box", "Combo", "List1", "View1", "Dec_UpDown" };
			for (int i = 0; i < 6; i++) dlg.LinkInteger(names[i], v + i);
			dlg.LinkDouble("Dbl_Box", d);
			dlg.Show();
			Assert.Equal(new object[] { "3", true, 2, 1, 0, 4m, "1.5" }, new object[] { f.Int_Box.Text, f.Chk_Box.Checked, f.Combo.SelectedIndex, f.List1.SelectedIndex, f.View1.SelectedIndices[0], f.Dec_UpDown.Value, f.Dbl_Box.Text });

			// Typed or picked in the controls
			f.Int_Box.Text = "42"; f.Chk_Box.Checked = false; f.Combo.SelectedIndex = 0; f.List1.SelectedIndex = 2;
			f.View1.Items[1].Selected = true; f.Dec_UpDown.Value = 9; f.Dbl_Box.Text = "-2.25";
			Assert.Equal(new[] { 42, 0, 0, 2, 1, 9 }, Ints(v, 6));
			Assert.Equal(-2.25, d[0]);
			Assert.Equal("a   ", Marshal.PtrToStringAnsi((IntPtr)t, 4));

			// The variables change, then Refresh
			Put(t, "zz");
			Dialog.RefreshText(ref dlg, t);
			Assert.Equal("zz", f.Combo.Text);
			Set(v, 7, 1, 1, 0, -1, 3); d[0] = 0.5;
			for (int i = 0; i < 6; i++) dlg.RefreshInteger(v + i);
			dlg.RefreshDouble(d);
			Assert.Equal(new object[] { 7, true, 1, 0, -1, 3m, 0.5 }, new object[] { f.Int_Box.Value, f.Chk_Box.Checked, f.Combo.SelectedIndex, f.List1.SelectedIndex, f.View1.SelectedIndices.Count - 1, f.Dec_UpDown.Value, f.Dbl_Box.Value });

			// A callback changes them: RefreshAll follows
			RTLibrary1.Register(401, () => { Set(v, 8, 0, 1, 1, 1, 5); d[0] = 6.5; Put(t, "x   "); return 0; });
			dlg.OnClick("Go_Button", 401);
			f.Go_Button.PerformClick();
			Assert.Equal(new object[] { 8, false, "x", 1, 1, 5m, 6.5 }, new object[] { f.Int_Box.Value, f.Chk_Box.Checked, f.Combo.Text, f.List1.SelectedIndex, f.View1.SelectedIndices[0], f.Dec_UpDown.Value, f.Dbl_Box.Value });
			dlg.CloseDialog();
		}
	}
}
