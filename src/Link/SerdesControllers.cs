// The SERDES behind the two SFP cages: the PMC 10GX of SFP #1 and the TLK1201 of SFP #2.
using System;
using System.Xml;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103.Link
{
	/// <summary>
	/// A SERDES: converts between the parallel data of the link and the serial line of its SFP
	/// module. Its bit rate is the line rate of the link while its SFP module is selected.
	/// </summary>
	public abstract class SerdesController : Controller
	{
		private LinkController _link;

		internal SerdesController(string xmlElementTag, LinkController link) : base(xmlElementTag)
		{
			_link = link;
		}

		/// <summary>
		/// The line rate the SERDES is set to.
		/// </summary>
		internal abstract Rate LineRate
		{
			get;
		}

		/// <summary>
		/// Reads the SERDES status from the hardware; nothing by default.
		/// </summary>
		internal virtual void ReadStatus()
		{
		}

		/// <summary>
		/// Lets the link follow a new bit rate.
		/// </summary>
		protected void BitRateChanged()
		{
			_link.SerdesBitRateChanged();
		}
	}

	/// <summary>
	/// The PMC 10GX SERDES of SFP #1.
	/// </summary>
	public class PmcSerdesController : SerdesController
	{
		private bool _enabled;
		private PmcBitRate _bitRate;
		private bool _preEmphasisEnabled;
		private bool _equalizationEnabled;
		private int _amplitudeControl;
		private Loopback _internalLoopback;

		internal PmcSerdesController(LinkController link) : base("PmcSerdes", link)
		{
			ResetSettings();
		}

		#region Settings

		/// <summary>
		/// Enables the SERDES.
		/// </summary>
		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
				if(_hgController != null)
				{
					_hgController.PmcEnabled = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The line bit rate; while SFP #1 is selected, the line rate of the link.
		/// </summary>
		public PmcBitRate BitRate
		{
			get { return _bitRate; }
			set
			{
				_bitRate = value;
				if(_hgController != null)
				{
					_hgController.PmcLineBitRate = value;
				}
				Changed(EventArgs.Empty);
				BitRateChanged();
			}
		}

		/// <summary>
		/// Accentuates the high-frequency components of the transmitted signal.
		/// </summary>
		public bool PreEmphasisEnabled
		{
			get { return _preEmphasisEnabled; }
			set
			{
				_preEmphasisEnabled = value;
				if(_hgController != null)
				{
					_hgController.PmcPreEmphasisEnabled = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Boosts the high-frequency content of the received signal.
		/// </summary>
		public bool EqualizationEnabled
		{
			get { return _equalizationEnabled; }
			set
			{
				_equalizationEnabled = value;
				if(_hgController != null)
				{
					_hgController.PmcEqualizationEnabled = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// 0..3: the pre-emphasis level while pre-emphasis is on, else the transmit output current.
		/// </summary>
		public int AmplitudeControl
		{
			get { return _amplitudeControl; }
			set
			{
				_amplitudeControl = value;
				if(_hgController != null)
				{
					_hgController.PmcAmplitudeControl = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Loops the SERDES back on itself, for testing.
		/// </summary>
		public Loopback InternalLoopback
		{
			get { return _internalLoopback; }
			set
			{
				_internalLoopback = value;
				if(_hgController != null)
				{
					_hgController.PmcLoopback = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		#endregion

		internal override Rate LineRate
		{
			get { return (Rate)(int)_bitRate; }
		}

		#region Controller

		/// <summary>
		/// Writes every setting to the hardware.
		/// </summary>
		public override void PostLoad()
		{
			if(_hgController == null)
			{
				return;
			}
			_hgController.PmcEnabled = _enabled;
			_hgController.PmcLineBitRate = _bitRate;
			_hgController.PmcPreEmphasisEnabled = _preEmphasisEnabled;
			_hgController.PmcEqualizationEnabled = _equalizationEnabled;
			_hgController.PmcAmplitudeControl = _amplitudeControl;
			_hgController.PmcLoopback = _internalLoopback;
		}

		protected override void ExportSettings(XmlWriter w)
		{
			w.WriteElementString("Enabled", XmlConvert.ToString(_enabled));
			w.WriteElementString("BitRate", _bitRate.ToString());
			w.WriteElementString("PreEmphasisEnabled", XmlConvert.ToString(_preEmphasisEnabled));
			w.WriteElementString("EqualizationEnabled", XmlConvert.ToString(_equalizationEnabled));
			w.WriteElementString("AmplitudeControl", XmlConvert.ToString(_amplitudeControl));
			w.WriteElementString("InternalLoopback", _internalLoopback.ToString());
		}

		protected override void ImportSettings(XmlReader r)
		{
			_enabled = XmlConvert.ToBoolean(r.ReadElementString("Enabled"));
			_bitRate = (PmcBitRate)Enum.Parse(typeof(PmcBitRate), r.ReadElementString("BitRate"));
			_preEmphasisEnabled = XmlConvert.ToBoolean(r.ReadElementString("PreEmphasisEnabled"));
			_equalizationEnabled = XmlConvert.ToBoolean(r.ReadElementString("EqualizationEnabled"));
			_amplitudeControl = XmlConvert.ToInt32(r.ReadElementString("AmplitudeControl"));
			_internalLoopback = (Loopback)Enum.Parse(typeof(Loopback), r.ReadElementString("InternalLoopback"));
		}

		protected override void ResetSettings()
		{
			_enabled = true;
			_bitRate = PmcBitRate.Mbps1228_8;
			_preEmphasisEnabled = false;
			_equalizationEnabled = false;
			_amplitudeControl = 0;
			_internalLoopback = Loopback.Off;
		}

		#endregion
	}

	/// <summary>
	/// The TLK1201 SERDES of SFP #2; it runs at 614.4 and 1228.8 Mbit/s only.
	/// </summary>
	public class TlkSerdesController : SerdesController
	{
		private bool _enabled;
		private TlkBitRate _bitRate;
		private Loopback _internalLoopback;
		private bool _rxLos = false;

		internal TlkSerdesController(LinkController link) : base("TlkSerdes", link)
		{
			ResetSettings();
		}

		#region Settings

		/// <summary>
		/// Enables the SERDES.
		/// </summary>
		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
				if(_hgController != null)
				{
					_hgController.TlkEnabled = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The line bit rate; while SFP #2 is selected, the line rate of the link.
		/// </summary>
		public TlkBitRate BitRate
		{
			get { return _bitRate; }
			set
			{
				_bitRate = value;
				if(_hgController != null)
				{
					_hgController.TlkLineBitRate = value;
				}
				Changed(EventArgs.Empty);
				BitRateChanged();
			}
		}

		/// <summary>
		/// Loops the SERDES back on itself, for testing.
		/// </summary>
		public Loopback InternalLoopback
		{
			get { return _internalLoopback; }
			set
			{
				_internalLoopback = value;
				if(_hgController != null)
				{
					_hgController.TlkLoopback = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The receiver loss of signal, as last read from the hardware.
		/// </summary>
		public bool RXLos
		{
			get { return _rxLos; }
		}

		#endregion

		internal override Rate LineRate
		{
			get { return (Rate)(int)_bitRate; }
		}

		internal override void ReadStatus()
		{
			_rxLos = _hgController.TlkRxLos;
		}

		#region Controller

		/// <summary>
		/// Writes every setting to the hardware.
		/// </summary>
		public override void PostLoad()
		{
			if(_hgController == null)
			{
				return;
			}
			_hgController.TlkEnabled = _enabled;
			_hgController.TlkLineBitRate = _bitRate;
			_hgController.TlkLoopback = _internalLoopback;
		}

		protected override void ExportSettings(XmlWriter w)
		{
			w.WriteElementString("Enabled", XmlConvert.ToString(_enabled));
			w.WriteElementString("BitRate", _bitRate.ToString());
			w.WriteElementString("InternalLoopback", _internalLoopback.ToString());
		}

		protected override void ImportSettings(XmlReader r)
		{
			_enabled = XmlConvert.ToBoolean(r.ReadElementString("Enabled"));
			_bitRate = (TlkBitRate)Enum.Parse(typeof(TlkBitRate), r.ReadElementString("BitRate"));
			_internalLoopback = (Loopback)Enum.Parse(typeof(Loopback), r.ReadElementString("InternalLoopback"));
		}

		protected override void ResetSettings()
		{
			_enabled = true;
			_bitRate = TlkBitRate.Mbps1228_8;
			_internalLoopback = Loopback.Off;
		}

		#endregion
	}
}
