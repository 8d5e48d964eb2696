// The C&M settings' enums and the C&M controller's event delegates.
using System;
using Agilent.BasebandStudio.N5103.CommonUtilities;

namespace Agilent.BasebandStudio.N5103.CAndM
{
	/// <summary>
	/// What becomes of the C&amp;M bit rate when the CPRI line rate changes.
	/// </summary>
	public enum BitRateAdjustment
	{
		/// <summary>The highest bit rate valid at the new line rate.</summary>
		Auto = 0,
		/// <summary>Unchanged while still valid, else the highest bit rate valid at the new line rate.</summary>
		Manual = 1
	}

	/// <summary>
	/// What starts a C&amp;M capture.
	/// </summary>
	public enum CmUplinkTriggerModeOption
	{
		/// <summary>The capture starts at once.</summary>
		Immediate = 0,
		/// <summary>The capture starts on the 16-bit trigger pattern in the received C&amp;M.</summary>
		PatternBased = 1
	}

	/// <summary>
	/// The C&amp;M channels of CPRI: the slow (HDLC) and the fast (Ethernet) link.
	/// </summary>
	public enum CAndMChannel
	{
		/// <summary>The slow C&amp;M link.</summary>
		Hdlc = 0,
		/// <summary>The fast C&amp;M link.</summary>
		Ethernet = 1
	}

	/// <summary>
	/// Raised when a C&amp;M playback has been sent.
	/// </summary>
	public delegate void CAndMSendCompletedHandler(object sender, EventArgs e);

	/// <summary>
	/// Raised when a C&amp;M capture has been received.
	/// </summary>
	public delegate void CAndMReceiveCompletedHandler(object sender, EventArgs e);

	/// <summary>
	/// Raised when a C&amp;M capture starts and when it ends.
	/// </summary>
	public delegate void CAndMReceiveActiveChangedHandler(object sender, CAndMReceiveActiveChangedEventArgs e);
}
