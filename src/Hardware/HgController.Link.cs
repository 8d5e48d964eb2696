// The hardware members of the CPRI link, its SFP modules and SERDES, and the two marker outputs.
using System;
using Agilent.BasebandStudio.N5103.Link;

namespace Agilent.BasebandStudio.N5103.Hardware
{
	public abstract partial class HgController
	{
		#region Link

		/// <summary>
		/// Enables the link: the link state machine runs its setup while this is set.
		/// </summary>
		public bool LinkEnable
		{
			get { return ReadRegister("LinkEnable") != 0; }
			set { WriteRegister("LinkEnable", value ? 1u : 0u); }
		}

		/// <summary>
		/// The mode the link is set up in.
		/// </summary>
		public LinkType LinkType
		{
			get { return (LinkType)ReadRegister("LinkType"); }
			set { WriteRegister("LinkType", (uint)value); }
		}

		/// <summary>
		/// True when the tester is the REC end of the link, false when it is the RE end.
		/// </summary>
		public bool LinkIsRec
		{
			set { WriteRegister("LinkIsRec", value ? 1u : 0u); }
		}

		/// <summary>
		/// The state the link setup has reached.
		/// </summary>
		public virtual LinkSetupState LinkState
		{
			get { return (LinkSetupState)ReadRegister("LinkState"); }
		}

		/// <summary>
		/// The BFN (NodeB frame number) count of the link.
		/// </summary>
		public int BfnCount
		{
			get { return (int)ReadRegister("LinkBfnCount"); }
		}

		#endregion

		#region L1 in-band bits: sent on the downlink, received on the uplink

		/// <summary>
		/// The reset request bit sent to the RE.
		/// </summary>
		public SetClearBit L1TxResetRequest
		{
			set { WriteRegister("L1TxResetRequest", (uint)value); }
		}

		/// <summary>
		/// The SDI bit sent.
		/// </summary>
		public SetClearBit L1TxSdi
		{
			set { WriteRegister("L1TxSdi", (uint)value); }
		}

		/// <summary>
		/// The RAI bit sent.
		/// </summary>
		public SetClearBit L1TxRai
		{
			set { WriteRegister("L1TxRai", (uint)value); }
		}

		/// <summary>
		/// The reset acknowledge bit received from the RE.
		/// </summary>
		public SetClearBit L1RxResetAck
		{
			get { return ReadBit("L1RxResetAck"); }
		}

		/// <summary>
		/// Loss of signal: at least 16 8B/10B violations in a hyperframe.
		/// </summary>
		public SetClearBit L1RxLos
		{
			get { return ReadBit("L1RxLos"); }
		}

		/// <summary>
		/// Loss of frame: the hyperframe alignment cannot be reached or was lost.
		/// </summary>
		public SetClearBit L1RxLof
		{
			get { return ReadBit("L1RxLof"); }
		}

		/// <summary>
		/// The RAI bit received.
		/// </summary>
		public SetClearBit L1RxRai
		{
			get { return ReadBit("L1RxRai"); }
		}

		/// <summary>
		/// The SDI bit received.
		/// </summary>
		public SetClearBit L1RxSdi
		{
			get { return ReadBit("L1RxSdi"); }
		}

		private SetClearBit ReadBit(string name)
		{
			if(ReadRegister(name) != 0)
			{
				return SetClearBit.Set;
			}
			return SetClearBit.Clear;
		}

		#endregion

		#region Reference clock

		/// <summary>
		/// Internal: the PLL makes the reference clock from the SERDES and rate; External: connector 5.
		/// </summary>
		public InternalExternalType ReferenceClockSource
		{
			set { WriteRegister("RefClockSource", (uint)value); }
		}

		/// <summary>
		/// Internal: the on-board 40 MHz; External: connector 5 at ExternalReferenceFrequency.
		/// </summary>
		public InternalExternalType ReferenceFrequencySource
		{
			set { WriteRegister("RefFrequencySource", (uint)value); }
		}

		/// <summary>
		/// The frequency of the external reference.
		/// </summary>
		public ReferenceFrequencyOption ExternalReferenceFrequency
		{
			set { WriteRegister("ExtRefFrequency", (uint)value); }
		}

		/// <summary>
		/// True while the reference clock is locked.
		/// </summary>
		public bool ReferenceClockLock
		{
			get { return ReadRegister("RefClockLock") != 0; }
		}

		#endregion

		#region SFP modules

		/// <summary>
		/// True when a module sits in the cage.
		/// </summary>
		public bool GetSfpPresent(SfpModuleOption sfp)
		{
			if(sfp == SfpModuleOption.Sfp1)
			{
				return Sfp1Present;
			}
			return Sfp2Present;
		}

		/// <summary>
		/// The module's serial ID options byte (SFF-8472 byte 65): bit 5 rate select, bit 4 TX
		/// disable, bit 3 TX fault, bits 2 and 1 loss of signal are implemented.
		/// </summary>
		public byte GetSfpOptions(SfpModuleOption sfp)
		{
			string memory = "Sfp1Eeprom";
			if(sfp == SfpModuleOption.Sfp2)
			{
				memory = "Sfp2Eeprom";
			}
			return (byte)ReadMemory(memory, 65, 1)[0];
		}

		/// <summary>
		/// The module's receiver loss of signal.
		/// </summary>
		public bool GetSfpRxLos(SfpModuleOption sfp)
		{
			return ReadRegister(SfpRegister(sfp, "RxLos")) != 0;
		}

		/// <summary>
		/// The module's transmitter fault.
		/// </summary>
		public bool GetSfpTxFault(SfpModuleOption sfp)
		{
			return ReadRegister(SfpRegister(sfp, "TxFault")) != 0;
		}

		/// <summary>
		/// Enables or disables the module's transmitter.
		/// </summary>
		public void SetSfpTransmitEnabled(SfpModuleOption sfp, bool enabled)
		{
			WriteRegister(SfpRegister(sfp, "TxEnable"), enabled ? 1u : 0u);
		}

		/// <summary>
		/// Selects the module's full or reduced receiver bandwidth.
		/// </summary>
		public void SetSfpRateSelect(SfpModuleOption sfp, RateOption rate)
		{
			WriteRegister(SfpRegister(sfp, "RateSelect"), (uint)rate);
		}

		private static string SfpRegister(SfpModuleOption sfp, string name)
		{
			if(sfp == SfpModuleOption.Sfp1)
			{
				return "Sfp1" + name;
			}
			return "Sfp2" + name;
		}

		#endregion

		#region SERDES of SFP #1 (PMC) and SFP #2 (TLK)

		/// <summary>
		/// Enables the PMC SERDES.
		/// </summary>
		public bool PmcEnabled
		{
			set { WriteRegister("PmcEnabled", value ? 1u : 0u); }
		}

		/// <summary>
		/// The line bit rate of the PMC SERDES.
		/// </summary>
		public PmcBitRate PmcLineBitRate
		{
			set { WriteRegister("PmcBitRate", (uint)value); }
		}

		/// <summary>
		/// Turns the PMC transmit pre-emphasis on.
		/// </summary>
		public bool PmcPreEmphasisEnabled
		{
			set { WriteRegister("PmcPreEmphasis", value ? 1u : 0u); }
		}

		/// <summary>
		/// Turns the PMC receive equalization on.
		/// </summary>
		public bool PmcEqualizationEnabled
		{
			set { WriteRegister("PmcEqualization", value ? 1u : 0u); }
		}

		/// <summary>
		/// The pre-emphasis level, or the output current when pre-emphasis is off: 0..3.
		/// </summary>
		public int PmcAmplitudeControl
		{
			set { WriteRegister("PmcAmplitude", (uint)value); }
		}

		/// <summary>
		/// The internal loopback of the PMC SERDES.
		/// </summary>
		public Loopback PmcLoopback
		{
			set { WriteRegister("PmcLoopback", (uint)value); }
		}

		/// <summary>
		/// Enables the TLK SERDES.
		/// </summary>
		public bool TlkEnabled
		{
			set { WriteRegister("TlkEnabled", value ? 1u : 0u); }
		}

		/// <summary>
		/// The line bit rate of the TLK SERDES.
		/// </summary>
		public TlkBitRate TlkLineBitRate
		{
			set { WriteRegister("TlkBitRate", (uint)value); }
		}

		/// <summary>
		/// The internal loopback of the TLK SERDES.
		/// </summary>
		public Loopback TlkLoopback
		{
			set { WriteRegister("TlkLoopback", (uint)value); }
		}

		/// <summary>
		/// The TLK SERDES receiver loss of signal.
		/// </summary>
		public bool TlkRxLos
		{
			get { return ReadRegister("TlkRxLos") != 0; }
		}

		#endregion

		#region Marker outputs (marker 0 = Marker 1, marker 1 = Marker 2)

		/// <summary>
		/// Turns the marker output on or off.
		/// </summary>
		public void SetMarkerMode(int marker, MarkerModeType mode)
		{
			WriteRegister(MarkerRegister(marker, "Mode"), (uint)mode);
		}

		/// <summary>
		/// The event the marker marks.
		/// </summary>
		public void SetMarkerEvent(int marker, MarkerEventType markerEvent)
		{
			WriteRegister(MarkerRegister(marker, "Event"), (uint)markerEvent);
		}

		/// <summary>
		/// The delay of the marker after its event in Tc/32 counts, latency included.
		/// </summary>
		public void SetMarkerOffset(int marker, uint offset)
		{
			WriteRegister(MarkerRegister(marker, "Offset"), offset);
		}

		/// <summary>
		/// The polarity of the marker output.
		/// </summary>
		public void SetMarkerPolarity(int marker, PolarityType polarity)
		{
			WriteRegister(MarkerRegister(marker, "Polarity"), (uint)polarity);
		}

		private static string MarkerRegister(int marker, string name)
		{
			return "Marker" + (marker + 1) + name;
		}

		#endregion
	}

	public partial class HgSimulated
	{
		/// <summary>
		/// With loopback the link meets itself, so once enabled it reaches the operating state of
		/// its link type.
		/// </summary>
		public override LinkSetupState LinkState
		{
			get
			{
				if(_loopback && LinkEnable)
				{
					if(LinkType == LinkType.Passive)
					{
						return LinkSetupState.PassiveMode;
					}
					return LinkSetupState.ActiveMode;
				}
				return base.LinkState;
			}
		}
	}
}
