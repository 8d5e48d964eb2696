// The controller of the two marker outputs: which event each marks, its offset and polarity.
using System;
using System.Xml;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Uplink;

namespace Agilent.BasebandStudio.N5103.Marker
{
	/// <summary>
	/// Marker 1 (index 0) and Marker 2 (index 1) mark a link event, delayed by an offset in Tc/32
	/// counts (one period of the 122.88 MHz clock). The marker table gives, per SFP, line rate,
	/// marker and event, the fixed latency m1 between the event and the SFP connector, which is
	/// added to the offset so that the offset counts from the event at the connector, and the
	/// bounds d0 and d1 of the variable SERDES latency, whose spread is the offset uncertainty.
	/// The outputs are on, for the markers whose mode is On, while the tester runs.
	/// </summary>
	public class MarkerController : Controller
	{
		private const int NumMarkers = 2;
		// The rows of the [m1, d0, d1] block of the marker table.
		private const int LatencyRow = 0;
		private const int D0Row = 1;
		private const int D1Row = 2;

		// Event periods in Tc/32 counts: a basic frame is one chip (32 counts), a hyperframe 256
		// basic frames, a NodeB frame 150 hyperframes (10 ms).
		private const long BasicFramePeriod = 32;
		private const long HyperFramePeriod = 256 * BasicFramePeriod;
		private const long NodeBFramePeriod = 150 * HyperFramePeriod;

		private uint[][][][][] _markerOffsetLookup;
		private MarkerModeType[] _mode = new MarkerModeType[NumMarkers];
		private MarkerEventType[] _event = new MarkerEventType[NumMarkers];
		private uint[] _offset = new uint[NumMarkers];
		private PolarityType[] _polarity = new PolarityType[NumMarkers];
		private bool _running = false;
		private bool _cAndMReceiveActive = false;

		/// <summary>
		/// Takes the marker table [SfpModuleOption][Rate][marker][m1, d0, d1][MarkerEventType]; the
		/// SFP #2 slot at 2457.6 Mbit/s is null. The markers need nothing of the uplink: the SFP and
		/// line rate come from the hardware.
		/// </summary>
		public MarkerController(UplinkController uplink, uint[][][][][] markerOffsetLookup) : base("Marker")
		{
			_markerOffsetLookup = markerOffsetLookup;
			ResetSettings();
		}

		#region Settings

		/// <summary>
		/// On: Marker 1 marks its events while the tester runs.
		/// </summary>
		public MarkerModeType Marker1Mode
		{
			get { return _mode[0]; }
			set { SetMode(0, value); }
		}

		/// <summary>
		/// On: Marker 2 marks its events while the tester runs.
		/// </summary>
		public MarkerModeType Marker2Mode
		{
			get { return _mode[1]; }
			set { SetMode(1, value); }
		}

		/// <summary>
		/// The event Marker 1 marks.
		/// </summary>
		public MarkerEventType Marker1Event
		{
			get { return _event[0]; }
			set { SetEvent(0, value); }
		}

		/// <summary>
		/// The event Marker 2 marks.
		/// </summary>
		public MarkerEventType Marker2Event
		{
			get { return _event[1]; }
			set { SetEvent(1, value); }
		}

		/// <summary>
		/// The offset of Marker 1 from its event, in Tc/32 counts.
		/// </summary>
		public uint Marker1Offset
		{
			get { return _offset[0]; }
			set { SetOffset(0, value); }
		}

		/// <summary>
		/// The offset of Marker 2 from its event, in Tc/32 counts.
		/// </summary>
		public uint Marker2Offset
		{
			get { return _offset[1]; }
			set { SetOffset(1, value); }
		}

		/// <summary>
		/// The polarity of the Marker 1 output.
		/// </summary>
		public PolarityType Marker1Polarity
		{
			get { return _polarity[0]; }
			set { SetPolarity(0, value); }
		}

		/// <summary>
		/// The polarity of the Marker 2 output.
		/// </summary>
		public PolarityType Marker2Polarity
		{
			get { return _polarity[1]; }
			set { SetPolarity(1, value); }
		}

		private void SetMode(int marker, MarkerModeType mode)
		{
			_mode[marker] = mode;
			if(HardwareReady && _running)
			{
				_hgController.SetMarkerMode(marker, mode);
			}
			Changed(EventArgs.Empty);
		}

		private void SetEvent(int marker, MarkerEventType markerEvent)
		{
			_event[marker] = markerEvent;
			if(HardwareReady)
			{
				_hgController.SetMarkerEvent(marker, markerEvent);
				SendOffset(marker);
			}
			Changed(EventArgs.Empty);
		}

		private void SetOffset(int marker, uint offset)
		{
			_offset[marker] = offset;
			if(HardwareReady)
			{
				SendOffset(marker);
			}
			Changed(EventArgs.Empty);
		}

		private void SetPolarity(int marker, PolarityType polarity)
		{
			_polarity[marker] = polarity;
			if(HardwareReady)
			{
				_hgController.SetMarkerPolarity(marker, polarity);
			}
			Changed(EventArgs.Empty);
		}

		#endregion

		#region Offset limit and uncertainty

		/// <summary>
		/// The largest offset of the marker (0 or 1): one period of its event less one count and
		/// the latency m1 at the current SFP and line rate. The timing measure clock has no offset.
		/// </summary>
		public uint GetMaxLimitOffset(int marker)
		{
			if(_event[marker] == MarkerEventType.TimingMeasureClock)
			{
				return 0;
			}
			long max = EventPeriod(_event[marker]) - 1 - Latency(marker);
			if(max < 0)
			{
				return 0;
			}
			return (uint)max;
		}

		/// <summary>
		/// The worst-case early arrival of the marker (0 or 1) in Tc/32 counts: d1 - d0 at the
		/// current SFP and line rate. 0 for the timing measure clock, where it does not apply.
		/// </summary>
		public int GetOffsetUncertainty(int marker)
		{
			MarkerEventType markerEvent = _event[marker];
			uint[][] corrections = GetCorrections(marker);
			if(corrections == null || markerEvent == MarkerEventType.TimingMeasureClock)
			{
				return 0;
			}
			return (int)corrections[D1Row][(int)markerEvent] - (int)corrections[D0Row][(int)markerEvent];
		}

		/// <summary>
		/// The event period in Tc/32 counts. Sync characters come once a hyperframe; the RF pulse
		/// has no period of its own and is counted within a NodeB frame.
		/// </summary>
		private static long EventPeriod(MarkerEventType markerEvent)
		{
			switch(markerEvent)
			{
				case MarkerEventType.DL_BASIC:
				case MarkerEventType.UL_BASIC:
					return BasicFramePeriod;
				case MarkerEventType.TX_SYNC:
				case MarkerEventType.RX_SYNC:
				case MarkerEventType.DL_HYPER:
				case MarkerEventType.UL_HYPER:
					return HyperFramePeriod;
				default:
					return NodeBFramePeriod;
			}
		}

		/// <summary>
		/// The latency m1 of the marker's event at the current SFP and line rate; 0 without a
		/// table entry. The table holds m1 minus one, so a file value of 0 reads as -1.
		/// </summary>
		private long Latency(int marker)
		{
			uint[][] corrections = GetCorrections(marker);
			if(corrections == null)
			{
				return 0;
			}
			return (int)corrections[LatencyRow][(int)_event[marker]];
		}

		/// <summary>
		/// The marker's [m1, d0, d1][event] block at the SFP and line rate of the hardware; null
		/// without hardware and for SFP #2 at 2457.6 Mbit/s, which has no entry.
		/// </summary>
		private uint[][] GetCorrections(int marker)
		{
			if(_hgController == null || _markerOffsetLookup == null)
			{
				return null;
			}
			uint[][][][] sfpTable = _markerOffsetLookup[(int)_hgController.SfpSelect];
			if(sfpTable == null)
			{
				return null;
			}
			uint[][][] rateTable = sfpTable[(int)_hgController.LineRate];
			if(rateTable == null)
			{
				return null;
			}
			return rateTable[marker];
		}

		#endregion

		#region Hardware

		/// <summary>
		/// Writes Marker 1's offset, with the latency of its event at the current SFP and line rate,
		/// to the hardware.
		/// </summary>
		public void SendMarker1Offset()
		{
			if(HardwareReady)
			{
				SendOffset(0);
			}
		}

		/// <summary>
		/// Writes Marker 2's offset, with the latency of its event at the current SFP and line rate,
		/// to the hardware.
		/// </summary>
		public void SendMarker2Offset()
		{
			if(HardwareReady)
			{
				SendOffset(1);
			}
		}

		private void SendOffset(int marker)
		{
			uint offset = 0;
			if(_event[marker] != MarkerEventType.TimingMeasureClock)
			{
				offset = _offset[marker];
			}
			// Unchecked uint arithmetic: a latency of -1 (0xFFFFFFFF) takes one count off.
			uint latency = unchecked((uint)Latency(marker));
			_hgController.SetMarkerOffset(marker, unchecked(offset + latency));
		}

		/// <summary>
		/// Turns on the outputs of the markers whose mode is On.
		/// </summary>
		public void Start()
		{
			_running = true;
			if(HardwareReady)
			{
				WriteModes();
			}
		}

		/// <summary>
		/// Turns the marker outputs off.
		/// </summary>
		public void Stop()
		{
			_running = false;
			if(HardwareReady)
			{
				WriteModes();
			}
		}

		/// <summary>
		/// The hardware is not written while a C&amp;M capture runs, so that it is not disturbed;
		/// the settings are written when it ends.
		/// </summary>
		public void OnCAndMReceiveActiveChanged(object sender, CAndMReceiveActiveChangedEventArgs e)
		{
			_cAndMReceiveActive = e.IsActive();
			if(HardwareReady)
			{
				PostLoad();
			}
		}

		private bool HardwareReady
		{
			get { return _hgController != null && !_cAndMReceiveActive; }
		}

		/// <summary>
		/// Each output is on when its mode is On and the tester runs.
		/// </summary>
		private void WriteModes()
		{
			for(int marker = 0; marker < NumMarkers; marker++)
			{
				MarkerModeType mode = MarkerModeType.Off;
				if(_running)
				{
					mode = _mode[marker];
				}
				_hgController.SetMarkerMode(marker, mode);
			}
		}

		#endregion

		#region Controller

		/// <summary>
		/// Writes every setting of both markers to the hardware.
		/// </summary>
		public override void PostLoad()
		{
			if(!HardwareReady)
			{
				return;
			}
			for(int marker = 0; marker < NumMarkers; marker++)
			{
				_hgController.SetMarkerEvent(marker, _event[marker]);
				_hgController.SetMarkerPolarity(marker, _polarity[marker]);
				SendOffset(marker);
			}
			WriteModes();
		}

		protected override void ExportSettings(XmlWriter w)
		{
			for(int marker = 0; marker < NumMarkers; marker++)
			{
				string name = "Marker" + (marker + 1);
				w.WriteElementString(name + "Mode", _mode[marker].ToString());
				w.WriteElementString(name + "Event", _event[marker].ToString());
				w.WriteElementString(name + "Offset", XmlConvert.ToString(_offset[marker]));
				w.WriteElementString(name + "Polarity", _polarity[marker].ToString());
			}
		}

		protected override void ImportSettings(XmlReader r)
		{
			for(int marker = 0; marker < NumMarkers; marker++)
			{
				string name = "Marker" + (marker + 1);
				_mode[marker] = (MarkerModeType)Enum.Parse(typeof(MarkerModeType), r.ReadElementString(name + "Mode"));
				_event[marker] = (MarkerEventType)Enum.Parse(typeof(MarkerEventType), r.ReadElementString(name + "Event"));
				_offset[marker] = XmlConvert.ToUInt32(r.ReadElementString(name + "Offset"));
				_polarity[marker] = (PolarityType)Enum.Parse(typeof(PolarityType), r.ReadElementString(name + "Polarity"));
			}
		}

		protected override void ResetSettings()
		{
			for(int marker = 0; marker < NumMarkers; marker++)
			{
				_mode[marker] = MarkerModeType.Off;
				_event[marker] = MarkerEventType.TX_SYNC;
				_offset[marker] = 0;
				_polarity[marker] = PolarityType.Positive;
			}
		}

		#endregion
	}
}
