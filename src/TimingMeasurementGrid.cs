/*
 * Presents the timing measurement setup and result as property-grid rows and writes edits straight
 * through to the measurement controller and the test object. Each row has a spec field. The grid
 * asks GetValueProcessing for values and passes edits to SetValueProcessing; both match the spec
 * by reference and go through private properties that read or write the controller. Failed edits
 * are reported to the controller's message monitor instead of being thrown. When the controller
 * signals a completed measurement, the grid repaints and pulls the new measured time and
 * uncertainty.
 */
namespace Agilent.BasebandStudio.N5103
{
	using System;
	using System.Windows.Forms;
	using Agilent.BasebandStudio.PropertyGridLibrary;
	using System.ComponentModel;
	using System.Drawing;
	using Agilent.BasebandStudio.N5103.CommonUtilities;
	using Message = Agilent.BasebandStudio.N5103.CommonUtilities.Message;
	using Agilent.BasebandStudio.N5103.TimingMeasurement;
	using Agilent.BasebandStudio.N5103.Hardware;

	/// <summary>
	/// TimingMeasurementGrid displays the status and result of a timing measurement, and is its user interface
	///	</summary>
	public class TimingMeasurementGrid : PropertyGridPanel
	{
		#region member_variables
		PropertySpec OperatingStateSpec;
		PropertySpec StartTriggerSourceSpec;
		PropertySpec StartTriggerDelaySpec;
		PropertySpec StartTriggerPolaritySpec;
		PropertySpec StopTriggerSourceSpec;
		PropertySpec StopTriggerDelaySpec;
		PropertySpec StopTriggerPolaritySpec;
		PropertySpec MeasuredTimeSpec;
		PropertySpec TimeMeasurementUncertaintySpec;
		/// <summary>
		/// The test object holds the operating state; its controller, fetched once in the
		/// constructor, holds the trigger settings and results.
		/// </summary>
		RETest _reTest = null;
		TMController _c = null;
		#endregion

		#region constructor
		public TimingMeasurementGrid(RETest reTest, Image graphics)
			: base("Timing Measurement", graphics)
		{
			graphicsControl.Size = new System.Drawing.Size(720, 300);

			_reTest = reTest;
			_c = _reTest.GetTMController();

			string setupCat = "1. Measurement Setup";
			string resultCat = "2. Measurement Result";
			string triggerSourceHint = "External Trigger 1: TTL, LVCMOS, ISA SMB\n"
				+ "External Trigger 2: TTL, LVCMOS, Internal MCX\n"
				+ "Trigger 3: RF Pulse, ISA SMA\n"
				+ "TX Sync, Sync character strobe at 8B10B input.\n"
				+ "DL Basic Frame, 260.4 ns\n"
				+ "DL Hyper Frame, 66.7 us\n"
				+ "DL Node B Frame, 10.0 ms\n"
				+ "RX Sync, Sync character strobe at 10B8B output\n"
				+ "UL Basic Frame, 260.4 ns\n"
				+ "UL Hyper Frame, 66.7 us\n"
				+ "UL Node B Frame, 10.0 ms";
			string startTriggerSourceHint
				= "The trigger that starts the timing measurement.\n\n" + triggerSourceHint;
			string stopTriggerSourceHint
				= "The trigger that stops the timing measurement.\n\n" + triggerSourceHint;
			// One delay count is Tc/32: Tc = 1/3.84 MHz ≈ 260.4 ns, so a count ≈ 8.14 ns and the
			// 16,000,000 maximum ≈ 130.2 ms.
			string triggerDelayHint = "event delay from input by N counts.\n"
				+ "N is the input count, Minimum: 0, Maximum: 16,000,000\n"
				+ "Unit: Tc/32 (Tc is the chip clock period, Tc=1/3.84MHz)";
			string startTriggerDelayHint = "Start " + triggerDelayHint;
			string stopTriggerDelayHint = "Stop " + triggerDelayHint;

			OperatingStateSpec = new PropertySpec(
				"Operating State", typeof(bool), setupCat,
				"If the operating state is on, when \"Run\" is pressed, timing measurement will be executed.",
				_reTest.TimingMeasurementOpState, null, typeof(OnOffOptionConverter));
			StartTriggerSourceSpec = new PropertySpec(
				"Start Trigger Source", typeof(Agilent.BasebandStudio.N5103.Hardware.TriggerSource),
				setupCat, startTriggerSourceHint,
				_c.StartTriggerSource, null, typeof(TriggerSourceTypeConverter));
			StartTriggerDelaySpec = new PropertySpec(
				"Start Trigger Delay (TC/32)", typeof(uint),
				setupCat, startTriggerDelayHint,
				_c.StartTriggerDelay);
			StartTriggerPolaritySpec = new PropertySpec(
				"Start Trigger Polarity", typeof(PolarityType),
				setupCat, "The polarity of the start trigger",
				_c.StartTriggerPolarity, null, typeof(PolarityTypeConverter));
			StopTriggerSourceSpec = new PropertySpec(
				"Stop Trigger Source", typeof(TriggerSource),
				setupCat, stopTriggerSourceHint,
				_c.StopTriggerSource, null, typeof(TriggerSourceTypeConverter));
			StopTriggerDelaySpec = new PropertySpec(
				"Stop Trigger Delay (TC/32)", typeof(uint),
				setupCat, stopTriggerDelayHint,
				_c.StopTriggerDelay);
			StopTriggerPolaritySpec = new PropertySpec(
				"Stop Trigger Polarity", typeof(PolarityType),
				setupCat, "The polarity of the stop trigger",
				_c.StopTriggerPolarity, null, typeof(PolarityTypeConverter));
			MeasuredTimeSpec = new PropertySpec(
				"Measured Time", typeof(string),
				resultCat, "The time measured from start trigger to stop trigger.",
				_c.MeasuredTime, null, typeof(TimeNsConverter));
			TimeMeasurementUncertaintySpec = new PropertySpec(
				"Time Measurement Uncertainty", typeof(string),
				resultCat, "The uncertainty on the measurement is based on clock resolution and selected trigger uncertainty.",
				_c.GetMeasurementUncertainty(), null, typeof(TimeNs2Converter));

			Add(OperatingStateSpec);
			Add(StartTriggerSourceSpec);
			Add(StartTriggerDelaySpec);
			Add(StartTriggerPolaritySpec);
			Add(StopTriggerSourceSpec);
			Add(StopTriggerDelaySpec);
			Add(StopTriggerPolaritySpec);
			Add(MeasuredTimeSpec);
			Add(TimeMeasurementUncertaintySpec);

			// Only the two result rows are read-only; SetValueProcessing has no branch for them,
			// so no edit of theirs reaches the controller.
			MeasuredTimeSpec.State = DisplayState.ReadOnly;
			TimeMeasurementUncertaintySpec.State = DisplayState.ReadOnly;


			// This subscription lets a finished measurement repaint the grid so the result rows
			// show the new values.
			reTest.GetTMController().OnTMCompleted += new TMCompletedHandler(OnTMCompleted);
		}
		#endregion

		#region pg_callbacks
		/// <summary>
		/// Matches by reference against the spec fields and returns the live value, so each refresh
		/// reflects the controller's current state; the uncertainty is recomputed on every read
		/// rather than cached.
		/// </summary>
		protected override void GetValueProcessing(object sender, PropertySpecEventArgs e)
		{
			if (e.Property == OperatingStateSpec)
				e.Value = OperatingState;
			else if (e.Property == StartTriggerSourceSpec)
				e.Value = StartTriggerSource;
			else if (e.Property == StartTriggerDelaySpec)
				e.Value = StartTriggerDelay;
			else if (e.Property == StartTriggerPolaritySpec)
				e.Value = StartTriggerPolarity;
			else if (e.Property == StopTriggerSourceSpec)
				e.Value = StopTriggerSource;
			else if (e.Property == StopTriggerDelaySpec)
				e.Value = StopTriggerDelay;
			else if (e.Property == StopTriggerPolaritySpec)
				e.Value = StopTriggerPolarity;
			else if (e.Property == MeasuredTimeSpec)
				e.Value = MeasuredTime;
			else if (e.Property == TimeMeasurementUncertaintySpec)
				e.Value = _c.GetMeasurementUncertainty();
		}

		/// <summary>
		/// Conversions and casts can throw. For example, Convert.ToUInt32 on -5 raises
		/// OverflowException, and casting a value of the wrong type raises InvalidCastException.
		/// The catch posts the exception text as an error message on the controller's monitor, and
		/// the setting is not assigned.
		/// </summary>
		protected override void SetValueProcessing(object sender, PropertySpecEventArgs e)
		{
			try
			{
				if (e.Property == OperatingStateSpec)
					OperatingState = Convert.ToBoolean(e.Value);
				else if (e.Property == StartTriggerSourceSpec)
					StartTriggerSource = (TriggerSource)e.Value;
				else if (e.Property == StartTriggerDelaySpec)
					StartTriggerDelay = Convert.ToUInt32(e.Value);
				else if (e.Property == StartTriggerPolaritySpec)
					StartTriggerPolarity = (PolarityType)e.Value;
				else if (e.Property == StopTriggerSourceSpec)
					StopTriggerSource = (TriggerSource)e.Value;
				else if (e.Property == StopTriggerDelaySpec)
					StopTriggerDelay = Convert.ToUInt32(e.Value);
				else if (e.Property == StopTriggerPolaritySpec)
					StopTriggerPolarity = (PolarityType)e.Value;
			}
			catch (Exception ex)
			{
				Message m = new Message(_c, ex.Message,
					DateTime.Now, MessageType.Err);
				_c.MessageMonitorModel.PostMessage(m);
			}
		}


		#endregion

		/// <summary>
		/// The operating state lives on the test object, not on the controller.
		/// </summary>
		bool OperatingState
		{
			get { return _reTest.TimingMeasurementOpState; }
			set { _reTest.TimingMeasurementOpState = value; }
		}

		Agilent.BasebandStudio.N5103.Hardware.TriggerSource StartTriggerSource
		{
			get { return _c.StartTriggerSource; }
			// Changing either source can show or hide the matching polarity row, so visibility is
			// recomputed after every source change.
			set
			{
				_c.StartTriggerSource = value;
				UpdateTriggerPolarityDisplay();
			}
		}
		uint StartTriggerDelay
		{
			get { return _c.StartTriggerDelay; }
			// Values above 16,000,000 are stored as 16,000,000, so 20,000,000 becomes 16,000,000;
			// values in range are stored as given.
			set
			{
				if (value < (uint)(0))
					_c.StartTriggerDelay = (uint)(0);
				else if (value > (uint)(16000000))
					_c.StartTriggerDelay = (uint)(16000000);
				else
					_c.StartTriggerDelay = value;
			}
		}
		PolarityType StartTriggerPolarity
		{
			get { return _c.StartTriggerPolarity; }
			set { _c.StartTriggerPolarity = value; }
		}
		Agilent.BasebandStudio.N5103.Hardware.TriggerSource StopTriggerSource
		{
			get { return _c.StopTriggerSource; }
			set
			{
				_c.StopTriggerSource = value; 
				UpdateTriggerPolarityDisplay();
			}
		}
		uint StopTriggerDelay
		{
			get { return _c.StopTriggerDelay; }
			// Same clamp as the start delay.
			set
			{
				if (value < (uint)(0))
					_c.StopTriggerDelay = (uint)(0);
				else if (value > (uint)(16000000))
					_c.StopTriggerDelay = (uint)(16000000);
				else
					_c.StopTriggerDelay = value;
			}
		}
		PolarityType StopTriggerPolarity
		{
			get { return _c.StopTriggerPolarity; }
			set { _c.StopTriggerPolarity = value; }
		}
		/// <summary>
		/// Exposes the controller's last measured time as a double for the result row.
		/// </summary>
		double MeasuredTime
		{
			get { return _c.MeasuredTime; }
		}

		#region EVENT_HANDLER

		/// <summary>
		/// Refresh makes the grid query every row again, picking up the new measured time and
		/// uncertainty.
		/// </summary>
		private void OnTMCompleted(object sender, TMCompletedEventArgs e)
		{
			this.Refresh();
		}

		#endregion

		/// <summary>
		/// A polarity row is shown only when its matching source is EXT_TRIGGER_1 or EXT_TRIGGER_2
		/// and is hidden for any other source. For example, a start source of EXT_TRIGGER_2 with a
		/// stop source of another value shows start polarity and hides stop polarity.
		/// </summary>
		private void UpdateTriggerPolarityDisplay()
		{
			if ((_c.StartTriggerSource == TriggerSource.EXT_TRIGGER_1)
				|| (_c.StartTriggerSource == TriggerSource.EXT_TRIGGER_2))
				StartTriggerPolaritySpec.State = DisplayState.Normal;
			else
				StartTriggerPolaritySpec.State = DisplayState.Invisible;
			if ((_c.StopTriggerSource == TriggerSource.EXT_TRIGGER_1)
				|| (_c.StopTriggerSource == TriggerSource.EXT_TRIGGER_2))
				StopTriggerPolaritySpec.State = DisplayState.Normal;
			else
				StopTriggerPolaritySpec.State = DisplayState.Invisible;
		}

		/// <summary>
		/// The constructor does not set polarity visibility, so owners call this once the grid
		/// exists to match the rows to the current sources.
		/// </summary>
		public void UpdateDisplay()
		{
			UpdateTriggerPolarityDisplay();
		}	
	}
}
