// The uplink's enums and the capture-complete delegate.
using System;

namespace Agilent.BasebandStudio.N5103.Uplink
{
	/// <summary>
	/// The number of bits of an I or a Q sample in the uplink CPRI data (4 to 10, the CPRI uplink
	/// range). The value is that number of bits.
	/// </summary>
	public enum SampleWidth
	{
		WIDTH_21 = 4,
		WIDTH_24 = 5,
		WIDTH_27 = 6,
		WIDTH_30 = 7,
		WIDTH_33 = 8,
		WIDTH_36 = 9,
		WIDTH_39 = 10
	}

	/// <summary>
	/// Where captured uplink data goes. FILE and DISK are one destination: the samples are
	/// captured to PC RAM and then written to the disk file. VSA, DISK and BER are the grid's
	/// choices, in its order; GENERATOR_COPY is not offered there.
	/// </summary>
	public enum DestinationTypeEnum
	{
		DISK = 0,
		FILE = DISK,
		VSA = 1,
		BER = 2,
		GENERATOR_COPY = 3
	}

	/// <summary>
	/// Raised when a capture has completed.
	/// </summary>
	public delegate void UplinkCaptureCompleteHandler(object sender, EventArgs e);
}
