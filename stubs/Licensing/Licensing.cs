// Stand-in for the maker's licensing library, which can't be had. The licence server it talks
// to is not available either, so this provider grants no licence at all: every check fails.
namespace Agilent.BasebandStudio.Licensing
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Names the licensed option, and its version, that a class stands for.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class LicensedFeatureAttribute : Attribute
	{
		private string _feature;
		private string _version;

		/// <summary>
		/// The option and its version, as the licensed class names them.
		/// </summary>
		public LicensedFeatureAttribute(string feature, string version)
		{
			_feature = feature;
			_version = version;
		}

		/// <summary>
		/// The licensed option.
		/// </summary>
		public string Feature
		{
			get { return _feature; }
		}

		/// <summary>
		/// The option's version.
		/// </summary>
		public string Version
		{
			get { return _version; }
		}
	}

	/// <summary>
	/// The licence provider named by [LicenseProvider] on a licensed class. It stands in for the
	/// licence server, which is not available, and so refuses every licence.
	/// </summary>
	public class N5101ALicenseProvider : LicenseProvider
	{
		private static string _barcode = null;

		/// <summary>
		/// Created by LicenseManager.
		/// </summary>
		public N5101ALicenseProvider()
		{
		}

		/// <summary>
		/// The instrument's bar code the next checks are made for.
		/// </summary>
		public static string Barcode
		{
			get { return _barcode; }
			set { _barcode = value; }
		}

		/// <summary>
		/// Always refuses: returns null, or throws LicenseException when allowExceptions is true.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (!allowExceptions)
				return null;

			string feature = "(unnamed option)";
			if (type != null)
			{
				object[] attrs = type.GetCustomAttributes(typeof(LicensedFeatureAttribute), false);
				if (attrs.Length > 0)
				{
					LicensedFeatureAttribute licensed = (LicensedFeatureAttribute)attrs[0];
					feature = licensed.Feature + " " + licensed.Version;
				}
			}
			throw new LicenseException(type, instance,
				"No licence server is available: " + feature + " is not licensed for instrument " + _barcode + ".");
		}
	}
}
