// Stand-in for the maker's property-grid library, which can't be had: the object a
// PropertyGridPanel hands to its PropertyGrid. It describes the panel's specs as properties and
// routes their reads and writes to the panel.
namespace Agilent.BasebandStudio.PropertyGridLibrary
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// The grid's selected object: one property per spec that is not hidden, in list order.
	/// </summary>
	internal class PropertyBag : ICustomTypeDescriptor
	{
		/// <summary>
		/// Mono's PropertyGrid sorts the rows of a category by label, whatever PropertySort says.
		/// There each label starts with zero-width spaces, more for earlier rows, so that the
		/// sort gives the list order; the spaces are not drawn.
		/// </summary>
		private static readonly bool _labelsSortedByGrid = (Type.GetType("Mono.Runtime") != null);

		private PropertyGridPanel _panel;

		internal PropertyBag(PropertyGridPanel panel)
		{
			_panel = panel;
		}

		internal PropertyGridPanel Panel
		{
			get { return _panel; }
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			PropertySpec[] specs = _panel.GetSpecs();
			ArrayList descriptors = new ArrayList();
			Hashtable usedNames = new Hashtable();
			for (int i = 0; i < specs.Length; i++)
			{
				PropertySpec spec = specs[i];
				if (spec.State == DisplayState.Hidden)
					continue;

				// Names repeat across categories, and the grid finds rows by name, so each
				// property gets a unique name; the label shown is the spec's name.
				string name = spec.Category + "/" + spec.Name;
				if (usedNames.Contains(name))
					name = name + "#" + i;
				usedNames[name] = null;

				bool editable = PropertySpecDescriptor.IsEditable(spec.State);
				ArrayList attrs = new ArrayList();
				if (spec.Category != null)
					attrs.Add(new CategoryAttribute(spec.Category));
				if (spec.Description != null)
					attrs.Add(new DescriptionAttribute(spec.Description));
				if (spec.DefaultValue != null)
					attrs.Add(new DefaultValueAttribute(spec.DefaultValue));
				attrs.Add(new ReadOnlyAttribute(!editable));
				attrs.Add(new RefreshPropertiesAttribute(RefreshProperties.All));

				descriptors.Add(new PropertySpecDescriptor(this, spec, name, spec.Name,
					(Attribute[])attrs.ToArray(typeof(Attribute))));
			}
			if (_labelsSortedByGrid)
			{
				for (int i = 0; i < descriptors.Count; i++)
				{
					PropertySpecDescriptor descriptor = (PropertySpecDescriptor)descriptors[i];
					descriptor.SetLabel(new string('\u200B', descriptors.Count - i) + descriptor.DisplayName);
				}
			}
			return new PropertyDescriptorCollection(
				(PropertyDescriptor[])descriptors.ToArray(typeof(PropertyDescriptor)));
		}

		public PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(new Attribute[0]);
		}

		public AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		public string GetComponentName()
		{
			return _panel.Text;
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return null;
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return null;
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}
	}

	/// <summary>
	/// One spec as a property: its type, converter and editor as the spec names them, read-only
	/// unless its state is editable, and its value read and written through the panel.
	/// </summary>
	internal class PropertySpecDescriptor : PropertyDescriptor
	{
		private PropertyBag _bag;
		private PropertySpec _spec;
		private Type _type;
		private TypeConverter _converter;
		private bool _hasOwnConverter;
		private bool _editable;
		private object _editor = null;
		private string _label;

		internal PropertySpecDescriptor(PropertyBag bag, PropertySpec spec, string name, string label, Attribute[] attrs)
			: base(name, attrs)
		{
			_bag = bag;
			_spec = spec;
			_label = label;
			_type = spec.ResolveType();
			_editable = IsEditable(spec.State);

			_converter = null;
			if (spec.ConverterTypeName != null)
			{
				Type converterType = Type.GetType(spec.ConverterTypeName, false);
				if (converterType != null)
					_converter = (TypeConverter)Activator.CreateInstance(converterType);
			}
			_hasOwnConverter = (_converter != null);
			if (_converter == null)
				_converter = TypeDescriptor.GetConverter(_type);
		}

		/// <summary>
		/// True for the states whose rows can be edited.
		/// </summary>
		internal static bool IsEditable(DisplayState state)
		{
			return state == DisplayState.ReadWrite;
		}

		public override Type ComponentType
		{
			get { return typeof(PropertyBag); }
		}

		public override Type PropertyType
		{
			get { return _type; }
		}

		public override bool IsReadOnly
		{
			get { return !_editable; }
		}

		public override string DisplayName
		{
			get { return _label; }
		}

		internal void SetLabel(string label)
		{
			_label = label;
		}

		public override TypeConverter Converter
		{
			get { return _converter; }
		}

		public override object GetEditor(Type editorBaseType)
		{
			// A locked row offers no editor, so no dialog can change it.
			if (!_editable)
				return null;
			if (_spec.EditorTypeName == null)
				return base.GetEditor(editorBaseType);
			if (_editor == null)
			{
				Type editorType = Type.GetType(_spec.EditorTypeName, false);
				if (editorType != null)
					_editor = Activator.CreateInstance(editorType);
			}
			if (_editor != null && editorBaseType.IsInstanceOfType(_editor))
				return _editor;
			return base.GetEditor(editorBaseType);
		}

		public override object GetValue(object component)
		{
			object value = _bag.Panel.ReadValue(_spec);
			// A row whose type was narrowed to another enum (TypeName) may still be handed the
			// wider enum's value; it is shown as the enum member with the same number.
			if (!_hasOwnConverter && value != null && _type.IsEnum && value.GetType() != _type
				&& (value is Enum || value.GetType().IsPrimitive))
			{
				try
				{
					value = Enum.ToObject(_type, Convert.ChangeType(value, Enum.GetUnderlyingType(_type)));
				}
				catch (InvalidCastException)
				{
				}
				catch (OverflowException)
				{
				}
			}
			return value;
		}

		public override void SetValue(object component, object value)
		{
			if (!_editable)
				return;
			_bag.Panel.WriteValue(_spec, value);
			OnValueChanged(component, EventArgs.Empty);
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
