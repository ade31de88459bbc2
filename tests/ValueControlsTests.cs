/*
 * Checks Dialog links between ValueControlsForm controls and unmanaged memory: integers, doubles
 * and fixed-width ANSI text reached through raw pointers. The tests check both directions: when a
 * control changes, and when Refresh calls or a registered callback change the memory. Open starts
 * the program and builds a fresh form for each test, which closes its dialog at the end. Other
 * tests cover number ranges, values set before Show, list editing, values persisted across two
 * openings, and controls added at run time.
 */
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
		/// <summary>
		/// Overwrites only the first s.Length bytes, so writing "zz" over "a   " gives "zz  " and
		/// keeps the padding.
		/// </summary>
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
			// Show pushes the memory into the controls. 3 fills Int_Box and 1 checks Chk_Box. 2
			// selects Combo's "c", matching the text link. 1 and 0 select rows in List1 and View1,
			// 4 becomes 4m, and 1.5 appears as text.
			Assert.Equal(new object[] { "3", true, 2, 1, 0, 4m, "1.5" }, new object[] { f.Int_Box.Text, f.Chk_Box.Checked, f.Combo.SelectedIndex, f.List1.SelectedIndex, f.View1.SelectedIndices[0], f.Dec_UpDown.Value, f.Dbl_Box.Text });

			// Typed or picked in the controls
			f.Int_Box.Text = "42"; f.Chk_Box.Checked = false; f.Combo.SelectedIndex = 0; f.List1.SelectedIndex = 2;
			f.View1.Items[1].Selected = true; f.Dec_UpDown.Value = 9; f.Dbl_Box.Text = "-2.25";
			// Each control change writes back at once. Unchecking gives 0, and the text link takes
			// Combo's new item "a", padded with blanks to 4 bytes.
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
			// The -1 for View1 is expected to leave no row selected, so Count - 1 is -1.
			Assert.Equal(new object[] { 7, true, 1, 0, -1, 3m, 0.5 }, new object[] { f.Int_Box.Value, f.Chk_Box.Checked, f.Combo.SelectedIndex, f.List1.SelectedIndex, f.View1.SelectedIndices.Count - 1, f.Dec_UpDown.Value, f.Dbl_Box.Value });

			// A callback changes them: RefreshAll follows
			RTLibrary1.Register(401, () => { Set(v, 8, 0, 1, 1, 1, 5); d[0] = 6.5; Put(t, "x   "); return 0; });
			dlg.OnClick("Go_Button", 401);
			f.Go_Button.PerformClick();
			Assert.Equal(new object[] { 8, false, "x", 1, 1, 5m, 6.5 }, new object[] { f.Int_Box.Value, f.Chk_Box.Checked, f.Combo.Text, f.List1.SelectedIndex, f.View1.SelectedIndices[0], f.Dec_UpDown.Value, f.Dbl_Box.Value });
			dlg.CloseDialog();
		}

		static int[] Picked(ValueControlsForm f)
		{
			// Flattens the three controls into nine 0/1 flags, three per control in the same order
			// as the slices of a.
			return new[] { f.ListN.SelectedIndices, (System.Collections.IList)f.CList.CheckedIndices, f.ViewN.SelectedIndices }
				.SelectMany(c => Enumerable.Range(0, 3).Select(i => c.Contains(i) ? 1 : 0)).ToArray();
		}

		[Fact]
		public void IntArrayLinksGoBothWays()
		{
			Dialog dlg = Open(out ValueControlsForm f);
			int* a = stackalloc int[9]; int* b = stackalloc int[3]; double* d = stackalloc double[1];
			Set(a, 1, 0, 1, 0, 1, 1, 1, 1, 0); d[0] = 2.5;
			string[] names = { "ListN", "CList", "ViewN" };
			for (int i = 0; i < 3; i++) dlg.LinkIntegerArray(names[i], a + 3 * i, true);
			dlg.LinkDouble("Dec_UpDown", d);
			dlg.Show();
			// Single-index links beside the array links
			Set(b, 0, 0, 0);
			dlg.LinkInteger("Int_Box", b); dlg.LinkInteger("List1", b + 1); dlg.LinkInteger("View1", b + 2);
			f.Int_Box.Text = "12"; f.List1.SelectedIndex = 2; f.View1.Items[1].Selected = true;
			Assert.Equal(new[] { 12, 2, 1 }, Ints(b, 3));
			Assert.Equal(Ints(a, 9), Picked(f));
			Assert.Equal(2.5m, f.Dec_UpDown.Value);

			f.ListN.SetSelected(1, true); f.CList.SetItemChecked(0, true); f.ViewN.Items[2].Selected = true; f.Dec_UpDown.Value = 3.5m;
			// The new picks were the only zeros in 1,0,1 0,1,1 1,1,0, so all nine flags become 1.
			Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 }, Ints(a, 9));
			Assert.Equal(3.5, d[0]);

			Set(a, 0, 1, 0, 0, 0, 1, 1, 0, 0);
			for (int i = 0; i < 3; i++) dlg.RefreshIntegerArray(a + 3 * i);
			Assert.Equal(Ints(a, 9), Picked(f));

			RTLibrary1.Register(402, () => { Set(a, 1, 0, 0, 1, 0, 0, 0, 0, 1); return 0; });
			dlg.OnClick("Go_Button", 402);
			f.Go_Button.PerformClick();
			Assert.Equal(new[] { 1, 0, 0, 1, 0, 0, 0, 0, 1 }, Picked(f));

			// SetIntegerArray also writes the linked array; GetIntegerArray reads the control
			for (int i = 0; i < 3; i++)
			{
				Set(b, 0, 1, 1); dlg.SetIntegerArray(names[i], b);
				Set(b, 0, 0, 0); dlg.GetIntegerArray(names[i], b);
				Assert.Equal(new[] { 0, 1, 1 }, Ints(b, 3));
				Assert.Equal(new[] { 0, 1, 1 }, Ints(a + 3 * i, 3));
			}
			dlg.CloseDialog();
		}

		[Fact]
		public void NumberBoxesTakeOnlyNumbersInRange()
		{
			Dialog dlg = Open(out ValueControlsForm f);
			int v = 50; double d = 0.5;
			dlg.SetRange("Int_Box", 0, 100); dlg.SetRange("Dbl_Box", -1.0, 1.0);
			dlg.LinkInteger("Int_Box", &v); dlg.LinkDouble("Dbl_Box", &d);
			dlg.Show();
			// Every one of these texts is expected to be refused: empty, non-numeric, out of
			// range, or, for the integer box, a fraction.
			foreach (string s in new[] { "", "x", "101", "-1", "5.5" }) f.Int_Box.Text = s;
			foreach (string s in new[] { "", "x", "1.5", "-1.01" }) f.Dbl_Box.Text = s;
			Assert.Equal(50, v); Assert.Equal(0.5, d);
			f.Int_Box.Text = "100"; f.Dbl_Box.Text = "-1";
			Assert.Equal(100, v); Assert.Equal(-1, d);
			dlg.SetInteger("Int_Box", 500);
			Assert.Equal(100, dlg.GetInteger("Int_Box"));
			dlg.CloseDialog();
		}

		[Fact]
		public void SetIntegerAndSetCheckedBeforeShowAreReplayed()
		{
			Dialog dlg = Open(out ValueControlsForm f);
			int* v = stackalloc int[2]; Set(v, 0, 0);
			dlg.SetInteger("Int_Box", 5); dlg.SetChecked("Chk_Box", true);
			// Linking sets the controls back from the variables, which are 0
			dlg.LinkInteger("Int_Box", v); dlg.LinkInteger("Chk_Box", v + 1);
			dlg.Show();
			// The earlier SetInteger and SetChecked are expected to be replayed at Show after the
			// links, so 5 and 1 reach v.
			Assert.Equal(new[] { 5, 1 }, Ints(v, 2));
			dlg.CloseDialog();
		}

		[Fact]
		public void ListsInsertRemoveClearAndGetText()
		{
			Dialog dlg = Open(out ValueControlsForm f);
			dlg.Show();
			foreach (string n in new[] { "Combo", "List1", "CList" })
			{
				dlg.Clear(n);
				// Starting empty, "b" appends at 0, "a" goes in front, and "A" is expected at 2,
				// giving a, b, A. Removing index 0 and setting index 1 to "c" then leaves b, c.
				Assert.Equal(0, dlg.Insert(n, "b", -1));
				Assert.Equal(0, dlg.Insert(n, "a", 0));
				Assert.Equal(2, dlg.Insert(n, "A", 9, 1));
				dlg.Remove(n, 0);
				dlg.SetText(n, "c", 1);
				Assert.Equal("b|c", dlg.GetText(n, 0) + "|" + dlg.GetText(n, 1));
			}
			Assert.Equal(1, dlg.Insert("Combo", "C", -1, 0));
			Assert.Equal(0, dlg.Insert("List1", "b", -1, 1));
			Assert.Equal(2, dlg.Insert("List1", "B", -1, 1));
			dlg.Clear("View1");
			dlg.Insert("View1", "r1|s1", -1); dlg.Insert("View1", "r0|s0", 0); dlg.Insert("View1", "r2|s2", 2);
			dlg.Remove("View1", 1);
			// Each row's bar splits into cells. After r1, then r0 at 0 and r2 at 2, removing row 1
			// leaves r0 and r2, and the third argument reads the second cell.
			Assert.Equal("r0 s0 r2 s2", string.Join(" ", dlg.GetText("View1", 0), dlg.GetText("View1", 0, 1), dlg.GetText("View1", 1), dlg.GetText("View1", 1, 1)));
			// A row with fewer cells than columns, and a list view with no columns.
			dlg.Insert("View1", "r3", -1);
			Assert.Equal("", dlg.GetText("View1", 2, 1));
			// Reading a cell the row lacks gives an empty string and is expected to set LastError
			// to 2.
			Assert.Equal(2, Dialog.LastError());
			Assert.Equal(3, dlg.Insert("ViewN", "d", -1));
			Assert.Equal("d", dlg.GetText("ViewN", 3));
			// A case-sensitive insert past two other-case copies, and a sorted list holding a text twice.
			foreach (string n in new[] { "Combo", "List1" })
			{
				dlg.Clear(n);
				foreach (string s in new[] { "AB", "Ab", "c" }) dlg.Insert(n, s, -1);
				Assert.Equal(3, dlg.Insert(n, "ab", -1, 1));
			}
			f.Combo.Sorted = f.List1.Sorted = f.CList.Sorted = true;
			foreach (string n in new[] { "Combo", "List1", "CList" })
			{
				dlg.Clear(n);
				foreach (string s in new[] { "a", "b", "b", "c" }) dlg.Insert(n, s, -1);
				// In the sorted list a, b, b, c, a third "b" is expected at index 3, after both
				// existing copies.
				Assert.Equal(3, dlg.Insert(n, "b", -1));
			}
			dlg.CloseDialog();
		}

		[Fact]
		public void PersistsValuesComeBackWhenTheFormLoads()
		{
			// Masking keeps the tick count positive before the modulo, giving 0 to 99; for example
			// 123456 becomes 57920, then 20. The value changes from run to run, so a value saved
			// by an earlier run is unlikely to match.
			int n = (Environment.TickCount & 0xffff) % 100;
			Dialog dlg = Open(out ValueControlsForm f);
			dlg.Show();
			// P_Dec is set through SetDouble and read through GetInteger, so n must be a whole
			// number; P_Chk stores whether n is even.
			dlg.SetInteger("P_Int", n); dlg.SetDouble("P_Dbl", n + 0.5); dlg.SetDouble("P_Dec", n); dlg.SetChecked("P_Chk", n % 2 == 0); dlg.SetText("P_Combo", "t" + n);
			dlg.CloseDialog();
			dlg = Open(out f);
			dlg.Show();
			Assert.Equal(new object[] { n, n + 0.5, n, n % 2 == 0, "t" + n }, new object[] { dlg.GetInteger("P_Int"), dlg.GetDouble("P_Dbl"), dlg.GetInteger("P_Dec"), dlg.IsChecked("P_Chk"), dlg.GetText("P_Combo") });
			dlg.CloseDialog();
		}

		[Fact]
		public void AddControlPutsTheControlOnTheForm()
		{
			Dialog dlg = Open(out ValueControlsForm f);
			dlg.AddControl("Int32_Box", "Added", 200, 10, 50, 20);
			dlg.Show();
			var c = dlg.GetControl("Added");
			Assert.True(c.Parent == f && c.Visible);
			dlg.SetInteger("Added", 5);
			dlg.RemoveControl("Added");
			Assert.Null(c.Parent);
			// Once removed, the control has no parent and by-name calls throw, yet the same name
			// can be added again.
			Assert.Throws<Exception>(() => dlg.GetInteger("Added"));
			dlg.AddControl("Int32_Box", "Added", 200, 10, 50, 20);
			dlg.SetInteger("Added", 11);
			Assert.Equal(11, ((Int32_Box)f.Controls["Added"]).Value);
			// By-name calls that don't go through GetControl find an added control from its first call.
			dlg.AddControl("Check_Box", "Extra_Check", 300, 270, 60, 20);
			dlg.SetChecked("Extra_Check", true);
			Assert.True(((Check_Box)f.Controls["Extra_Check"]).Checked);
			dlg.CloseDialog();
		}
	}
}
