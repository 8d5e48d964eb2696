// The instrument's settings as the views and controllers name them. Where two spellings are in
// use, the second is an alias of the same value.
using System;

namespace Agilent.BasebandStudio.N5103.Hardware
{
	/// <summary>
	/// HDLC bit rate of the C&amp;M channel, in the order of its converters' lists.
	/// </summary>
	public enum HdlcRate
	{
		_zero = 0,
		NO_HDLC = _zero,
		_240k = 1,
		HDLC_240KHz = _240k,
		_480k = 2,
		HDLC_480KHz = _480k,
		_960k = 3,
		HDLC_960KHz = _960k,
		_1920k = 4,
		HDLC_1_92MHz = _1920k,
		_3840k = 5,
		HDLC_3_84MHz = _3840k,
		_error = 6,
		Invalid = _error
	}

	/// <summary>
	/// Samples per chip.
	/// </summary>
	public enum OverSamplingRatio
	{
		OSR_2 = 2,
		OSR_4 = 4
	}

	public enum MarkerModeType
	{
		Off,
		On
	}

	/// <summary>
	/// What a marker marks. The value is the row of the event in the marker correction tables.
	/// </summary>
	public enum MarkerEventType
	{
		TX_SYNC = 0,
		DL_BASIC = 1,
		DL_HYPER = 2,
		DL_NODEB = 3,
		RX_SYNC = 4,
		UL_BASIC = 5,
		UL_HYPER = 6,
		UL_NODEB = 7,
		CPRI_TIMING_MEASUREMENT_CLOCK = 8,
		TimingMeasureClock = CPRI_TIMING_MEASUREMENT_CLOCK,
		CPRI_RF_PULSE_DETECT = 9
	}

	public enum PolarityType
	{
		Positive,
		Negative
	}

	/// <summary>
	/// The start and stop triggers of a timing measurement. The value indexes the trigger
	/// correction table.
	/// </summary>
	public enum TriggerSource
	{
		ExtTrig1 = 0,
		EXT_TRIGGER_1 = ExtTrig1,
		ExtTrig2 = 1,
		EXT_TRIGGER_2 = ExtTrig2,
		RfPulse = 2,
		TxSyncStrobe = 3,
		DlBasicFrame = 4,
		DlHyperFrame = 5,
		DlNodeBFrame = 6,
		RxSyncStrobe = 7,
		UlBasicFrame = 8,
		UlHyperFrame = 9,
		UlNodeBFrame = 10
	}

	/// <summary>
	/// The SFP cage in use: #1 on the PMC SERDES, #2 on the TLK SERDES.
	/// </summary>
	public enum SfpModuleOption
	{
		Sfp1 = 0,
		SfpOption1 = Sfp1,
		Sfp2 = 1,
		SfpOption2 = Sfp2
	}

	/// <summary>
	/// The CPRI line rate: 614.4, 1228.8 and 2457.6 Mbit/s.
	/// </summary>
	public enum Rate
	{
		FourX_flexCPRI_2_7Mbps = 0,
		EightX_3_072Mbps = 1,
		SixteenX_6_144Mbps = 2
	}

	/// <summary>
	/// The SFP receiver bandwidth.
	/// </summary>
	public enum RateOption
	{
		Full,
		Reduced
	}

	/// <summary>
	/// Line rates of the PMC SERDES (SFP #1); the value is that of the same Rate.
	/// </summary>
	public enum PmcBitRate
	{
		Mbps1228_8 = 1,
		Mbps2457_6 = 2
	}

	/// <summary>
	/// Line rates of the TLK SERDES (SFP #2); the value is that of the same Rate.
	/// </summary>
	public enum TlkBitRate
	{
		Mbps614_4 = 0,
		Mbps1228_8 = 1
	}

	public enum Loopback
	{
		Off,
		On
	}

	public enum Equalization
	{
		None,
		Low,
		High
	}

	public enum InternalExternalType
	{
		External,
		Internal
	}

	public enum ReferenceFrequencyOption
	{
		Freq1_0000Mhz,
		Freq1_2288Mhz,
		Freq2_0000Mhz,
		Freq3_8400Mhz,
		Freq5_0000Mhz,
		Freq10_0000Mhz,
		Freq13_0000Mhz,
		Freq19_200000Mhz,
		Freq19_6608Mhz,
		Freq30_7200Mhz,
		Freq38_4000Mhz,
		Freq40_0000Mhz
	}

	/// <summary>
	/// The trigger ports whose cable delay the trigger delay table holds.
	/// </summary>
	public enum N5103_N5101A_CableID
	{
		TrigPortWaveform1Out = 0,
		TrigPortWaveform2Out = 1,
		TrigPortSfp1 = 2,
		TrigPortSfp2 = 3
	}
}
