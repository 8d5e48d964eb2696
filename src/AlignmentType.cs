/*
 * Pairs a display name with a frame-builder alignment option; both are set only through the
 * constructor and exposed read-only.
 */
using PFPGA = Agilent.BasebandStudio.N5103.FrameBuilder;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	///   Structures for Conf figuration and Management 
	/// </summary>

	public struct AlignmentType
	{
		private string _displayName;
		private PFPGA.AlignOption _refType;

		/// <summary>
		/// A default-constructed instance has a null name and the option's zero value.
		/// </summary>
		public AlignmentType(string name, PFPGA.AlignOption referenceType)
		{
			_displayName = name;
			_refType = referenceType;
		}

		public string Display
		{
			get { return _displayName; }
		}

		public PFPGA.AlignOption ReferenceType
		{
			get { return _refType; }
		}
	}

}
