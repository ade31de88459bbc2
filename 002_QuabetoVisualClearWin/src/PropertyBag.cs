namespace Quabeto.VisualClearWin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class PropertyBag : Object
	{
		public System.Collections.ArrayList Properties { get { throw new NotImplementedException(); } }
		protected virtual void OnGetValue(PropertySpecEventArgs e) { throw new NotImplementedException(); }
		protected virtual void OnSetValue(PropertySpecEventArgs e) { throw new NotImplementedException(); }
	}

	public class PropertySpec
	{
		public PropertySpec(string name, string typeName, string category, string description) { throw new NotImplementedException(); }
		public string Name { get { throw new NotImplementedException(); } }
	}

	public class PropertySpecEventArgs : EventArgs
	{
		public PropertySpec Property { get { throw new NotImplementedException(); } }
		public object Value { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	}
}
