// The controller of the CPRI link: its setup, L1 bits, SFP modules, SERDES, reference clock and status.
using System;
using System.Xml;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Uplink;

namespace Agilent.BasebandStudio.N5103.Link
{
	/// <summary>
	/// Sets up the CPRI link in active or passive mode over the selected SFP module and its SERDES,
	/// sends the downlink L1 bits, and follows the link state and the received L1 bits. The line
	/// rate is the bit rate of the selected module's SERDES; it and the selection are written to
	/// HgController.LineRate and HgController.SfpSelect, where the other controllers read them.
	/// </summary>
	public class LinkController : Controller
	{
		#region Fields

		private SfpController _sfp1;
		private SfpController _sfp2;

		private LinkType _linkType;
		private bool _isRec;
		private SetClearBit _requestREReset;
		private SetClearBit _sdiAlarm;
		private SetClearBit _raiAlarmDL;
		private SfpModuleOption _sfpModule;
		private InternalExternalType _referenceClockSource;
		private InternalExternalType _referenceFrequencySource;
		private ReferenceFrequencyOption _externalReferenceFrequency;

		private bool _linkEnabled = false;
		private Rate _lineRate;
		private bool _cAndMReceiveActive = false;
		private object _statusLock = new object();

		private LinkSetupState _currentState = LinkSetupState.Reset;
		private Status _linkStateStatus;
		private int _bfnCount = 0;
		private SetClearBit _acknowledgeREReset = SetClearBit.Clear;
		private SetClearBit _losAlarm = SetClearBit.Clear;
		private SetClearBit _lofAlarm = SetClearBit.Clear;
		private SetClearBit _raiAlarm = SetClearBit.Clear;
		private SetClearBit _viewSdiAlarm = SetClearBit.Clear;
		private bool _referenceClockLock = false;

		#endregion

		#region Events

		/// <summary>
		/// Raised when the link setup state read from the hardware changes.
		/// </summary>
		public event LinkStateChangedHandler OnLinkStateChanged;

		/// <summary>
		/// Raised when the line rate of the hardware changes, after HgController.LineRate is written.
		/// </summary>
		public event LinkRateChangedHandler OnLinkRateChanged;

		/// <summary>
		/// Raised when another SFP module is selected, after HgController.SfpSelect is written.
		/// </summary>
		public event SfpSelectionChangedEventHandler SfpSelectionChanged;

		#endregion

		/// <summary>
		/// Makes the link with its two SFP cages. The link needs nothing of the uplink.
		/// </summary>
		public LinkController(UplinkController uplink) : base("Link")
		{
			_sfp1 = new SfpController(SfpModuleOption.Sfp1, new PmcSerdesController(this));
			_sfp2 = new SfpController(SfpModuleOption.Sfp2, new TlkSerdesController(this));
			ResetSettings();
			_lineRate = SelectedLineRate();
		}

		/// <summary>
		/// The SFP cage: SFP #1 (PMC SERDES) or SFP #2 (TLK SERDES).
		/// </summary>
		public SfpController GetSfp(SfpModuleOption sfp)
		{
			if(sfp == SfpModuleOption.Sfp1)
			{
				return _sfp1;
			}
			return _sfp2;
		}

		#region Link control settings

		/// <summary>
		/// Active or passive link; chosen before the link is connected.
		/// </summary>
		public LinkType LinkType
		{
			get { return _linkType; }
			set
			{
				_linkType = value;
				if(_hgController != null)
				{
					_hgController.LinkType = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// True when the tester is the REC end of the link, false when it is the RE end.
		/// </summary>
		public bool IsRec
		{
			get { return _isRec; }
			set
			{
				_isRec = value;
				if(_hgController != null)
				{
					_hgController.LinkIsRec = value;
				}
				Changed(new LinkEventArgs(LinkParam.TerminationState));
			}
		}

		/// <summary>
		/// The downlink L1 bit that requests the RE to reset.
		/// </summary>
		public SetClearBit RequestREReset
		{
			get { return _requestREReset; }
			set
			{
				_requestREReset = value;
				if(_hgController != null)
				{
					_hgController.L1TxResetRequest = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The downlink SDI bit: tells the RE not to use the link for the service access points.
		/// </summary>
		public SetClearBit SdiAlarm
		{
			get { return _sdiAlarm; }
			set
			{
				_sdiAlarm = value;
				if(_hgController != null)
				{
					_hgController.L1TxSdi = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The downlink RAI bit: indicates errors of the CPRI transceiver, LOS and LOF included.
		/// </summary>
		public SetClearBit RaiAlarmDL
		{
			get { return _raiAlarmDL; }
			set
			{
				_raiAlarmDL = value;
				if(_hgController != null)
				{
					_hgController.L1TxRai = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The SFP module the link runs over. A change selects the module's SERDES bit rate as the
		/// line rate, raises LinkEventArgs(SfpModule) and SfpSelectionChanged, and OnLinkRateChanged
		/// when the line rate changes with it.
		/// </summary>
		public SfpModuleOption SfpModule
		{
			get { return _sfpModule; }
			set
			{
				if(value == _sfpModule)
				{
					return;
				}
				_sfpModule = value;
				bool rateChanged = WriteSfpAndRate();
				Changed(new LinkEventArgs(LinkParam.SfpModule));
				RaiseSfpAndRate(true, rateChanged);
			}
		}

		#endregion

		#region Reference clock settings

		/// <summary>
		/// Internal: made by the PLL from the SERDES and the line rate. External: connector 5.
		/// </summary>
		public InternalExternalType ReferenceClockSource
		{
			get { return _referenceClockSource; }
			set
			{
				_referenceClockSource = value;
				if(_hgController != null)
				{
					_hgController.ReferenceClockSource = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Internal: the on-board 40 MHz. External: connector 5, at ExternalReferenceFrequency.
		/// </summary>
		public InternalExternalType ReferenceFrequencySource
		{
			get { return _referenceFrequencySource; }
			set
			{
				_referenceFrequencySource = value;
				if(_hgController != null)
				{
					_hgController.ReferenceFrequencySource = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The frequency of the external reference.
		/// </summary>
		public ReferenceFrequencyOption ExternalReferenceFrequency
		{
			get { return _externalReferenceFrequency; }
			set
			{
				_externalReferenceFrequency = value;
				if(_hgController != null)
				{
					_hgController.ExternalReferenceFrequency = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		#endregion

		#region Status, as last read from the hardware

		/// <summary>
		/// The state the link setup has reached.
		/// </summary>
		public LinkSetupState CurrentState
		{
			get { return _currentState; }
		}

		/// <summary>
		/// The BFN count of the link.
		/// </summary>
		public int BfnCount
		{
			get { return _bfnCount; }
		}

		/// <summary>
		/// The uplink L1 bit: the RE acknowledged the reset request.
		/// </summary>
		public SetClearBit AcknowledgeREReset
		{
			get { return _acknowledgeREReset; }
		}

		/// <summary>
		/// Loss of signal: at least 16 8B/10B violations in a hyperframe.
		/// </summary>
		public SetClearBit LosAlarm
		{
			get { return _losAlarm; }
		}

		/// <summary>
		/// Loss of frame: the hyperframe alignment cannot be reached or was lost.
		/// </summary>
		public SetClearBit LofAlarm
		{
			get { return _lofAlarm; }
		}

		/// <summary>
		/// The RAI bit received.
		/// </summary>
		public SetClearBit RaiAlarm
		{
			get { return _raiAlarm; }
		}

		/// <summary>
		/// The SDI bit received.
		/// </summary>
		public SetClearBit ViewSdiAlarm
		{
			get { return _viewSdiAlarm; }
		}

		/// <summary>
		/// True while the reference clock is locked.
		/// </summary>
		public bool ReferenceClockLock
		{
			get { return _referenceClockLock; }
		}

		#endregion

		#region Link connection and status

		/// <summary>
		/// Enables the link, which then runs its setup in the chosen link type, and reads the state
		/// it has reached.
		/// </summary>
		public void ConnectLink()
		{
			SetLinkEnabled(true);
		}

		/// <summary>
		/// Disables the link and reads the state it falls back to.
		/// </summary>
		public void DisconnectLink()
		{
			SetLinkEnabled(false);
		}

		/// <summary>
		/// True while the link is enabled.
		/// </summary>
		public bool IsLinkConnected()
		{
			return _linkEnabled;
		}

		/// <summary>
		/// Polls the link state, the L1 bits, the reference clock lock and the SFP modules.
		/// </summary>
		public void HWStatusUpdate()
		{
			ReadStatus();
		}

		/// <summary>
		/// Reads the link state and alarms again, on demand.
		/// </summary>
		public void RefreshCurrentStatus()
		{
			ReadStatus();
		}

		/// <summary>
		/// The status is not read while a C&amp;M capture runs, so that it is not disturbed.
		/// </summary>
		public void OnCAndMReceiveActiveChanged(object sender, CAndMReceiveActiveChangedEventArgs e)
		{
			_cAndMReceiveActive = e.IsActive();
		}

		/// <summary>
		/// The link runs whether or not the tester plays, so a run has nothing to start.
		/// </summary>
		public void Start()
		{
		}

		/// <summary>
		/// The link stays as it is when a run stops.
		/// </summary>
		public void Stop()
		{
		}

		private void SetLinkEnabled(bool enabled)
		{
			_linkEnabled = enabled;
			if(_hgController != null)
			{
				_hgController.LinkEnable = enabled;
			}
			ControllerModel.FireModelChanged(this, new LinkEventArgs(LinkParam.LinkEnableFlag));
			ReadStatus();
		}

		/// <summary>
		/// Reads the status and raises LinkEventArgs for each value that changed, and
		/// OnLinkStateChanged when the state changed.
		/// </summary>
		private void ReadStatus()
		{
			if(_hgController == null || _cAndMReceiveActive)
			{
				return;
			}
			lock(_statusLock)
			{
				_bfnCount = _hgController.BfnCount;
				_referenceClockLock = _hgController.ReferenceClockLock;
				_sfp1.ReadStatus();
				_sfp2.ReadStatus();

				SetClearBit bit = _hgController.L1RxResetAck;
				if(bit != _acknowledgeREReset)
				{
					_acknowledgeREReset = bit;
					ControllerModel.FireModelChanged(this, new LinkEventArgs(LinkParam.AcknowledgeRESetBit));
				}
				bit = _hgController.L1RxLos;
				if(bit != _losAlarm)
				{
					_losAlarm = bit;
					ControllerModel.FireModelChanged(this, new LinkEventArgs(LinkParam.LosAlarm));
				}
				bit = _hgController.L1RxLof;
				if(bit != _lofAlarm)
				{
					_lofAlarm = bit;
					ControllerModel.FireModelChanged(this, new LinkEventArgs(LinkParam.LofAlarm));
				}
				bit = _hgController.L1RxRai;
				if(bit != _raiAlarm)
				{
					_raiAlarm = bit;
					ControllerModel.FireModelChanged(this, new LinkEventArgs(LinkParam.RaiAlarm));
				}
				bit = _hgController.L1RxSdi;
				if(bit != _viewSdiAlarm)
				{
					_viewSdiAlarm = bit;
					ControllerModel.FireModelChanged(this, new LinkEventArgs(LinkParam.SdiBitCpriExternal));
				}

				LinkSetupState state = _hgController.LinkState;
				if(state != _currentState)
				{
					LinkSetupState prevState = _currentState;
					_currentState = state;
					UpdateStatus(_linkStateStatus, state.ToString());
					ControllerModel.FireModelChanged(this, new LinkEventArgs(LinkParam.CurrentState));
					if(OnLinkStateChanged != null)
					{
						OnLinkStateChanged(this, new LinkStateEventArgs(prevState, state));
					}
				}
			}
		}

		#endregion

		#region Line rate and SFP selection

		/// <summary>
		/// A SERDES bit rate changed: the line rate follows it when its module is selected.
		/// </summary>
		internal void SerdesBitRateChanged()
		{
			bool rateChanged = WriteSfpAndRate();
			RaiseSfpAndRate(false, rateChanged);
		}

		private Rate SelectedLineRate()
		{
			return GetSfp(_sfpModule).GetSerdes().LineRate;
		}

		/// <summary>
		/// Takes the line rate of the selected module and writes it and the selection to the
		/// hardware. Returns true when the line rate changed.
		/// </summary>
		private bool WriteSfpAndRate()
		{
			Rate rate = SelectedLineRate();
			bool rateChanged = (rate != _lineRate);
			_lineRate = rate;
			if(_hgController != null)
			{
				_hgController.SfpSelect = _sfpModule;
				_hgController.LineRate = rate;
			}
			return rateChanged;
		}

		/// <summary>
		/// A new line rate needs the hardware's images reloaded, so it is only announced when
		/// there is hardware; the hardware gets the rate with PostLoad otherwise.
		/// </summary>
		private void RaiseSfpAndRate(bool sfpChanged, bool rateChanged)
		{
			if(rateChanged && _hgController != null && OnLinkRateChanged != null)
			{
				OnLinkRateChanged(this, new LinkRateEventArgs());
			}
			if(sfpChanged && SfpSelectionChanged != null)
			{
				SfpSelectionChanged(this, new SfpSelectionChangedEventArgs());
			}
		}

		/// <summary>
		/// After settings were loaded or reset, announces a new SFP selection or line rate.
		/// </summary>
		private void FollowSfpAndRate(SfpModuleOption previousSfp)
		{
			bool sfpChanged = (_sfpModule != previousSfp);
			bool rateChanged = WriteSfpAndRate();
			if(sfpChanged)
			{
				ControllerModel.FireModelChanged(this, new LinkEventArgs(LinkParam.SfpModule));
			}
			RaiseSfpAndRate(sfpChanged, rateChanged);
		}

		#endregion

		#region Controller

		/// <summary>
		/// The link state, as the hardware status reads last found it.
		/// </summary>
		protected override void AddStatusItems(StatusMonitorModel model)
		{
			_linkStateStatus = model.AddStatus("Link State", "Link", "The CPRI link setup state.", _currentState.ToString());
		}

		/// <summary>
		/// Gives the link and its SFP cages the hardware.
		/// </summary>
		public override void SetHardwareSystem(HgController hgController)
		{
			base.SetHardwareSystem(hgController);
			_sfp1.SetHardwareSystem(hgController);
			_sfp2.SetHardwareSystem(hgController);
		}

		/// <summary>
		/// True when a setting of the link, an SFP module or a SERDES changed.
		/// </summary>
		public override bool IsDirty()
		{
			return base.IsDirty() || _sfp1.IsDirty() || _sfp2.IsDirty();
		}

		/// <summary>
		/// Reads the link element; a different SFP selection or line rate is announced.
		/// </summary>
		public override void Import(XmlReader r)
		{
			SfpModuleOption previousSfp = _sfpModule;
			base.Import(r);
			FollowSfpAndRate(previousSfp);
		}

		/// <summary>
		/// Restores the defaults; a different SFP selection or line rate is announced.
		/// </summary>
		public override void Reset()
		{
			SfpModuleOption previousSfp = _sfpModule;
			base.Reset();
			FollowSfpAndRate(previousSfp);
		}

		/// <summary>
		/// Writes every setting to the hardware, the SFP modules and SERDES first and the link
		/// enable last.
		/// </summary>
		public override void PostLoad()
		{
			if(_hgController == null)
			{
				return;
			}
			_sfp1.PostLoad();
			_sfp2.PostLoad();
			_hgController.SfpSelect = _sfpModule;
			_hgController.LineRate = _lineRate;
			_hgController.ReferenceClockSource = _referenceClockSource;
			_hgController.ReferenceFrequencySource = _referenceFrequencySource;
			_hgController.ExternalReferenceFrequency = _externalReferenceFrequency;
			_hgController.LinkType = _linkType;
			_hgController.LinkIsRec = _isRec;
			_hgController.L1TxResetRequest = _requestREReset;
			_hgController.L1TxSdi = _sdiAlarm;
			_hgController.L1TxRai = _raiAlarmDL;
			_hgController.LinkEnable = _linkEnabled;
		}

		protected override void ExportSettings(XmlWriter w)
		{
			w.WriteElementString("LinkType", _linkType.ToString());
			w.WriteElementString("IsRec", XmlConvert.ToString(_isRec));
			w.WriteElementString("RequestREReset", _requestREReset.ToString());
			w.WriteElementString("SdiAlarm", _sdiAlarm.ToString());
			w.WriteElementString("RaiAlarmDL", _raiAlarmDL.ToString());
			w.WriteElementString("SfpModule", _sfpModule.ToString());
			w.WriteElementString("ReferenceClockSource", _referenceClockSource.ToString());
			w.WriteElementString("ReferenceFrequencySource", _referenceFrequencySource.ToString());
			w.WriteElementString("ExternalReferenceFrequency", _externalReferenceFrequency.ToString());
			_sfp1.Export(w);
			_sfp2.Export(w);
		}

		protected override void ImportSettings(XmlReader r)
		{
			_linkType = (LinkType)Enum.Parse(typeof(LinkType), r.ReadElementString("LinkType"));
			_isRec = XmlConvert.ToBoolean(r.ReadElementString("IsRec"));
			_requestREReset = (SetClearBit)Enum.Parse(typeof(SetClearBit), r.ReadElementString("RequestREReset"));
			_sdiAlarm = (SetClearBit)Enum.Parse(typeof(SetClearBit), r.ReadElementString("SdiAlarm"));
			_raiAlarmDL = (SetClearBit)Enum.Parse(typeof(SetClearBit), r.ReadElementString("RaiAlarmDL"));
			_sfpModule = (SfpModuleOption)Enum.Parse(typeof(SfpModuleOption), r.ReadElementString("SfpModule"));
			_referenceClockSource = (InternalExternalType)Enum.Parse(typeof(InternalExternalType), r.ReadElementString("ReferenceClockSource"));
			_referenceFrequencySource = (InternalExternalType)Enum.Parse(typeof(InternalExternalType), r.ReadElementString("ReferenceFrequencySource"));
			_externalReferenceFrequency = (ReferenceFrequencyOption)Enum.Parse(typeof(ReferenceFrequencyOption), r.ReadElementString("ExternalReferenceFrequency"));
			_sfp1.Import(r);
			_sfp2.Import(r);
		}

		protected override void ResetSettings()
		{
			_linkType = LinkType.Active;
			_isRec = true;
			_requestREReset = SetClearBit.Clear;
			_sdiAlarm = SetClearBit.Clear;
			_raiAlarmDL = SetClearBit.Clear;
			_sfpModule = SfpModuleOption.Sfp1;
			_referenceClockSource = InternalExternalType.Internal;
			_referenceFrequencySource = InternalExternalType.Internal;
			_externalReferenceFrequency = ReferenceFrequencyOption.Freq10_0000Mhz;
			_sfp1.Reset();
			_sfp2.Reset();
		}

		#endregion
	}
}
