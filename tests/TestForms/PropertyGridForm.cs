/*
 * Builds a test form whose Property_Grid is described by bar-separated strings, with a
 * Color_Picker below the grid and a Text_Box to its right.
 */
using System.Windows.Forms;
using Quabeto.VisualClearWin;

namespace TestForms
{
	public class PropertyGridForm : Form
	{
		public Property_Grid Grid;
		public Color_Picker Picker;
		public Text_Box Note;

		public PropertyGridForm()
		{
			Grid = new Property_Grid();
			Grid.Name = "Grid";
			Grid.Size = new System.Drawing.Size(250, 300);
			// Each string lists name, type, category, description and default. The set also covers
			// a default that itself holds a bar, a Size default with one number, and an entry with
			// only three parts.
			Grid.GridAttributes = new string[] {
				"Spot|System.Drawing.Point|Looks|A place|3,4",
				"Count|System.Int32|Numbers|How many|5",
				"Ratio|System.Double|Numbers|A ratio|1.5",
				"Title|System.String|Words|The title|Hello|world",
				"Shown|System.Boolean|Flags|On or off|True",
				"Shade|System.Drawing.Color|Looks|The colour|255,0,0",
				"Face|System.Drawing.Font|Looks|The font|Arial,9.5",
				"Bad|System.Drawing.Size|Looks|No default|3",
				"Short|System.Int32|Numbers" };
			Picker = new Color_Picker();
			Picker.Name = "Picker";
			Picker.Top = 310;
			Controls.Add(Grid);
			Controls.Add(Picker);
			Note = new Text_Box();
			Note.Name = "Note";
			Note.Left = 260;
			Controls.Add(Note);
			Name = "PropertyGridForm";
			Text = "Property grid";
			Height = 400;
		}
	}
}
