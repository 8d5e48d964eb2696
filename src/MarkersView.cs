/*
 * Presents the setup of two hardware markers as a property grid and routes every read and edit to
 * the marker controller taken from the test object. Each marker has five specs: output mode,
 * event, timing offset, read-only offset uncertainty and polarity. Reads arrive in
 * GetValueProcessing and match on the property name. Writes arrive in SetValueProcessing, match on
 * the spec object and go through private properties that clamp the offset or adjust field states.
 * Choosing the timing-measure clock as a marker's event disables that marker's offset fields, and
 * UpdateDisplay reapplies that rule from the controller.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Message = Agilent.BasebandStudio.N5103.CommonUtilities.Message;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.PropertyGridLibrary;
namespace Agilent.BasebandStudio.N5103
{
    /// <summary>
    /// Summary description for MarkersView.
    /// </summary>
    public class MarkersView : PropertyGridPanel
    {
        /// <summary>
        /// SetValueProcessing compares incoming properties against these spec objects by reference,
        /// so they must be the same instances that were added to the grid.
        /// </summary>
        private PropertySpec Marker1OutputModeSpec;
        private PropertySpec Marker1EventSpec;
        private PropertySpec Marker1TimingOffsetSpec;
        private PropertySpec Marker1OffsetUncertaintySpec;
        private PropertySpec Marker1OutputPolaritySpec;

        /// <summary>
        /// Marker 2 spec names end in a space, for example "Output Mode " against "Output Mode".
        /// This keeps every name distinct, which the name switch in GetValueProcessing relies on.
        /// </summary>
        private PropertySpec Marker2OutputModeSpec;
        private PropertySpec Marker2EventSpec;
        private PropertySpec Marker2TimingOffsetSpec;
        private PropertySpec Marker2OffsetUncertaintySpec;
        private PropertySpec Marker2OutputPolaritySpec;

        /// <summary>
        /// Controller for both markers, fetched once in the constructor; in its offset calls, index
        /// 0 selects marker 1 and index 1 selects marker 2.
        /// </summary>
        private N5103.Marker.MarkerController _c = null;
        private RETest _reTest = null;


        public MarkersView(RETest reTest) : base("Marker Setup")
        {
            _reTest = reTest;

            _c = _reTest.GetMarkerController();

            string markerEventsDescription = "The source of the marker signal.\n\n" 
                + "TX Sync, Sync character strobe at 8B10B input.\n"
                + "DL Basic Frame, 260.4 ns\n"
                + "DL Hyper Frame, 66.7 us\n"
                + "DL Node B Frame, 10.0 ms\n"
                + "RX Sync, Sync character strobe at 10B8B output\n"
                + "UL Basic Frame, 260.4 ns\n"
                + "UL Hyper Frame, 66.7 us\n"
                + "UL Node B Frame, 10.0 ms\n"
                + "Timing Measure Clock, 122.88 MHz\n"
                + "RF Pulse Detect";

            // One count is Tc/32. With Tc = 1/3.84 MHz, about 260.4 ns, a count is about 8.14 ns,
            // so an offset of 32 delays the marker by one chip.
            string offsetDescription = "Offset from the marker event by N counts.\n"
                + "Unit: Tc/32 (Tc is the chip clock period, Tc=1/3.84MHz)\n"
                + "N is the input count, Minimum: 0, Maximum: depends on the link rate, SERDES type, and marker event type (Please refer to the Help document for a comprehensive description)\n";
            string uncertaintyDescription = "TX Sync, DL Basic Frame, DL Hyper Frame, DL Node B Frame, "
                + "Rx Sync, UL Basic Frame, UL Hyper Frame, UL Node B Frame: Leading edge of Marker at SMB will be at or before the leading edge of the K28.5 sync character at the host side SFP connection."
                + "The uncertainty value of the Marker timing is the worst case arrival time before the sync character.  Uncertainty is due to variable startup latency in the SERDES IO Block.  Latency should stable while link is active.\n\n"
                + "RF Pulse Detector: Leading edge of Marker at SMB will be at or before the leading edge of the RF envelope of the leading edge of the zero value I Q chip samples at the SMA connection."
                + "The uncertainty value of the Marker timing is worst case arrival time before the zero I Q level.  Uncertainty is due to variation in RF level detection due to RF amplitude and frequency variations.\n\n"
                + "Timing Measure Ref Clock: 122.88 MHz Clock, uncertainty is not applicable.";
            // Each spec is labelled by its first argument, grouped under its "Marker 1" or "Marker
            // 2" string, described by the help text and seeded with the controller's current
            // value.
            Marker1OutputModeSpec =
                new PropertySpec("Output Mode", typeof(MarkerModeType), "Marker 1", "If the output mode is On, marker events will be generated.",
                _c.Marker1Mode, null, typeof(MarkerModeConverter));
            Marker1EventSpec =
                new PropertySpec("Marker Event", typeof(MarkerEventType), "Marker 1", markerEventsDescription,
                _c.Marker1Event, null, typeof(MarkerEventTypeConverter));
              Marker1TimingOffsetSpec =
                new PropertySpec("Timing Offset (TC/32)", typeof(System.Int32), "Marker 1", offsetDescription,
              _c.Marker1Offset);
              // The uncertainty comes from the controller and is not entered by the user; index 0
              // selects marker 1.
              Marker1OffsetUncertaintySpec =
                  new PropertySpec("Timing Offset Uncertainty (TC/32)", typeof(System.Int32), "Marker 1", uncertaintyDescription,
                _c.GetOffsetUncertainty(0));
            Marker1OutputPolaritySpec =
                new PropertySpec("Output Polarity", typeof(PolarityType), "Marker 1", "Marker output polarity",
                _c.Marker1Polarity, null, typeof(PolarityTypeConverter));

            Marker2OutputModeSpec =
                new PropertySpec("Output Mode ", typeof(MarkerModeType), "Marker 2", "If the output mode is On, marker events will be generated.",
                _c.Marker2Mode, null, typeof(MarkerModeConverter));
            Marker2EventSpec =
                new PropertySpec("Marker Event ", typeof(MarkerEventType), "Marker 2", markerEventsDescription,
                _c.Marker2Event, null, typeof(MarkerEventTypeConverter));
            Marker2TimingOffsetSpec =
                new PropertySpec("Timing Offset (TC/32) ", typeof(System.Int32), "Marker 2", offsetDescription,
                _c.Marker2Offset);
            Marker2OffsetUncertaintySpec =
                  new PropertySpec("Timing Offset Uncertainty (TC/32) ", typeof(System.Int32), "Marker 2", uncertaintyDescription,
                _c.GetOffsetUncertainty(1));
            Marker2OutputPolaritySpec =
                new PropertySpec("Output Polarity ", typeof(PolarityType), "Marker 2", "Marker output polarity",
                _c.Marker2Polarity, null, typeof(PolarityTypeConverter));

            this.Add(Marker1OutputModeSpec);
            this.Add(Marker1EventSpec);
            this.Add(Marker1TimingOffsetSpec);
            this.Add(Marker1OffsetUncertaintySpec);
            this.Add(Marker1OutputPolaritySpec);

            this.Add(Marker2OutputModeSpec);
            this.Add(Marker2EventSpec);
            this.Add(Marker2TimingOffsetSpec);
            this.Add(Marker2OffsetUncertaintySpec);
            this.Add(Marker2OutputPolaritySpec);

            // Uncertainty is display-only. EnableMarker1OffsetField and EnableMarker2OffsetField
            // later switch it between ReadOnly and Disable but never make it editable.
            Marker1OffsetUncertaintySpec.State = DisplayState.ReadOnly;
            Marker2OffsetUncertaintySpec.State = DisplayState.ReadOnly;
        }


        /// <summary>
        /// Answers each grid read from the controller's live state rather than from the value the
        /// spec was seeded with, so changes made elsewhere show on the next read. Uncertainty is
        /// recomputed by GetOffsetUncertainty on every read, and an unknown name leaves e.Value
        /// untouched.
        /// </summary>
        protected override void GetValueProcessing(object sender, PropertySpecEventArgs e)
        {

            switch (e.Property.Name)
            {
                case "Output Mode":  e.Value = Marker1OutputMode;
                    break;
                case "Marker Event":e.Value = Marker1Event;
                    break;
                case "Timing Offset (TC/32)":e.Value = Marker1TimingOffset;
                    break;
                case "Timing Offset Uncertainty (TC/32)":  e.Value = _c.GetOffsetUncertainty(0);
                    break;
                case "Output Polarity":e.Value = Marker1OutputPolarity;
                    break;
                case "Output Mode ": e.Value = Marker2OutputMode;
                    break;
                case "Marker Event ":e.Value = Marker2Event;
                    break;
                case "Timing Offset (TC/32) ": e.Value = Marker2TimingOffset;
                    break;
                case "Timing Offset Uncertainty (TC/32) ": e.Value = _c.GetOffsetUncertainty(1);
                    break;
                case "Output Polarity ":e.Value = Marker2OutputPolarity;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes an edited value to the controller through the matching private property. Any
        /// exception is turned into an error Message posted to the controller's message monitor
        /// model instead of reaching the grid. Examples are a failed cast or a negative offset that
        /// makes Convert.ToUInt32 throw OverflowException.
        /// </summary>
        protected override void SetValueProcessing(object sender, PropertySpecEventArgs e)
        {
            try
            {
                if (e.Property == this.Marker1OutputModeSpec)
                {
                    Marker1OutputMode = (MarkerModeType)e.Value;
                }
                else if (e.Property == this.Marker1EventSpec)
                {
                    Marker1Event = (MarkerEventType)e.Value;
                }
                else if (e.Property == this.Marker1TimingOffsetSpec)
                {
                    // Takes the Int32 that the grid edits: -5 throws and is reported, while 20
                    // passes on to the clamping setter.
                    Marker1TimingOffset = Convert.ToUInt32(e.Value);
                }
                else if (e.Property == this.Marker1OutputPolaritySpec)
                {
                    Marker1OutputPolarity = (PolarityType)e.Value;
                }
                if (e.Property == this.Marker2OutputModeSpec)
                {
                    Marker2OutputMode = (MarkerModeType)e.Value;
                }
                else if (e.Property == this.Marker2EventSpec)
                {
                    Marker2Event = (MarkerEventType)e.Value;
                }
                else if (e.Property == this.Marker2TimingOffsetSpec)
                {
                    Marker2TimingOffset = Convert.ToUInt32(e.Value);
                }
                else if (e.Property == this.Marker2OutputPolaritySpec)
                {
                    Marker2OutputPolarity = (PolarityType)e.Value;
                }
            }
            catch (Exception ex)
            {
                // ex.Message becomes the message text, stamped with the local time and typed as
                // Error.
                Message m = new Message(_c, ex.Message, System.DateTime.Now, MessageType.Error);
                _c.MessageMonitorModel.PostMessage(m);
            }
        }
        private MarkerModeType Marker1OutputMode
        {
            get{return _c.Marker1Mode;}
            set{_c.Marker1Mode = value;}
        }
        private MarkerModeType Marker2OutputMode
        {
            get { return _c.Marker2Mode; }
            set { _c.Marker2Mode = value; }
        }
        /// <summary>
        /// Setting the event also decides whether the offset fields apply. The timing-measure
        /// clock, for which the help text says uncertainty does not apply, disables the offset and
        /// uncertainty fields, and any other event re-enables them. The check reads the event back
        /// from the controller, so it follows whatever value the controller kept.
        /// </summary>
        private MarkerEventType Marker1Event
        {
            get { return _c.Marker1Event; }
            set 
            {
                _c.Marker1Event = value;
                if (_c.Marker1Event == MarkerEventType.TimingMeasureClock)
                    EnableMarker1OffsetField(false);
                else
                    EnableMarker1OffsetField(true);

            }
        }
        /// <summary>
        /// Same rule as Marker1Event, applied to marker 2's fields.
        /// </summary>
        private MarkerEventType Marker2Event
        {
            get { return _c.Marker2Event; }
            set 
            {
                _c.Marker2Event = value;
                if (_c.Marker2Event == MarkerEventType.TimingMeasureClock)
                    EnableMarker2OffsetField(false);
                else
                    EnableMarker2OffsetField(true);
            }
        }
        /// <summary>
        /// Clamps to the controller's limit from GetMaxLimitOffset(0), which the help text says
        /// depends on link rate, SERDES type and marker event. If that limit were 1000, a value of
        /// 1500 would store 1000 and 600 would store 600.
        /// </summary>
        private UInt32 Marker1TimingOffset
        {
            get { return _c.Marker1Offset; }
            set
            {
                if (value < 0)
                {
                    _c.Marker1Offset = 0;
                }
                else if (value > _c.GetMaxLimitOffset(0))
                {
                    _c.Marker1Offset = _c.GetMaxLimitOffset(0);
                }
                else
                {
                    _c.Marker1Offset = value;
                }
            }
        }
        /// <summary>
        /// Same clamping as Marker1TimingOffset, using index 1 for marker 2's limit.
        /// </summary>
        private UInt32 Marker2TimingOffset
        {
            get { return _c.Marker2Offset; }
            set
            {
                if (value < 0)
                {
                    _c.Marker2Offset = 0;
                }
                else if (value > _c.GetMaxLimitOffset(1))
                {
                    _c.Marker2Offset = _c.GetMaxLimitOffset(1);
                }
                else
                {
                    _c.Marker2Offset = value;
                }
            }
        }
        private PolarityType Marker1OutputPolarity
        {
            get { return _c.Marker1Polarity; }
            set { _c.Marker1Polarity = value; }
        }
        private PolarityType Marker2OutputPolarity
        {
            get { return _c.Marker2Polarity; }
            set { _c.Marker2Polarity = value; }
        }

        /// <summary>
        /// When enabled, the offset is editable and its uncertainty read-only; when disabled, both
        /// are set to Disable.
        /// </summary>
        private void EnableMarker2OffsetField(bool val)
        {
            if (val == true)
            {
                Marker2TimingOffsetSpec.State = DisplayState.Default;
                Marker2OffsetUncertaintySpec.State = DisplayState.ReadOnly;
            }
            else
            {
                Marker2TimingOffsetSpec.State = DisplayState.Disable;
                Marker2OffsetUncertaintySpec.State = DisplayState.Disable;
            }
        }
        private void EnableMarker1OffsetField(bool val)
        {
            if (val == true)
            {
                Marker1TimingOffsetSpec.State = DisplayState.Default;
                Marker1OffsetUncertaintySpec.State = DisplayState.ReadOnly;
            }
            else
            {
                Marker1TimingOffsetSpec.State = DisplayState.Disable;
                Marker1OffsetUncertaintySpec.State = DisplayState.Disable;
            }
        }

        /// <summary>
        /// Reapplies the timing-measure-clock rule from the controller's current events, for cases
        /// where they changed outside this grid's setters, then refreshes the panel.
        /// </summary>
        public void UpdateDisplay()
        {
            if (this._c.Marker1Event == MarkerEventType.TimingMeasureClock)
            {
                EnableMarker1OffsetField(false);
            }
            else
            {
                EnableMarker1OffsetField(true);
            }

            if (this._c.Marker2Event == MarkerEventType.TimingMeasureClock)
            {
                EnableMarker2OffsetField(false);
            }
            else
            {
                EnableMarker2OffsetField(true);
            }
            this.Refresh();
        }
    }
}
