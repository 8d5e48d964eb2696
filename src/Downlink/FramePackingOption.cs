// How the AxC containers sit in the IQ data block of a CPRI basic frame (downlink and uplink).
using System;

namespace Agilent.BasebandStudio.N5103.Downlink
{
	/// <summary>
	/// Packed position: the AxC containers of a basic frame follow each other in ascending AxC
	/// order. Flexible position: the W (word) and B (bit) addresses give where the first bit of the
	/// AxC container is. PackedPosition is the uplink view's spelling of Packed.
	/// </summary>
	public enum FramePackingOption
	{
		Packed = 0,
		PackedPosition = Packed,
		Flexible = 1
	}
}
