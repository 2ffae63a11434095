// Stand-in for VSXtra.Selection: the base of the objects shown in the properties window.
using System;
using System.ComponentModel;

namespace VSXtra.Selection
{
	public abstract class CustomTypeDescriptorBase : ICustomTypeDescriptor
	{
		protected abstract string ClassName { get; }

		protected abstract string ComponentName { get; }

		public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
		public string GetClassName() { return ClassName; }
		public string GetComponentName() { return ComponentName; }
		public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
		public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
		public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
		public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
		public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
		public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
		public PropertyDescriptorCollection GetProperties() { return TypeDescriptor.GetProperties(this, true); }
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes) { return TypeDescriptor.GetProperties(this, attributes, true); }
		public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
	}
}
