// How a sample sits in the output sample width: the Alignment column of the downlink table.
using System;

namespace Agilent.BasebandStudio.N5103.FrameBuilder
{
	/// <summary>
	/// How a waveform sample of 16 bits is fitted to the output sample width.
	/// </summary>
	public enum AlignOption
	{
		/// <summary>
		/// "Trailing Zeros": the most significant bits line up. A wider output gets zeros below
		/// the sample; a narrower one keeps the sample's top bits.
		/// </summary>
		Left,
		/// <summary>
		/// "Leading Zeros": the least significant bits line up. A wider output gets zeros above
		/// the sample; a narrower one keeps the sample's bottom bits.
		/// </summary>
		Right
	}
}
