/*
 * Keeps property values in one name-keyed table that both the indexer and the bag's get and set
 * callbacks read and write, so values set in code and in the grid are shared.
 */
using System.Collections;

namespace Quabeto.VisualClearWin
{
	public class PropertyTable : PropertyBag
	{
		private Hashtable propValues;
		
		public PropertyTable() 
		{
			propValues = new Hashtable();
		}
		
		public object this[string key]
		{
			get
			{
				// A key that was never set gives null rather than throwing.
				return propValues[key];
			}
			set
			{
				propValues[key] = value;
			}
		}
		
		protected override void OnGetValue(PropertySpecEventArgs e)
		{
			e.Value = propValues[e.Property.Name];
			base.OnGetValue(e);
		}
		
		protected override void OnSetValue(PropertySpecEventArgs e)
		{
			propValues[e.Property.Name] = e.Value;
			base.OnSetValue(e);
		}
	}
}
