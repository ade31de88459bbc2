using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;

namespace Quabeto.VisualClearWin
{
	[ToolboxBitmap(typeof(RichTextBox))]
	public class RichText_Box : System.Windows.Forms.RichTextBox
	{
		/// <summary>
		/// Native text buffer of Length bytes. Null means unbound, and text changes are not written
		/// back.
		/// </summary>
		internal unsafe byte* pValue = null;
		internal Dialog Dlg = null;
		internal int Length;
		internal bool autoRefresh;
		private Pivot pivoted = Pivot.None;
		private System.ComponentModel.Container components = null;
		private bool persists = false;

		public unsafe RichText_Box()
		{
			InitializeComponent();	
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// AllowDrop is still false here; DragDrop is only raised once it is set.
			DragDrop += new System.Windows.Forms.DragEventHandler(this.ControlDragDrop);
		}
		#endregion

		/////////////////////////////////////////////////////////////////////////
		// Public Properties represent those associated with the system
		////////////////////////////////////////////////////////////////////////
		#region Public properties associated on registry = 

		/////////////////////////////////////////////////////
		/// <summary> Pivoted 
		/// This determines if the control is anchored to parent 
		/// </summary>
		/// 

		[Category("Data")]
		[DefaultValue(Pivot.None)]
		[Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized.")]  

		public Pivot Pivoting
		{
			get
			{
				return pivoted;
			}
			set
			{
				// Only stored here. Resizing against the parent happens elsewhere.
				pivoted = value;
			}
		}

		/////////////////////////////////////////////////////
		/// <summary> Called by the Dialog when this control is 
		/// saved or loaded
		/// </summary>
		/// 

		internal void RegistryTransfer(bool load)
		{
			if(!persists) return;

			// Pre-filled with the current text, so a save writes it. A load replaces it.
			string s = this.Text;

			if (load)
			{	
				Dlg.RegistryItemTransfer(this.Name, ref s, load);
				this.Text = s;				
			}
			else
				Dlg.RegistryItemTransfer(this.Name, ref s, load);
		}

		[Category("Data")]
		[Description("For a single line edit box set to true to save and load dynamic data using the Registry.")]
		[DefaultValue(false)]
		public bool Persists
		{
			get
			{
				return persists;
			}
			set
			{
				// A multiline box never persists. Making the box multiline after setting Persists
				// does not clear the flag.
				if(this.Multiline) persists = false; else persists = value;
			}
		}
		#endregion

		private unsafe void ControlTextChanged(object sender, System.EventArgs e)
		{
			///////////////////////////////////////////
			// check pValue
			///////////////////////////////////////////
			
			if(pValue != null)
			{
				// Every text change is written back, including text set by a registry load or a
				// drop.
				Dlg.RefreshText(this, pValue,Length);
			}
		}

		private void ControlDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{	
			// Only text drops are accepted, and they replace the whole contents.
			if (e.Data.GetDataPresent(DataFormats.Text))
				this.Text = e.Data.GetData(DataFormats.Text).ToString();
		}


	}
}
