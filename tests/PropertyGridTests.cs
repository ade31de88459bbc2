/*
 * Tests a property grid on a dialog built from TestForms.PropertyGridForm. Each test opens the
 * dialog through Open, or through Program.Start and CreateDialog in that order, so the forms' DLL
 * can be found. It links variables before Show, commits values the way the grid's own editors do,
 * and checks the values in both directions. Item finds an entry by its label, and Edit drives the
 * grid's internal SetValue. Put and Text convert between .NET strings and the byte strings that
 * Fortran uses. An event callback is given as a number, and a routine is registered under that
 * number with RTLibrary1.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Quabeto.Fortran;
using Quabeto.VisualClearWin;
using Xunit;

namespace Quabeto.Tests
{
	public unsafe class PropertyGridTests
	{
		// The grid keeps linked addresses as 32-bit numbers, as for the 32-bit Fortran programs it
		// serves, so the linked variables here live in memory below 4 GB (mmap with MAP_32BIT).
		[DllImport("libc")] static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
		/// <summary>
		/// Returns a fresh 4096-byte block, and each test places its variables at fixed offsets
		/// inside it.
		/// </summary>
		static byte* Low() { return (byte*)mmap(IntPtr.Zero, (UIntPtr)4096, 3, 0x62, -1, IntPtr.Zero); }

		// A blank-padded Fortran string of len bytes, or a null-terminated one when len is 0.
		static byte* Put(byte* at, string s, int len)
		{
			// For example, "Hi" with len 16 becomes "Hi" and 14 blanks, and "Grid" with len 0
			// becomes 5 bytes ending in a zero. Each char is cast to one byte. The pointer is
			// returned so the call can be used as an argument.
			s = len > 0 ? s.PadRight(len) : s + "\0";
			for (int i = 0; i < s.Length; i++) at[i] = (byte)s[i];
			return at;
		}
		/// <summary>
		/// Reads exactly len bytes and drops the blank padding, so "World" stored in 16 bytes reads
		/// back as "World".
		/// </summary>
		static string Text(byte* p, int len) { return new string((sbyte*)p, 0, len).TrimEnd(); }

		static GridItem Item(PropertyGrid g, string label)
		{
			// Climbing from the selected entry to the root works in both categorized and
			// alphabetical layouts.
			GridItem root = g.SelectedGridItem;
			while (root.Parent != null) root = root.Parent;
			// Categorized: root, categories, properties; alphabetical: root, properties.
			foreach (GridItem c in root.GridItems)
			{
				if (c.GridItemType == GridItemType.Property && c.Label == label) return c;
				// Checking that c is a category keeps sub-entries of a property, such as a Point's
				// X and Y, from matching. When nothing matches, null is returned, which the
				// "Short" check relies on.
				foreach (GridItem i in c.GridItems) if (c.GridItemType == GridItemType.Category && i.Label == label) return i;
			}
			return null;
		}

		// Commits a value to a grid entry as the grid does when the user ends an edit in its text
		// box, drop-down or colour and font editors.
		static void Edit(PropertyGrid g, string label, object value)
		{
			GridItem i = Item(g, label);
			// Finds SetValue(object, ref string) on the entry's runtime type and passes null for
			// the string.
			i.GetType().GetMethod("SetValue", new[] { typeof(object), typeof(string).MakeByRefType() }).Invoke(i, new object[] { value, null });
		}

		static Dialog Open(out PropertyGrid grid)
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.PropertyGridForm");
			grid = (PropertyGrid)dlg.GetControl("Grid");
			return dlg;
		}

		[Fact]
		public void DesignerLinesGiveNamesTypesCategoriesDescriptionsAndDefaults()
		{
			PropertyGrid g; Dialog dlg = Open(out g);
			dlg.Show();
			// Columns are label, full type name, category, description and the default shown as
			// text. "Bad" has no default, so its value prints as empty.
			string[,] expected = {
				{ "Spot", "System.Drawing.Point", "Looks", "A place", "{X=3,Y=4}" },
				{ "Count", "System.Int32", "Numbers", "How many", "5" },
				{ "Title", "System.String", "Words", "The title", "Hello|world" },
				{ "Shown", "System.Boolean", "Flags", "On or off", "True" },
				{ "Shade", "System.Drawing.Color", "Looks", "The colour", Color.FromArgb(255, 0, 0).ToString() },
				{ "Bad", "System.Drawing.Size", "Looks", "No default", "" } };
			for (int n = 0; n < expected.GetLength(0); n++)
			{
				GridItem i = Item(g, expected[n, 0]);
				Assert.Equal(expected[n, 1], i.PropertyDescriptor.PropertyType.FullName);
				Assert.Equal(expected[n, 2], i.Parent.Label);
				Assert.Equal(expected[n, 3], i.PropertyDescriptor.Description);
				Assert.Equal(expected[n, 4], "" + i.Value);
			}
			// Face holds a Font, so it is checked by its point size.
			Assert.Equal(9.5f, ((Font)Item(g, "Face").Value).SizeInPoints);
			Assert.Null(Item(g, "Short"));  // fewer than four fields: no property
			dlg.CloseDialog();
		}

		[Fact]
		public void GridEditsWriteLinkedVariablesAndRefreshesUpdateTheGrid()
		{
			PropertyGrid g; Dialog dlg = Open(out g);
			byte* m = Low();
			// count is at offset 0, ratio at 8, shown at 16 and shade at 20. title takes 32 to 47,
			// face 48 to 79 and note 200 to 207. The null-terminated names sit at 100, 110, 120
			// and 220.
			int* count = (int*)m; double* ratio = (double*)(m + 8); int* shown = (int*)(m + 16); int* shade = (int*)(m + 20);
			byte* title = Put(m + 32, "Hi", 16), face = Put(m + 48, "Arial,9.5", 32), note = Put(m + 200, "Note", 8);
			*count = 3; *ratio = 0.25; *shown = 1; *shade = Color.Green.ToArgb();
			// A text box linked before the grid, whose text the grid does not hold.
			Dialog.LinkText(ref dlg, Put(m + 220, "Note", 0), note, 8);
			// All links come before Show, because loading the grid reads the linked variables.
			dlg.LinkGridInteger("Grid", "Count", count);
			dlg.LinkGridDouble("Grid", "Ratio", ratio);
			Dialog.LinkGridText(ref dlg, Put(m + 100, "Grid", 0), Put(m + 110, "Title", 0), title, 16);
			dlg.LinkGridBoolean("Grid", "Shown", shown);
			dlg.LinkGridColour("Grid", "Shade", shade);
			Dialog.LinkGridFont(ref dlg, Put(m + 100, "Grid", 0), Put(m + 120, "Face", 0), face, 32);
			dlg.Show();
			// Loading shows the variables, not the designer defaults.
			Assert.Equal("3", "" + Item(g, "Count").Value);
			Assert.Equal(Color.Green.ToArgb(), ((Color)Item(g, "Shade").Value).ToArgb());

			Edit(g, "Count", "7");
			Edit(g, "Ratio", "2.5");
			Edit(g, "Title", "World");
			Edit(g, "Shown", false);
			Edit(g, "Shade", Color.Blue);
			Font f = new Font(FontFamily.GenericSansSerif, 12f);
			Edit(g, "Face", f);
			Assert.Equal(7, *count);
			Assert.Equal(2.5, *ratio);
			Assert.Equal("World", Text(title, 16));
			Assert.Equal(0, *shown);
			Assert.Equal(Color.Blue.ToArgb(), *shade);
			// The font is written back as its name, a comma and a space, then its size.
			Assert.Equal(f.Name + ", 12", Text(face, 32));

			*count = 42; dlg.RefreshInteger(count);
			*ratio = 0.5; dlg.RefreshDouble(ratio);
			// The same RefreshText call updates a grid entry here (title) and a text box below
			// (note), given only the variable's address.
			Put(title, "Changed", 16); Dialog.RefreshText(ref dlg, title);
			Assert.Equal("42", "" + Item(g, "Count").Value);
			Assert.Equal("0.5", "" + Item(g, "Ratio").Value);
			Assert.Equal("Changed", "" + Item(g, "Title").Value);
			Put(note, "Later", 8); Dialog.RefreshText(ref dlg, note);
			Assert.Equal("Later", dlg.GetText("Note").TrimEnd());
			dlg.CloseDialog();
		}

		[Fact]
		public void PropertyValueChangedGivesLabelValueAndOldValue()
		{
			PropertyGrid g; Dialog dlg = Open(out g);
			int* count = (int*)Low(); *count = 3;
			dlg.LinkGridInteger("Grid", "Count", count);
			string[] got = null;
			RTLibrary1.Register(701, () => {
				// The routine runs during the edit, so it reads the event data while it is set.
				got = new[] { dlg.GetStringData("#PropertyValueChangedLabel"), dlg.GetStringData("#PropertyValueChangedValue"), dlg.GetStringData("#PropertyValueChangedOldValue") };
				return 0; });
			dlg.OnEvent("Grid", "PropertyValueChanged", 701);
			object old = null;
			// The expected old value is taken from the grid's own event rather than written out.
			g.PropertyValueChanged += (s, e) => old = e.OldValue;  // what the grid reports (Mono reports the new value)
			dlg.Show();
			Edit(g, "Count", "8");
			dlg.CloseDialog();
			Assert.Equal(new[] { "Count", "8", "" + old }, got);
			Assert.Equal(8, *count);
		}

		[Fact]
		public void ColorPickerLinkedWithLinkIntegerChangesBothWays()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.PropertyGridForm");
			Control picker = dlg.GetControl("Picker");
			PropertyGrid inner = null;
			foreach (Control c in picker.Controls) if (c is PropertyGrid) inner = (PropertyGrid)c;
			int colour = Color.Green.ToArgb();
			dlg.LinkInteger("Picker", &colour, true);
			dlg.Show();
			Assert.Equal(Color.Green.ToArgb(), dlg.GetInteger("Picker"));

			Edit(inner, "Colour", Color.Red);  // the grid's colour editor
			Assert.Equal(Color.Red.ToArgb(), colour);
			Assert.Equal(Color.Red.ToArgb(), dlg.GetInteger("Picker"));

			// After the variable changes, one refresh updates both the picker and its inner grid.
			colour = Color.Blue.ToArgb(); dlg.RefreshInteger(&colour);
			Assert.Equal(Color.Blue.ToArgb(), dlg.GetInteger("Picker"));
			Assert.Equal(Color.Blue.ToArgb(), ((Color)Item(inner, "Colour").Value).ToArgb());

			// Setting the control writes through to the linked variable.
			dlg.SetInteger("Picker", Color.Yellow.ToArgb());
			Assert.Equal(Color.Yellow.ToArgb(), colour);
			dlg.CloseDialog();
		}
	}
}
