// Stand-in for the maker's property-grid library, which can't be had: the base of the
// converters that show a fixed list of values under their own labels.
namespace Agilent.BasebandStudio.PropertyGridLibrary
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	/// Shows the values of GetStandardValues under the labels of GetEnumItems: label i stands for
	/// value i. A subclass lists the values and the labels; it overrides the two index hooks only
	/// when the plain position mapping does not fit.
	/// </summary>
	public abstract class EnumTypeConverter : TypeConverter
	{
		/// <summary>
		/// The labels, in the order of GetStandardValues. The base gives each value's own text.
		/// </summary>
		public virtual string[] GetEnumItems()
		{
			StandardValuesCollection values = GetStandardValues(null);
			if (values == null)
				return new string[0];
			string[] items = new string[values.Count];
			for (int i = 0; i < values.Count; i++)
				items[i] = Convert.ToString(values[i], CultureInfo.CurrentCulture);
			return items;
		}

		/// <summary>
		/// Turns the index of a label into the number of the value it stands for. The base
		/// returns the number of the standard value at that index.
		/// </summary>
		protected virtual int ConvertPropertyEnumIndexToInternalEnumValue(int index)
		{
			StandardValuesCollection values = GetStandardValues(null);
			if (values == null || index < 0 || index >= values.Count)
				throw new ArgumentOutOfRangeException("index", index, "No value at this position.");
			return Convert.ToInt32(values[index], CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Turns the number of a value into the index of its label. The base returns the
		/// position of the standard value with that number, or -1 when there is none.
		/// </summary>
		protected virtual int ConvertInternalEnumValueToPropertyEnumIndex(int value)
		{
			StandardValuesCollection values = GetStandardValues(null);
			if (values == null)
				return -1;
			for (int i = 0; i < values.Count; i++)
			{
				if (Convert.ToInt32(values[i], CultureInfo.InvariantCulture) == value)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// The values are offered as a list.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Only the listed values can be chosen.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Labels can be turned back into values.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Turns a label into its value, typed like the standard values (an enum member, or a
		/// bool for true/false lists).
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null)
			{
				// A value that already has the type of the listed values needs no conversion.
				StandardValuesCollection known = GetStandardValues(context);
				if (value != null && known != null && known.Count > 0 && known[0] != null
					&& known[0].GetType() == value.GetType())
					return value;
				return base.ConvertFrom(context, culture, value);
			}

			int index = Array.IndexOf(GetEnumItems(), text);
			if (index < 0)
				throw new FormatException("'" + text + "' is not one of the listed values.");
			int number = ConvertPropertyEnumIndexToInternalEnumValue(index);

			StandardValuesCollection values = GetStandardValues(context);
			if (values == null || values.Count == 0 || values[0] == null)
				return number;
			Type elementType = values[0].GetType();
			if (elementType.IsEnum)
				return Enum.ToObject(elementType, number);
			if (elementType == typeof(bool))
				return number != 0;
			return Convert.ChangeType(number, elementType, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Shows a value as its label; a value with no label is shown as its own text.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string))
				return base.ConvertTo(context, culture, value, destinationType);
			if (value == null)
				return String.Empty;
			if (value is string)
				return value;

			int index = ConvertInternalEnumValueToPropertyEnumIndex(Convert.ToInt32(value, CultureInfo.InvariantCulture));
			string[] items = GetEnumItems();
			if (index >= 0 && index < items.Length)
				return items[index];
			return value.ToString();
		}
	}
}
