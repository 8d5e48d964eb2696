// Stand-in for the maker's property-grid library, which can't be had: converters that show a
// number with its unit and read it back.
namespace Agilent.BasebandStudio.PropertyGridLibrary
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	/// Shows a time held in seconds as nanoseconds with GetPrecision() decimals and an " ns"
	/// suffix, and reads such text back as seconds.
	/// </summary>
	public class TimeConverter : TypeConverter
	{
		private const double NanosecondsPerSecond = 1e9;

		/// <summary>
		/// The number of decimals shown. The base shows whole nanoseconds.
		/// </summary>
		public virtual int GetPrecision()
		{
			return 0;
		}

		/// <summary>
		/// Text can be read back.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Reads "12.5 ns" (the unit may be left out) as 12.5e-9 seconds.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null)
				return base.ConvertFrom(context, culture, value);
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			text = text.Trim();
			if (text.EndsWith("ns", StringComparison.OrdinalIgnoreCase))
				text = text.Substring(0, text.Length - 2).Trim();
			double nanoseconds = Double.Parse(text, NumberStyles.Float, culture);
			return nanoseconds / NanosecondsPerSecond;
		}

		/// <summary>
		/// Shows seconds as nanoseconds, for example 2.604e-7 as "260 ns" with no decimals.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string))
				return base.ConvertTo(context, culture, value, destinationType);
			if (value == null)
				return String.Empty;
			if (value is string)
				return value;
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			double nanoseconds = Convert.ToDouble(value, culture) * NanosecondsPerSecond;
			return nanoseconds.ToString("F" + GetPrecision().ToString(CultureInfo.InvariantCulture), culture) + " ns";
		}
	}

	/// <summary>
	/// Shows a rate held in bit/s as "bps", "kbps" or "Mbps" text with two decimals, and reads
	/// such text back as a double in bit/s.
	/// </summary>
	public class BpsConverter : TypeConverter
	{
		/// <summary>
		/// Text can be read back.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Reads "960 kbps", "1.92 Mbps" or a plain number of bit/s.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null)
				return base.ConvertFrom(context, culture, value);
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			text = text.Trim();
			double multiplier = 1.0;
			if (text.EndsWith("bps", StringComparison.OrdinalIgnoreCase))
			{
				text = text.Substring(0, text.Length - 3).Trim();
				if (text.EndsWith("M", StringComparison.OrdinalIgnoreCase))
				{
					multiplier = 1e6;
					text = text.Substring(0, text.Length - 1).Trim();
				}
				else if (text.EndsWith("k", StringComparison.OrdinalIgnoreCase))
				{
					multiplier = 1e3;
					text = text.Substring(0, text.Length - 1).Trim();
				}
			}
			return Double.Parse(text, NumberStyles.Float, culture) * multiplier;
		}

		/// <summary>
		/// Shows 240000 as "240.00 kbps" and 1920000 as "1.92 Mbps".
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string))
				return base.ConvertTo(context, culture, value, destinationType);
			if (value == null)
				return String.Empty;
			if (value is string)
				return value;
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			double bps = Convert.ToDouble(value, culture);
			double magnitude = Math.Abs(bps);
			if (magnitude >= 1e6)
				return (bps / 1e6).ToString("F2", culture) + " Mbps";
			if (magnitude >= 1e3)
				return (bps / 1e3).ToString("F2", culture) + " kbps";
			return bps.ToString("F2", culture) + " bps";
		}
	}
}
