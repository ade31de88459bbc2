using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Quabeto.VisualClearWin
{
	/// <summary>
	/// A colour picker
	/// </summary>
	[ToolboxBitmap(typeof(DateTimePicker))]public class Color_Picker : Button
	{
		// -----------------------------
		// Components
		// -----------------------------
		private PropertyGrid propertyGrid;

		private Panel panel;

		private ColorPicker colorPicker;
		// -----------------------------
		// Other variables
		// -----------------------------
		internal unsafe int* pValue;
		internal bool autoRefresh;
		// -----------------------------
		// Class variables
		// -----------------------------
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// A reference to the dialog.
		/// </summary>
		internal Dialog Dlg = null;
		/// <summary>
		/// Color_Picker constructor.
		/// </summary>
		public Color_Picker()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Diposes the components.
		/// </summary>
		/// <param name="disposing">
		/// A boolean which if true the components are disposed.
		/// </param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Initialises the controls.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.colorPicker = new ColorPicker ( this.components );
			this.panel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.CommandsVisibleIfAvailable = true;
			this.propertyGrid.HelpVisible = false;
			this.propertyGrid.LargeButtons = false;
			this.propertyGrid.LineColor = System.Drawing.SystemColors.Control;
			this.propertyGrid.Location = new System.Drawing.Point(17, 17);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this.propertyGrid.SelectedObject = colorPicker;
			this.propertyGrid.Size = new System.Drawing.Size(2, 19);
			this.propertyGrid.TabIndex = 1;
			this.propertyGrid.Text = "PropertyGrid";
			this.propertyGrid.ToolbarVisible = false;
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Control;
			this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.Control;
			this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
			// 
			// colorPicker
			// 
			this.colorPicker.Colour = System.Drawing.Color.Empty;
			// 
			// panel
			// 
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(4, 16);
			this.panel.Location = new Point(2,2);
			this.panel.TabIndex=0;
			this.panel.Visible=false;
			this.Controls.AddRange(new Control[]{this.panel,this.propertyGrid});
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Performs the Click event.
		/// </summary>
		/// <param name="e">
		/// The event arguments.
		/// </param>
		protected override void OnClick (EventArgs e)
		{
			base.OnClick(e);

			// Keystrokes go to whichever control has focus after the click, so this relies on
			// focus and tab order reaching the property grid's value entry.
			SendKeys.Send("{TAB}{TAB}{ENTER}");  
		}
		private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Setting Colour writes the linked variable before ColourChanged is raised.
			this.Colour = this.colorPicker.Colour;
			OnColourChanged(new EventArgs());
		}
		/// <summary>
		/// Performs the Resize event.
		/// </summary>
		/// <param name="e">
		/// The event arguments.
		/// </param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Places the grid just past the right edge and 2 px above the bottom, e.g. Height 23
			// and grid height 19 give y = 2.
			propertyGrid.Location = new Point(this.Width, this.Height - propertyGrid.Height - 2);  
		}
		/// <summary>
		/// Links the control to the variable identity.
		/// </summary>
		private unsafe void Link()
		{
			// A null pointer means no linked variable; the colour then only updates the controls.
			if (pValue != (int *)0)
			{
				*pValue = this.Value;
				Dlg.RefreshInteger(pValue);
			}
		}
		/// <summary>
		/// Loads a display control with the required data.
		/// </summary>
		internal void LoadControl ()
		{
			// Updates only the picker, so the panel and linked variable stay unchanged.
			this.colorPicker.Colour = this.Colour;
		}

		/// <summary>
		/// Should the color panel be shown?
		/// </summary>
		[Category("Data")]
		[Description("Displays a panel showing the current colour.")]
		[DefaultValue(false)]
		public bool ColorPanelShow 
		{
			get
			{ 
				// Visible reads false while any parent is hidden, even if it was set true.
				return panel.Visible;
			}
			set
			{
				panel.Visible=value;
			}
		}
		/// <summary>
		/// The size of the panel.
		/// </summary>
		[Description("The size of the colour panel.")]
		[Category("Data")]
		public System.Drawing.Size ColorPanelSize
		{
			get
			{
				return panel.Size;
			}
			set
			{
				panel.Size=value;
			}
		}
		/// <summary>
		/// The location of the panel.
		/// </summary>
		[Description("The location of the colour panel.")]
		[Category("Data")]
		public System.Drawing.Point ColorPanelLocation
		{
			get
			{
				return panel.Location;
			}
			set
			{
				panel.Location=value;
			}
		}		
		/// <summary>
		/// A Color property.
		/// </summary>
		[Category("Data")]
		[Description("The selected color.")]
		public Color Colour
		{
			get
			{
				// The colour is kept as the panel's BackColor; setting Color.Empty makes this
				// return the inherited background instead.
				return panel.BackColor;
			}
			set
			{
				panel.BackColor=value;
				colorPicker.Colour= value;
				Link();
			}
		}
		/// <summary>
		/// A Value property. Only relevant if the value is bound to a Clarion colour variable, as all other values are ignored.
		/// </summary>
		[Browsable(false)]
		public System.Int32 Value
		{
			get
			{
				return this.Colour.ToArgb();
			}
			set
			{
				this.Colour =(Color.FromArgb(value));
			}

		}
		/// <summary>
		/// The Value changed event.
		/// </summary>
		[Category("Data"), Description("Occurs when a new colour has been selected.")]
			public event EventHandler ColourChanged;	// value changed event
		/// <summary>
		/// The Value changed event handler. Called when value has changed.
		/// </summary>
		/// <param name="e">
		/// The event argument.
		/// </param>
		protected virtual void OnColourChanged(EventArgs e)
		{
			if (this.ColourChanged != null)
				this.ColourChanged(this, e);
		}
	}
}
