// The BER measurement's enums and the state-change delegate.
using System;

namespace Agilent.BasebandStudio.N5103.BER
{
	/// <summary>
	/// Data pattern of the uplink DPDCH. PN9/RMC_12_2kbps are the grid's spellings of
	/// Pn9/Rmc122Kbps.
	/// </summary>
	public enum DPDCHDataType
	{
		Pn9 = 0,
		PN9 = Pn9,
		Rmc122Kbps = 1,
		RMC_12_2kbps = Rmc122Kbps
	}

	/// <summary>
	/// The channel measured: the DPDCH (PN9 data) or a transport channel of the RMC 12.2 kbps.
	/// The values are those of the grid's own choice lists.
	/// </summary>
	public enum TargetChannel : int
	{
		DPDCH = 0,
		DCH1 = 1,
		DCH2 = 2
	}

	/// <summary>
	/// Bit error rate or block error rate. The values are those of the grid's own choice lists.
	/// </summary>
	public enum MeasurementType : int
	{
		BER = 0,
		BLER = 1
	}

	/// <summary>
	/// The result against the pass/fail limit; None until bits or blocks have been counted.
	/// </summary>
	public enum PassFail
	{
		None,
		Pass,
		Fail
	}

	/// <summary>
	/// How the demodulator finds the 3GPP frame. Auto: by itself. Manual: at the external frame
	/// trigger plus the frame trigger delay. Calibration: by itself, measuring the delay from the
	/// external frame trigger to the frame for Manual.
	/// </summary>
	public enum FrameSynchronizationMode
	{
		Auto = 0,
		Manual = 1,
		Calibration = 2
	}

	/// <summary>
	/// Single: a measurement ends when the number of bits or blocks is reached. Continuous: a new
	/// measurement then starts, and the result of the last one is kept on show.
	/// </summary>
	public enum MeasurementMode
	{
		Single,
		Continuous
	}

	/// <summary>
	/// Diagnostic dump of the demodulated DPDCH bits to the diag file.
	/// </summary>
	public enum BerDiagDemodCapture
	{
		Disabled = 0,
		Bin = 1,
		Txt = 2
	}

	/// <summary>
	/// The states of a BER run: OutOfSync (no sync requested), Sync (the demodulator is looking
	/// for sync), Ready (in sync, a measurement can start), Run (measuring).
	/// </summary>
	public enum BerInternalState
	{
		OutOfSync,
		Sync,
		Ready,
		Run
	}

	/// <summary>
	/// Raised when the BER state changes; the state machine holds the new state.
	/// </summary>
	public delegate void BERStateChangedEventHandler(object sender, EventArgs e);
}
