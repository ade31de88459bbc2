/*
 * Builds the form that ValueControlsTests opens by type name. It holds a Go button, number boxes,
 * a check box, a combo box, single- and multi-select lists and list views filled with a, b and c,
 * and a Saved group box whose five controls have Persists set.
 */
using System.Windows.Forms;
using Quabeto.VisualClearWin;

namespace TestForms
{
	public class ValueControlsForm : Form
	{
		public Button Go_Button;
		public Int32_Box Int_Box;
		public Double_Box Dbl_Box;
		public Decimal_UpDown Dec_UpDown;
		public Check_Box Chk_Box;
		public Combo_Box Combo;
		public List_Box List1, ListN;
		public CheckedList_Box CList;
		public List_View View1, ViewN;
		public Group_Box Saved;
		public Int32_Box P_Int;
		public Double_Box P_Dbl;
		public Decimal_UpDown P_Dec;
		public Check_Box P_Chk;
		public Combo_Box P_Combo;

		/// <summary>
		/// Top comes from the parent's control count before the add, so controls stack 24 pixels
		/// apart. Go_Button is at 0 and Int_Box at 24, on down to Saved at 264, whose own children
		/// restart at 0 and end at 96, inside its height of 150.
		/// </summary>
		T Add<T>(Control parent, T c, string name) where T : Control
		{
			c.Name = name; c.Top = parent.Controls.Count * 24; parent.Controls.Add(c); return c;
		}

		public ValueControlsForm()
		{
			Height = 600;
			Go_Button = Add(this, new Button(), "Go_Button");
			Int_Box = Add(this, new Int32_Box(), "Int_Box");
			Dbl_Box = Add(this, new Double_Box(), "Dbl_Box");
			Dec_UpDown = Add(this, new Decimal_UpDown(), "Dec_UpDown");
			Chk_Box = Add(this, new Check_Box(), "Chk_Box");
			Combo = Add(this, new Combo_Box(), "Combo");
			List1 = Add(this, new List_Box(), "List1");
			ListN = Add(this, new List_Box(), "ListN");
			ListN.SelectionMode = SelectionMode.MultiSimple;
			CList = Add(this, new CheckedList_Box(), "CList");
			View1 = Add(this, new List_View(), "View1");
			// View1 allows one selected row; ViewN keeps the default multi-select.
			View1.MultiSelect = false;
			ViewN = Add(this, new List_View(), "ViewN");
			object[] abc = { "a", "b", "c" };
			Combo.Items.AddRange(abc); List1.Items.AddRange(abc); ListN.Items.AddRange(abc); CList.Items.AddRange(abc);
			// View1 is a two-column details view whose rows carry a second cell; ViewN has no
			// columns and one-cell rows.
			View1.View = View.Details;
			View1.Columns.Add("One", 40); View1.Columns.Add("Two", 40);
			View1.Items.AddRange(new ListViewItem[] { new ListViewItem(new[] { "a", "x" }), new ListViewItem(new[] { "b", "y" }) });
			ViewN.Items.AddRange(new ListViewItem[] { new ListViewItem("a"), new ListViewItem("b"), new ListViewItem("c") });
			Saved = Add(this, new Group_Box(), "Saved");
			Saved.Pivoting = Pivot.Full;
			Saved.Height = 150;
			P_Int = Add(Saved, new Int32_Box(), "P_Int");
			P_Dbl = Add(Saved, new Double_Box(), "P_Dbl");
			P_Dec = Add(Saved, new Decimal_UpDown(), "P_Dec");
			P_Chk = Add(Saved, new Check_Box(), "P_Chk");
			P_Combo = Add(Saved, new Combo_Box(), "P_Combo");
			P_Int.Persists = P_Dbl.Persists = P_Dec.Persists = P_Chk.Persists = P_Combo.Persists = true;
			Name = "ValueControlsForm";
			Text = "Value controls";
		}
	}
}
