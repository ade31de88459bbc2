/*
 * Checks two kinds of linked control on a resource-built test form, a Tab_Control linked to an int
 * and Double_UpDown controls linked to doubles, reading and writing both ways. The linked
 * variables are stackalloc'd, so they live only on each test method's stack.
 */
using System.Reflection;
using System.Windows.Forms;
using Quabeto.VisualClearWin;
using TestForms;
using Xunit;

namespace Quabeto.Tests
{
	public unsafe class ControlResourcesTests
	{
		static Dialog Open(out ControlResourcesForm f)
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.ControlResourcesForm");
			f = (ControlResourcesForm)dlg.GetForm(); return dlg;
		}

		[Fact]
		public void TabControlLinkSelectsPagesBothWays()
		{
			Dialog dlg = Open(out ControlResourcesForm f);
			int* v = stackalloc int[1]; v[0] = 2;
			dlg.LinkInteger("Tabs", v);
			dlg.Show();
			// The scroll/close toolbar's images come from the resources
			var images = (ImageList)typeof(Tab_Control).GetField("imageList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f.Tabs);
			Assert.Equal(3, images.Images.Count);
			Assert.Equal(2, f.Tabs.SelectedIndex);

			f.Tabs.SelectedIndex = 1;
			// Selecting a page writes its index straight into the linked int; RefreshInteger after
			// a write to v moves the control the other way.
			Assert.Equal(1, v[0]);
			v[0] = 0; dlg.RefreshInteger(v);
			Assert.Equal(0, f.Tabs.SelectedIndex);
			dlg.SetInteger("Tabs", 2);
			Assert.Equal(new[] { 2, 2 }, new[] { v[0], dlg.GetInteger("Tabs") });
			// Out of range selects the first page
			dlg.SetInteger("Tabs", 9);
			Assert.Equal(new[] { 0, 0 }, new[] { v[0], f.Tabs.SelectedIndex });
			dlg.CloseDialog();
		}

		[Fact]
		public void DoubleUpDownLinkAndRejectedValues()
		{
			Dialog dlg = Open(out ControlResourcesForm f);
			// d[0] backs Dbl_UpDown and d[1] backs Strict_UpDown, both starting at 50 inside the 5
			// to 100 range.
			double* d = stackalloc double[2]; d[0] = 50; d[1] = 50;
			dlg.SetRange("Dbl_UpDown", 5.0, 100.0); dlg.SetRange("Strict_UpDown", 5.0, 100.0);
			dlg.LinkDouble("Dbl_UpDown", d); dlg.LinkDouble("Strict_UpDown", d + 1);
			dlg.Show();
			Assert.Equal("50", f.Dbl_UpDown.Text);

			dlg.SetDouble("Dbl_UpDown", 7.5);
			Assert.Equal(new[] { 7.5, 7.5 }, new[] { d[0], dlg.GetDouble("Dbl_UpDown") });
			f.Dbl_UpDown.Text = "60";
			Assert.Equal(60, d[0]);
			// The up button writes the link, and a bad edit then goes back to the stepped value.
			f.Dbl_UpDown.UpButton();
			// The up button adds one step, so 60 becomes 61.
			Assert.Equal(61, d[0]);
			f.Dbl_UpDown.Text = "6x";
			Assert.Equal("61", f.Dbl_UpDown.Text);
			// Typed in the culture's own decimal separator.
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try { f.Dbl_UpDown.Text = "7,5"; }
			finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
			Assert.Equal(7.5, d[0]);
			d[0] = 1000; dlg.RefreshDouble(d);
			// 1000 is above the maximum, so the control shows 100, and the refresh also writes 100
			// back into d[0].
			Assert.Equal(new object[] { 100.0, "100" }, new object[] { d[0], f.Dbl_UpDown.Text });

			// Below minimum on leaving the field: AutoCorrect replaces it and warns, otherwise an error is shown
			f.Dbl_UpDown.Text = "2"; f.Strict_UpDown.Text = "2";
			f.ValidateChildren();
			Assert.Equal(new object[] { 5.0, "5", "Out of range value 2 has been replaced by minimum." },
				new object[] { d[0], f.Dbl_UpDown.Text, f.Dbl_UpDown.warningProvider.GetError(f.Dbl_UpDown) });
			// Strict_UpDown keeps the bad text and leaves d[1] at its last good value of 50,
			// recording ioStat 2.
			Assert.Equal(new object[] { 50.0, "2", "Value is less than minimum.", 2 },
				new object[] { d[1], f.Strict_UpDown.Text, f.Strict_UpDown.errorProvider.GetError(f.Strict_UpDown), f.Strict_UpDown.ioStat });
			dlg.CloseDialog();
		}
	}
}
