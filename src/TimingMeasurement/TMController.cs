// The timing measurement controller: the time from a start trigger to a stop trigger.
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.Uplink;

namespace Agilent.BasebandStudio.N5103.TimingMeasurement
{
	/// <summary>
	/// Measures, in counts of Tc/32 (1/122.88 MHz), the time from the start trigger to the stop
	/// trigger, each delayed by its trigger delay. The trigger correction table gives, for the
	/// SFP and line rate in use and each start and stop trigger pair, the interval [d0, d1] (in
	/// seconds) that holds the correction of the pair's trigger paths: the measured time is
	/// corrected by its middle, and its uncertainty is half its width plus one count. The SFP and
	/// line rate are those the link has written to the hardware. The trigger delay table, the link
	/// and the uplink are not needed for this.
	/// </summary>
	public class TMController : Controller
	{
		private const double CountPeriod = 1.0 / 122880000.0;
		private const uint MaxTriggerDelay = 16000000;

		private double[][][][][] _triggerCorrectionLookup;

		private TriggerSource _startTriggerSource;
		private uint _startTriggerDelay;
		private PolarityType _startTriggerPolarity;
		private TriggerSource _stopTriggerSource;
		private uint _stopTriggerDelay;
		private PolarityType _stopTriggerPolarity;
		private bool _operatingState;

		private double _measuredTime = 0;
		private bool _armed = false;
		private bool _cAndMReceiveActive = false;

		/// <summary>
		/// Raised, on the processing thread, when a measurement has completed.
		/// </summary>
		public event TMCompletedHandler OnTMCompleted;

		/// <summary>
		/// triggerCorrectionLookup is [SFP][line rate][start trigger][stop trigger][d0, d1] in
		/// seconds, its SFP #2 / 2457.6 Mbit/s slot null; triggerDelayTable is not used.
		/// </summary>
		public TMController(LinkController link, UplinkController uplink, double[][][][][] triggerCorrectionLookup, double[][][][] triggerDelayTable) : base("TimingMeasurement")
		{
			_triggerCorrectionLookup = triggerCorrectionLookup;
			ResetSettings();
		}

		#region settings

		/// <summary>
		/// True: Start measures while processing runs.
		/// </summary>
		public bool OperatingState
		{
			get { return _operatingState; }
			set
			{
				_operatingState = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The trigger that starts the measurement.
		/// </summary>
		public TriggerSource StartTriggerSource
		{
			get { return _startTriggerSource; }
			set
			{
				_startTriggerSource = value;
				if(_hgController != null)
				{
					_hgController.TmStartSource = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The start trigger's delay, 0 to 16,000,000 counts of Tc/32; more throws.
		/// </summary>
		public uint StartTriggerDelay
		{
			get { return _startTriggerDelay; }
			set
			{
				CheckDelay(value);
				_startTriggerDelay = value;
				if(_hgController != null)
				{
					_hgController.TmStartDelay = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The active edge of the start trigger, for the external triggers.
		/// </summary>
		public PolarityType StartTriggerPolarity
		{
			get { return _startTriggerPolarity; }
			set
			{
				_startTriggerPolarity = value;
				if(_hgController != null)
				{
					_hgController.TmStartPolarity = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The trigger that stops the measurement.
		/// </summary>
		public TriggerSource StopTriggerSource
		{
			get { return _stopTriggerSource; }
			set
			{
				_stopTriggerSource = value;
				if(_hgController != null)
				{
					_hgController.TmStopSource = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The stop trigger's delay, 0 to 16,000,000 counts of Tc/32; more throws.
		/// </summary>
		public uint StopTriggerDelay
		{
			get { return _stopTriggerDelay; }
			set
			{
				CheckDelay(value);
				_stopTriggerDelay = value;
				if(_hgController != null)
				{
					_hgController.TmStopDelay = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The active edge of the stop trigger, for the external triggers.
		/// </summary>
		public PolarityType StopTriggerPolarity
		{
			get { return _stopTriggerPolarity; }
			set
			{
				_stopTriggerPolarity = value;
				if(_hgController != null)
				{
					_hgController.TmStopPolarity = value;
				}
				Changed(EventArgs.Empty);
			}
		}

		private static void CheckDelay(uint delay)
		{
			if(delay > MaxTriggerDelay)
			{
				throw new ArgumentException("The trigger delay must be 0 to 16,000,000 counts.");
			}
		}

		#endregion

		#region measurement

		/// <summary>
		/// The last measured time, in seconds, corrected for the trigger pair.
		/// </summary>
		public double MeasuredTime
		{
			get { return _measuredTime; }
		}

		/// <summary>
		/// The uncertainty of a measurement with the current triggers, SFP and line rate, in
		/// seconds: one count, plus half the width of the trigger pair's correction interval where
		/// the table has one.
		/// </summary>
		public double GetMeasurementUncertainty()
		{
			double[] interval = CorrectionInterval();
			if(interval == null)
			{
				return CountPeriod;
			}
			return CountPeriod + Math.Abs(interval[1] - interval[0]) / 2;
		}

		/// <summary>
		/// Called on every pass of the processing loop. Does nothing while OperatingState is off
		/// or a C&amp;M capture runs; otherwise arms a measurement when none is armed, and when the
		/// armed one has completed sets MeasuredTime and raises OnTMCompleted (the next call arms
		/// the next one).
		/// </summary>
		public void Start()
		{
			if(!_operatingState || _cAndMReceiveActive)
			{
				return;
			}
			if(!_armed)
			{
				_hgController.TmArmed = true;
				_armed = true;
				return;
			}
			if(!_hgController.TmComplete)
			{
				return;
			}
			_armed = false;
			double correction = 0;
			double[] interval = CorrectionInterval();
			if(interval != null)
			{
				correction = (interval[0] + interval[1]) / 2;
			}
			_measuredTime = _hgController.TmCount * CountPeriod + correction;
			RaiseCompleted();
		}

		/// <summary>
		/// Disarms the measurement, if one is armed.
		/// </summary>
		public void Stop()
		{
			if(_armed)
			{
				_hgController.TmArmed = false;
				_armed = false;
			}
		}

		/// <summary>
		/// Holds the measurement off while a C&amp;M capture runs.
		/// </summary>
		public void OnCAndMReceiveActiveChanged(object sender, CAndMReceiveActiveChangedEventArgs e)
		{
			_cAndMReceiveActive = e.IsActive();
		}

		/// <summary>
		/// [d0, d1] of the current trigger pair at the SFP and line rate in use; null without
		/// hardware or where the table has no slot (SFP #2 at 2457.6 Mbit/s).
		/// </summary>
		private double[] CorrectionInterval()
		{
			if(_hgController == null || _triggerCorrectionLookup == null)
			{
				return null;
			}
			double[][][] table = _triggerCorrectionLookup[(int)_hgController.SfpSelect][(int)_hgController.LineRate];
			if(table == null)
			{
				return null;
			}
			return table[(int)_startTriggerSource][(int)_stopTriggerSource];
		}

		private void RaiseCompleted()
		{
			TMCompletedHandler handlers = OnTMCompleted;
			if(handlers == null)
			{
				return;
			}
			TMCompletedEventArgs e = new TMCompletedEventArgs();
			foreach(TMCompletedHandler h in handlers.GetInvocationList())
			{
				Control control = h.Target as Control;
				if(control != null && control.InvokeRequired)
				{
					control.BeginInvoke(h, new object[] {this, e});
				}
				else
				{
					h(this, e);
				}
			}
		}

		#endregion

		#region Controller

		/// <summary>
		/// Writes the trigger settings to the hardware.
		/// </summary>
		public override void PostLoad()
		{
			if(_hgController == null)
			{
				return;
			}
			_hgController.TmStartSource = _startTriggerSource;
			_hgController.TmStartDelay = _startTriggerDelay;
			_hgController.TmStartPolarity = _startTriggerPolarity;
			_hgController.TmStopSource = _stopTriggerSource;
			_hgController.TmStopDelay = _stopTriggerDelay;
			_hgController.TmStopPolarity = _stopTriggerPolarity;
		}

		protected override void ExportSettings(XmlWriter w)
		{
			w.WriteElementString("OperatingState", _operatingState.ToString());
			w.WriteElementString("StartTriggerSource", ((int)_startTriggerSource).ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("StartTriggerDelay", _startTriggerDelay.ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("StartTriggerPolarity", _startTriggerPolarity.ToString());
			w.WriteElementString("StopTriggerSource", ((int)_stopTriggerSource).ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("StopTriggerDelay", _stopTriggerDelay.ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("StopTriggerPolarity", _stopTriggerPolarity.ToString());
		}

		protected override void ImportSettings(XmlReader r)
		{
			_operatingState = Boolean.Parse(r.ReadElementString("OperatingState"));
			_startTriggerSource = (TriggerSource)Int32.Parse(r.ReadElementString("StartTriggerSource"), CultureInfo.InvariantCulture);
			_startTriggerDelay = UInt32.Parse(r.ReadElementString("StartTriggerDelay"), CultureInfo.InvariantCulture);
			_startTriggerPolarity = (PolarityType)Enum.Parse(typeof(PolarityType), r.ReadElementString("StartTriggerPolarity"));
			_stopTriggerSource = (TriggerSource)Int32.Parse(r.ReadElementString("StopTriggerSource"), CultureInfo.InvariantCulture);
			_stopTriggerDelay = UInt32.Parse(r.ReadElementString("StopTriggerDelay"), CultureInfo.InvariantCulture);
			_stopTriggerPolarity = (PolarityType)Enum.Parse(typeof(PolarityType), r.ReadElementString("StopTriggerPolarity"));
		}

		protected override void ResetSettings()
		{
			_operatingState = false;
			_startTriggerSource = TriggerSource.ExtTrig1;
			_startTriggerDelay = 0;
			_startTriggerPolarity = PolarityType.Positive;
			_stopTriggerSource = TriggerSource.ExtTrig2;
			_stopTriggerDelay = 0;
			_stopTriggerPolarity = PolarityType.Positive;
		}

		#endregion
	}
}
