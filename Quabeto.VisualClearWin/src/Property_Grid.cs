using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Quabeto.VisualClearWin
{
	[ToolboxBitmap(typeof(PropertyGrid))]
	public class Property_Grid :  System.Windows.Forms.PropertyGrid
	{
		private System.ComponentModel.Container components = null;
		private PropertyTable table = new PropertyTable();

		private string[] attributes = null;

		/* Hash Table is used to store info on data type 
		 * and allocated memory for dynamic data feedback
		 */
		private Hashtable hashTable = new Hashtable();

		public Property_Grid()
		{
			InitializeComponent();
			// The grid shows the specs and values held in table, so edits land in table's value
			// store.
			SelectedObject = table;
		}

		/////////////////////////////////////////////////////
		/// <summary> Internal - 
		/// Some properties are not applied until after the 
		/// constructor has completed. 
		/// This method for use by dialog.cs only.
		/// </summary>
		/// 

		internal void LoadControl()
		{
			// if supplied link in designer
			if(attributes != null)
			{
				for (int i = 0; i < attributes.Length; i++)	
				{

					//////////////////////////////////////////
					// get the line and split on key tokens
					//
					// format of each line is :
					//
					//    name|type|category|description|defalt
					//

					string line = attributes[i];
					// Limit of five pieces, so any further '|' stays inside the default field.
					string[] splitLine = line.Split (new char[] {'|'},5);
					// Split always returns at least one piece, so the name exists even for a line
					// with no '|'.
					string propName = splitLine[0];

					///////////////////////////////////
					// add a PropertySpec if valid

					if(splitLine.Length > 3)
					{
						string typeName;
						// Drawing types are given as assembly-qualified names. Any other type name
						// is passed through unchanged.
						switch (splitLine[1])
						{
							case "System.Drawing.Color":
								typeName = typeof(Color).AssemblyQualifiedName;
								break;
							case "System.Drawing.Font":
								typeName = typeof(Font).AssemblyQualifiedName;
								break;
							case "System.Drawing.Point":
								typeName = typeof(Point).AssemblyQualifiedName;
								break;
							case "System.Drawing.Size":
								typeName = typeof(Size).AssemblyQualifiedName;
								break;
							default:
								typeName = splitLine[1];
								break;
						}
							
						// Needs at least name, type, category and description. Shorter lines add
						// no spec and, having no fifth field, no default.
						table.Properties.Add(new PropertySpec (propName, typeName, splitLine[2], splitLine[3]));
					}

					///////////////////////////////////
					// set default value

					try
					{
						// is there a default?
						if(splitLine.Length > 4)
						{
							string sDefault = splitLine[4];
							// Default formats: Color "r,g,b" such as "255,0,0"; Font "name,size"
							// such as "Arial,9.5"; Point and Size "x,y". A bad or short default is
							// swallowed by the catch, leaving the value unset.
							switch (splitLine[1])
							{
								case "System.Drawing.Color":
									// Limit of three, so a fourth comma stays in the blue field
									// and makes int.Parse fail.
									string[] values1 = sDefault.Split (new char[] {','},3);
									table[propName] = Color.FromArgb(int.Parse(values1[0]),int.Parse(values1[1]),int.Parse(values1[2]));
									break;
								case "System.Drawing.Font":
									string[] values2 = sDefault.Split (new char[] {','},2);
									table[propName] = new Font(values2[0],float.Parse(values2[1]));
									break;
								case "System.Drawing.Point":
									string[] values3 = sDefault.Split (new char[] {','},2);
									table[propName] = new Point(int.Parse(values3[0]),int.Parse(values3[1]));
									break;
								case "System.Drawing.Size":
									string[] values4 = sDefault.Split (new char[] {','},2);
									table[propName] = new Size(int.Parse(values4[0]),int.Parse(values4[1]));
									break;
								default:
									table[propName] = sDefault;
									break;
							}
						}
					}
					catch
					{
					}
				}
				// The grid read the table's properties when it was given the table, before these
				// specs were added, so it reads them again.
				Refresh();
			}
		}

		/////////////////////////////////////////////////////
		/// <summary> Internal - 
		/// Link the control to Dialog Box reference
		/// This method for use by dialog.cs only.
		/// </summary>
		/// 
		
		internal void Link(Dialog dlg, string key, DataType dataType, uint pVal, string val, int len)
		{
			
			// Only the first Link for a key is kept. Later calls with the same key change nothing.
			if(!hashTable.Contains(key))
			{
				// add to hash table
				hashTable.Add(key, new HashTableItem (dataType, pVal, dlg, this, len));

				// Unlike LoadControl, parse errors here are not caught and reach the caller.
				switch (dataType)
				{
					case DataType.typeColor:
						// Color arrives as one ARGB integer, e.g. "-65536" is 0xFFFF0000, opaque
						// red.
						table[key] = Color.FromArgb (int.Parse(val));
						break;
					case DataType.typeFont:
						// Font text is "name,size", split on the first comma only.
						string[] lf = val.Split(new char[] {','},2);
						table[key] = new Font(lf[0],float.Parse(lf[1]));
						break;
					default:
						table[key] = val;
						break;
				}
			}
		}

		/////////////////////////////////////////////////////
		/// <summary> Internal - 
		/// called by the VisualClearWin.DLL when dynamic data
		/// has changed.
		/// This method for use by dialog.cs only.
		/// </summary>
		/// 
		internal unsafe bool Refresh(uint pointer, string val)
		{
			///////////////////////////////////////
			// find the key that matches
			///////////////////////////////////////
			foreach (PropertySpec p in table.Properties)
			{
				// Looks for the property linked to this native address. The first match wins. A
				// property that was never linked has no item.
				HashTableItem item = (HashTableItem)hashTable[p.Name];
				if(item != null && item.pointer == pointer)
				{
					///////////////////////////////////////
					// if no value provided then
					// copy it from memory
					///////////////////////////////////////
					if(val == null)
						val = Dialog.CopyString((byte*)pointer,item.length);

					///////////////////////////////////////
					// process val according to the type
					///////////////////////////////////////
					try
					{
						// When val is null, the text is copied from native memory using the stored
						// buffer length.
						switch (item.dataType)
						{
							case DataType.typeBoolean:
								// Only "0" shows as False. Any other string shows as True.
								table[p.Name] = val=="0"?"False":"True";
								break;
							case DataType.typeColor:
								table[p.Name] = Color.FromArgb(int.Parse(val));
								break;
							case DataType.typeFont:
								string[] lf = val.Split(new char[] {','},2);
								table[p.Name] = new Font(lf[0],float.Parse(lf[1]));
								break;
							default:
								table[p.Name] = val;
								break;
						}
					}
					catch
					{
					} //will only throw an exception if converstion doesn't work, no harm done
	
					// Returns true once the address matches, even if the conversion failed and the
					// displayed value is unchanged.
					return true;
				}
			}
			// No property is linked to this address.
			return false;
		}

		/////////////////////////////////////////////////////
		/// <summary> Internal - 
		/// called to refresh data
		/// when 'Do Controls' is called.
		/// This method for use by dialog.cs only.
		/// </summary>
		/// 

		internal unsafe void RefreshAll()
		{
			///////////////////////////////////////
			// systematically go through all items in the hashtable
			///////////////////////////////////////

			foreach(PropertySpec p in table.Properties)
			{
				HashTableItem item = (HashTableItem)hashTable[p.Name];

				// Each property has its own try, so one bad value does not stop the rest from
				// refreshing.
				try
				{
					///////////////////////////////////////
					// only items of a non-zero address are 'interactive'
					///////////////////////////////////////

					if(item.pointer != 0)
					{
						// Reads the current value straight from native memory. A type not listed
						// keeps its displayed value.
						switch (item.dataType)
						{
							case DataType.typeInteger:
								int* iptr = (int*)item.pointer;
								table[p.Name] = (*iptr).ToString();
								break;
							case DataType.typeDouble:
								double* dptr = (double*)item.pointer;
								table[p.Name] = (*dptr).ToString();
								break;
							case DataType.typeText:
								table[p.Name] = Dialog.CopyString((byte*)item.pointer,item.length);

								break;

							case DataType.typeBoolean:
								iptr = (int*)item.pointer;
								// Any non-zero integer shows as True.
								table[p.Name] = (*iptr==0)?"False":"True";
								break;
							case DataType.typeColor:
								iptr = (int*)item.pointer;
								// Colors are stored natively as a 32-bit ARGB integer.
								table[p.Name] = Color.FromArgb (*iptr);
								break;
							case DataType.typeFont:
								string s = Dialog.CopyString((byte*)item.pointer,item.length);
								string[] lf = s.Split(new char[] {','},2);
								table[p.Name] = new Font(lf[0],float.Parse(lf[1]));
								break;
						}
					}
				}
				catch
				{
				} //will only throw an exception if converstion doesn't work, no harm done
			}
		}
		
		/////////////////////////////////////////////////////
		/// <summary>
		/// This class is used to hold the memory information
		/// for any data types that require updating in VisualFortran
		/// </summary>
		private class HashTableItem
		{

			/// <summary>
			/// pointer is a native address, with zero meaning not interactive. length is the byte
			/// size of the text buffer for text and font items.
			/// </summary>
			public DataType dataType;
			public uint pointer;
			public int length;
			private Dialog dlg;
			private Property_Grid parent;

			/// <summary>
			/// The constructor
			/// </summary>
			public HashTableItem(DataType dataType, uint pointer, Dialog dlg, Property_Grid parent, int length)
			{
				this.dataType = dataType;
				this.pointer = pointer;
				this.length = length;
				this.dlg = dlg;
				this.parent = parent;
			}
			
			/////////////////////////////////////////////////////
			/// <summary> 
			/// Writes the edited value back to memory
			/// </summary>
			/// 

			public unsafe void Update(object obj)  
			{
				// Integer and double parse failures are not caught here and leave the native value
				// unchanged.
				string sTarget = obj.ToString();
				switch (dataType)
				{
					case DataType.typeInteger:
						int* iptr = (int*)pointer;
						*iptr = int.Parse (sTarget);
						dlg.RefreshInteger(iptr);
						break;
					case DataType.typeDouble:
						double* dptr = (double*)pointer;
						*dptr = double.Parse (sTarget);
						dlg.RefreshDouble(dptr);
						break;
					case DataType.typeText:

						byte* bptr = (byte*)pointer;
						// The control's Text carries the string into RefreshText together with the
						// buffer and its length.
						parent.Text = sTarget;
						dlg.RefreshText(parent,bptr,length);
						break;

					case DataType.typeBoolean:
						iptr = (int*)pointer;
						*iptr = (sTarget=="False")?0:1;
						dlg.RefreshInteger(iptr);
						break;
					case DataType.typeColor:
						iptr = (int*)pointer;
						// obj must be a Color here, not its text.
						Color c = (Color)obj;
						*iptr = c.ToArgb();
						dlg.RefreshInteger(iptr);
						break;
					case DataType.typeFont:
						bptr = (byte*)pointer;
						Font f = (Font)obj;
						// Written as e.g. "Arial, 9.5". Readers split on the first comma, and
						// float.Parse accepts the leading space.
						parent.Text = f.Name + ", " + f.SizeInPoints.ToString();
						dlg.RefreshText(parent,bptr,length);
						break;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		// Public Properties represent those associated with the system
		/////////////////////////////////////////////////////////////////////////

		#region Public properties associated on registry = 

		/////////////////////////////////////////////////////
		/// <summary> Set the grid attributes.  
		/// This is an array of strings, seperated by the '|' character 
		/// </summary>
		/// 

		[Category("Data")]
		[Description("A list of attributes for components in the grid.")]

		public string[] GridAttributes
		{
			// LoadControl reads this array, so it must be set before LoadControl runs.
			get{return attributes;}
			set{attributes = value;}
		}
		#endregion


		#region Private Event Handling Code
		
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

		private void InitializeComponent()
		{

			this.PropertyValueChanged += new PropertyValueChangedEventHandler(ControlPropertyValueChanged);
		}
		#endregion
		
		private void ControlPropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			// Only a change whose label matches a linked key is written back. Other edits stay
			// only in the table.
			string name = e.ChangedItem.Label; // label is used instead of name for composites (e.g. SizeX, SizeY, Size)

			///////////////////////////////////////
			// find the key that matches
			///////////////////////////////////////
			if(hashTable.Contains(name))
			{
				HashTableItem item = (HashTableItem)hashTable[name];
				item.Update(e.ChangedItem.Value);
			}
		}

	}
}
