// One SFP cage of the instrument's CPRI card: the module in it and the SERDES behind it.
using System;
using System.Xml;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103.Link
{
	/// <summary>
	/// An SFP cage: SFP #1 on the PMC SERDES, SFP #2 on the TLK SERDES. It sets the module's
	/// transmitter and receiver bandwidth, and reports whether a module is present, its RX LOS
	/// and TX fault, and which of these signals the module implements. A module put in or taken
	/// out raises SfpEventArgs(SfpParam.Option).
	/// </summary>
	public class SfpController : Controller
	{
		// SFF-8472 byte 65, the options the module implements.
		private const byte RateSelectImplemented = 0x20;
		private const byte TxDisableImplemented = 0x10;
		private const byte TxFaultImplemented = 0x08;
		private const byte LosInvertedImplemented = 0x04;
		private const byte LosImplemented = 0x02;

		private SfpModuleOption _cage;
		private SerdesController _serdes;
		private bool _transmitEnabled;
		private RateOption _rate;
		private bool _connected = false;
		private byte _options = 0;
		private bool _rxLos = false;
		private bool _txFault = false;

		internal SfpController(SfpModuleOption cage, SerdesController serdes) : base(XmlElementTag(cage))
		{
			_cage = cage;
			_serdes = serdes;
			ResetSettings();
		}

		private static string XmlElementTag(SfpModuleOption cage)
		{
			if(cage == SfpModuleOption.Sfp1)
			{
				return "Sfp1";
			}
			return "Sfp2";
		}

		/// <summary>
		/// The SERDES behind the cage: a PmcSerdesController for SFP #1, a TlkSerdesController for
		/// SFP #2.
		/// </summary>
		public SerdesController GetSerdes()
		{
			return _serdes;
		}

		#region Settings

		/// <summary>
		/// Enables the module's transmitter.
		/// </summary>
		public bool TransmitEnabled
		{
			get { return _transmitEnabled; }
			set
			{
				_transmitEnabled = value;
				if(_hgController != null)
				{
					_hgController.SetSfpTransmitEnabled(_cage, value);
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Full or reduced receiver bandwidth.
		/// </summary>
		public RateOption Rate
		{
			get { return _rate; }
			set
			{
				_rate = value;
				if(_hgController != null)
				{
					_hgController.SetSfpRateSelect(_cage, value);
				}
				Changed(EventArgs.Empty);
			}
		}

		#endregion

		#region Status, as last read from the hardware

		/// <summary>
		/// True when a module is present.
		/// </summary>
		public bool Connected
		{
			get { return _connected; }
		}

		/// <summary>
		/// The module's receiver loss of signal.
		/// </summary>
		public bool RXLos
		{
			get { return _rxLos; }
		}

		/// <summary>
		/// The module's transmitter fault.
		/// </summary>
		public bool TXFault
		{
			get { return _txFault; }
		}

		/// <summary>
		/// True when the module implements the receiver bandwidth select.
		/// </summary>
		public bool SupportRateSelect
		{
			get { return (_options & RateSelectImplemented) != 0; }
		}

		/// <summary>
		/// True when the module implements the transmitter disable.
		/// </summary>
		public bool SupportTransmitDisabled
		{
			get { return (_options & TxDisableImplemented) != 0; }
		}

		/// <summary>
		/// True when the module implements the TX fault signal.
		/// </summary>
		public bool SupportTXFault
		{
			get { return (_options & TxFaultImplemented) != 0; }
		}

		/// <summary>
		/// True when the module implements the RX LOS signal.
		/// </summary>
		public bool SupportRXLos
		{
			get { return (_options & (LosImplemented | LosInvertedImplemented)) != 0; }
		}

		/// <summary>
		/// Reads presence, options, RX LOS and TX fault. A module put in or taken out, or one with
		/// other options, raises SfpEventArgs(SfpParam.Option).
		/// </summary>
		internal void ReadStatus()
		{
			bool connected = _hgController.GetSfpPresent(_cage);
			byte options = 0;
			bool rxLos = false;
			bool txFault = false;
			if(connected)
			{
				options = _hgController.GetSfpOptions(_cage);
				rxLos = _hgController.GetSfpRxLos(_cage);
				txFault = _hgController.GetSfpTxFault(_cage);
			}
			_serdes.ReadStatus();
			bool optionChanged = (connected != _connected) || (options != _options);
			_connected = connected;
			_options = options;
			_rxLos = rxLos;
			_txFault = txFault;
			if(optionChanged)
			{
				ControllerModel.FireModelChanged(this, new SfpEventArgs(SfpParam.Option));
			}
		}

		#endregion

		#region Controller

		/// <summary>
		/// Gives the cage and its SERDES the hardware.
		/// </summary>
		public override void SetHardwareSystem(HgController hgController)
		{
			base.SetHardwareSystem(hgController);
			_serdes.SetHardwareSystem(hgController);
		}

		/// <summary>
		/// True when a setting of the module or of its SERDES changed.
		/// </summary>
		public override bool IsDirty()
		{
			return base.IsDirty() || _serdes.IsDirty();
		}

		/// <summary>
		/// Writes the module's and the SERDES settings to the hardware.
		/// </summary>
		public override void PostLoad()
		{
			if(_hgController == null)
			{
				return;
			}
			_hgController.SetSfpTransmitEnabled(_cage, _transmitEnabled);
			_hgController.SetSfpRateSelect(_cage, _rate);
			_serdes.PostLoad();
		}

		protected override void ExportSettings(XmlWriter w)
		{
			w.WriteElementString("TransmitEnabled", XmlConvert.ToString(_transmitEnabled));
			w.WriteElementString("Rate", _rate.ToString());
			_serdes.Export(w);
		}

		protected override void ImportSettings(XmlReader r)
		{
			_transmitEnabled = XmlConvert.ToBoolean(r.ReadElementString("TransmitEnabled"));
			_rate = (RateOption)Enum.Parse(typeof(RateOption), r.ReadElementString("Rate"));
			_serdes.Import(r);
		}

		protected override void ResetSettings()
		{
			_transmitEnabled = true;
			_rate = RateOption.Full;
			_serdes.Reset();
		}

		#endregion
	}
}
