namespace Quabeto.VisualClearWin
{
	using System.Windows.Forms;

	/// <summary>A named string, integer or number kept by SetStringData and its kin.</summary>
	internal class uData
	{
		internal string name;
		internal string stringData;
		internal int intData;
		internal double doubleData;

		internal uData(string name, string data) { this.name = name; stringData = data; }
		internal uData(string name, int data) { this.name = name; intData = data; }
		internal uData(string name, double data) { this.name = name; doubleData = data; }
	}

	/// <summary>A call made before the form loaded, queued with its arguments to be replayed.</summary>
	internal unsafe class iaData
	{
		internal string functionName;
		internal string controlName;
		internal int* pInt;
		internal int Int;
		internal double Double;
		internal bool Bool;

		internal iaData(string fn, string ctl, int v) { functionName = fn; controlName = ctl; Int = v; }
		internal iaData(string fn, string ctl, int* v) { functionName = fn; controlName = ctl; pInt = v; }
		internal iaData(string fn, string ctl, double v) { functionName = fn; controlName = ctl; Double = v; }
		internal iaData(string fn, string ctl, bool v) { functionName = fn; controlName = ctl; Bool = v; }
	}

	/// <summary>A menu item made at run time, found again by its name.</summary>
	internal class MenuItemPlus
	{
		internal MenuItem Item;
		internal string Name;

		internal MenuItemPlus(MenuItem item, string name) { Item = item; Name = name; }
	}

	/// <summary>A Fortran routine registered under a name, for CallCallback.</summary>
	internal class CallbackItem
	{
		private Dialog dlg;
		private string name;
		private int fptr;

		internal CallbackItem(Dialog dlg, string name, int fptr)
		{
			this.dlg = dlg;
			this.name = name;
			this.fptr = fptr;
		}

		/// <summary>A callback equals the name it was registered under.</summary>
		public override bool Equals(object obj)
		{
			string s = obj as string;
			return s != null ? s == name : base.Equals(obj);
		}

		public override int GetHashCode() { return name.GetHashCode(); }

		internal int Event() { return dlg.handleCallback(fptr); }
	}
}
