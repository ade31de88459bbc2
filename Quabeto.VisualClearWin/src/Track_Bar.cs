/*
 * Extends the track bar so each user scroll writes Value through pValue to an outside int and
 * notifies Dlg, and the value can be kept in the registry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	[ToolboxBitmap(typeof(System.Windows.Forms.TrackBar))]
	public class Track_Bar : System.Windows.Forms.TrackBar
	{
unsafe internal int* pValue;
		internal bool autoRefresh;

		private System.ComponentModel.Container components = null;

		internal Dialog Dlg = null;

		private bool persists = false;

		public Track_Bar()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
				    components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.Scroll += new System.EventHandler(this.ControlScroll);
		}

		private unsafe void Link()
		{
			if ((int) pValue != 0)
			{
				*pValue = Value;
				Dlg.RefreshInteger(pValue);
			}
		}

		private void ControlScroll(object sender, System.EventArgs e)
		{
			Link();		
		}

		internal int Val
		{
			get { return Value; }

			set {
				// Clamps because TrackBar.Value throws outside Minimum to Maximum: 15 with Maximum
				// 10 sets 10.
				if (value > Maximum) Value = Maximum;
				else if (value < Minimum) Value = Minimum;
				else Value = value;
				Link();
			}

		}

		/// <summary>
		/// Saves or restores Value under the control's Name through Dlg, only when Persists is set.
		/// </summary>
		internal void RegistryTransfer(bool load)
		{
			if (! persists) return;
			int i = Value;

			if (load)
			{
				Dlg.RegistryItemTransfer(Name, ref i, load);
				Value = i;
			}
			else Dlg.RegistryItemTransfer(Name, ref i, load);
		}

		[Category("Data"),  Description("Set to true to save and load dynamic data using the Registry."), DefaultValue(false)]
		public bool Persists
		{
			get { return persists; }
			set { persists = value; }
		}
	}
}
