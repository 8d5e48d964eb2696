// Stand-in for the maker's property-grid library, which can't be had: the row description
// (PropertySpec), the arguments of a value read or write (PropertySpecEventArgs) and the row
// states (DisplayState) that PropertyGridPanel shows.
namespace Agilent.BasebandStudio.PropertyGridLibrary
{
	using System;

	/// <summary>
	/// How a row of a PropertyGridPanel is shown. The callers spell the same behaviour in
	/// several ways; the spellings of one behaviour are aliases of one value.
	/// </summary>
	public enum DisplayState
	{
		/// <summary>Shown and editable. The state of a new spec.</summary>
		ReadWrite = 0,
		/// <summary>Same as ReadWrite.</summary>
		READ_WRITE = ReadWrite,
		/// <summary>Same as ReadWrite.</summary>
		Writeable = ReadWrite,
		/// <summary>Same as ReadWrite.</summary>
		Default = ReadWrite,
		/// <summary>Same as ReadWrite.</summary>
		enabled = ReadWrite,
		/// <summary>Same as ReadWrite.</summary>
		Normal = ReadWrite,

		/// <summary>Shown, not editable.</summary>
		ReadOnly = 1,
		/// <summary>Same as ReadOnly.</summary>
		READ_ONLY = ReadOnly,
		/// <summary>Same as ReadOnly.</summary>
		Readonly = ReadOnly,

		/// <summary>Shown greyed, not editable.</summary>
		Disabled = 2,
		/// <summary>Same as Disabled.</summary>
		Disable = Disabled,
		/// <summary>Same as Disabled.</summary>
		disabled = Disabled,

		/// <summary>Not shown. The spec keeps its place in the panel's list.</summary>
		Hidden = 3,
		/// <summary>Same as Hidden.</summary>
		Invisible = Hidden,

		/// <summary>Shown but locked: not editable.</summary>
		None = 4
	}

	/// <summary>
	/// One row of a PropertyGridPanel: its name, value type, category, help text, initial value
	/// and, optionally, the editor and converter that show and edit it. Specs are compared by
	/// reference.
	/// </summary>
	public class PropertySpec
	{
		private string _name;
		private Type _type;
		private string _typeName;
		private string _category;
		private string _description;
		private object _defaultValue;
		private string _editorTypeName;
		private string _converterTypeName;
		private DisplayState _state = DisplayState.ReadWrite;

		/// <summary>
		/// A row of the given type with no initial value.
		/// </summary>
		public PropertySpec(string name, Type type, string category, string description)
			: this(name, type, category, description, null, null, null)
		{
		}

		/// <summary>
		/// A row of the given type; defaultValue is the value a read starts from.
		/// </summary>
		public PropertySpec(string name, Type type, string category, string description, object defaultValue)
			: this(name, type, category, description, defaultValue, null, null)
		{
		}

		/// <summary>
		/// A row with its own UITypeEditor and TypeConverter; either may be null to use the
		/// ones of the value type.
		/// </summary>
		public PropertySpec(string name, Type type, string category, string description, object defaultValue,
			Type editor, Type typeConverter)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (type == null)
				throw new ArgumentNullException("type");
			_name = name;
			_type = type;
			_typeName = type.AssemblyQualifiedName;
			_category = category;
			_description = description;
			_defaultValue = defaultValue;
			if (editor != null)
				_editorTypeName = editor.AssemblyQualifiedName;
			if (typeConverter != null)
				_converterTypeName = typeConverter.AssemblyQualifiedName;
		}

		/// <summary>
		/// The row's label.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// The assembly-qualified name of the value type. Setting it changes the type the row
		/// is shown and edited as from the next refresh on.
		/// </summary>
		public string TypeName
		{
			get { return _typeName; }
			set { _typeName = value; }
		}

		/// <summary>
		/// How the row is shown. It may be changed before or after the spec is added; a panel
		/// showing the row shows the new state at once.
		/// </summary>
		public DisplayState State
		{
			get { return _state; }
			set
			{
				if (_state == value)
					return;
				_state = value;
				if (StateChanged != null)
					StateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raised when State changes, for the panels that hold the spec.
		/// </summary>
		internal event EventHandler StateChanged;

		internal string Category
		{
			get { return _category; }
		}

		internal string Description
		{
			get { return _description; }
		}

		internal object DefaultValue
		{
			get { return _defaultValue; }
		}

		internal string EditorTypeName
		{
			get { return _editorTypeName; }
		}

		internal string ConverterTypeName
		{
			get { return _converterTypeName; }
		}

		/// <summary>
		/// The type TypeName names, or the type given to the constructor when TypeName names
		/// no loadable type.
		/// </summary>
		internal Type ResolveType()
		{
			Type t = null;
			if (_typeName != null)
				t = Type.GetType(_typeName, false);
			if (t == null)
				t = _type;
			return t;
		}
	}

	/// <summary>
	/// The spec being read or written and its value. On a read, Value starts as the spec's
	/// initial value and the panel returns what the handler leaves there; on a write, Value
	/// holds the value the grid's converter or editor produced.
	/// </summary>
	public class PropertySpecEventArgs : EventArgs
	{
		private PropertySpec _property;
		private object _value;

		/// <summary>
		/// Arguments for the given spec and value.
		/// </summary>
		public PropertySpecEventArgs(PropertySpec property, object val)
		{
			_property = property;
			_value = val;
		}

		/// <summary>
		/// The spec instance that was added to the panel.
		/// </summary>
		public PropertySpec Property
		{
			get { return _property; }
		}

		/// <summary>
		/// The value read or to be written.
		/// </summary>
		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}
	}
}
