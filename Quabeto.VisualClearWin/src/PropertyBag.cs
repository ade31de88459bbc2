namespace Quabeto.VisualClearWin
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// Shows its PropertySpecs to a PropertyGrid as properties. Each value is read and written
	/// through OnGetValue and OnSetValue, so a derived class decides where the values live.
	/// </summary>
	public class PropertyBag : ICustomTypeDescriptor
	{
		private PropertySpecCollection properties = new PropertySpecCollection();

		public PropertySpecCollection Properties
		{
			get { return properties; }
		}

		protected virtual void OnGetValue(PropertySpecEventArgs e)
		{
		}

		protected virtual void OnSetValue(PropertySpecEventArgs e)
		{
		}

		#region ICustomTypeDescriptor
		// Everything but the properties is described as for any object of this class.
		AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
		string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
		string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
		TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return null; }
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() { return ((ICustomTypeDescriptor)this).GetProperties(null); }
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// One descriptor per spec, in the order the specs were added, carrying the spec's
			// category and description.
			ArrayList props = new ArrayList();
			foreach (PropertySpec p in properties)
				props.Add(new PropertySpecDescriptor(p, this, new Attribute[] {
					new CategoryAttribute(p.Category), new DescriptionAttribute(p.Description) }));
			return new PropertyDescriptorCollection((PropertyDescriptor[])props.ToArray(typeof(PropertyDescriptor)));
		}
		#endregion

		/// <summary>
		/// A property of the spec's type whose value comes from, and goes to, the bag.
		/// </summary>
		private class PropertySpecDescriptor : PropertyDescriptor
		{
			private PropertyBag bag;
			private PropertySpec item;

			public PropertySpecDescriptor(PropertySpec item, PropertyBag bag, Attribute[] attrs) : base(item.Name, attrs)
			{
				this.bag = bag;
				this.item = item;
			}

			public override Type ComponentType { get { return bag.GetType(); } }
			public override bool IsReadOnly { get { return false; } }
			// The type name is resolved as Type.GetType does, so types outside mscorlib need an
			// assembly-qualified name.
			public override Type PropertyType { get { return Type.GetType(item.TypeName); } }
			public override bool CanResetValue(object component) { return false; }
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) { return false; }

			public override object GetValue(object component)
			{
				PropertySpecEventArgs e = new PropertySpecEventArgs(item, null);
				bag.OnGetValue(e);
				return e.Value;
			}

			public override void SetValue(object component, object value)
			{
				bag.OnSetValue(new PropertySpecEventArgs(item, value));
				OnValueChanged(component, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// The specs of a PropertyBag, in the order they were added.
	/// </summary>
	public class PropertySpecCollection : CollectionBase
	{
		public int Add(PropertySpec value)
		{
			return List.Add(value);
		}
	}

	/// <summary>
	/// One property of a PropertyBag: its name, the name of its type, its category and its
	/// description.
	/// </summary>
	public class PropertySpec
	{
		private string name;
		private string typeName;
		private string category;
		private string description;

		public PropertySpec(string name, string typeName, string category, string description)
		{
			this.name = name;
			this.typeName = typeName;
			this.category = category;
			this.description = description;
		}

		public string Name { get { return name; } }
		public string TypeName { get { return typeName; } }
		public string Category { get { return category; } }
		public string Description { get { return description; } }
	}

	/// <summary>
	/// The spec whose value is read or written, and that value.
	/// </summary>
	public class PropertySpecEventArgs : EventArgs
	{
		private PropertySpec property;
		private object val;

		public PropertySpecEventArgs(PropertySpec property, object val)
		{
			this.property = property;
			this.val = val;
		}

		public PropertySpec Property { get { return property; } }
		public object Value { get { return val; } set { val = value; } }
	}
}
