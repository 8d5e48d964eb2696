/*
 * Builds a property grid over one CPRI link controller and its two SERDES controllers. Each row is
 * a PropertySpec whose value is read from the controller in GetValueProcessing and written back in
 * SetValueProcessing, both through private pass-through properties. The constructor creates and
 * adds the rows, works out which rows are visible, editable or read-only from the selected SFP
 * module, its connection and capability flags and the two clock source settings, and then
 * subscribes to change events from the link model and from the selected SFP's model. Event
 * handlers and some property setters re-run the Update…Display methods, which only change row
 * states, and Refresh redraws the grid. One grid slot holds either the pre-emphasis row or the
 * high-current amplitude row, swapped by index.
 */
using Agilent.BasebandStudio.PropertyGridLibrary;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Link;


namespace Agilent.BasebandStudio.N5103
{
    /// <summary>
    /// Displays the parameter settings of a CPRI link.
    ///
    /// General Description
    /// The settings are displayed in six logical groups;
    /// Link Control, Connection Status, SFP Module Hardware, SFP #1 SERDES, SFP #2 SERDES and Reference Clock.
    /// The SFP modules attach to the link. The SERDES attach to the SFP modules.
    ///
    /// Behavior
    /// Parameters that must not change while the link is being established are blocked
    /// through ParameterBlockingLink.
    ///
    /// Some parameters also modify others or cause the display to change. For example,
    /// the amplitude control of SERDES 1 shows pre-emphasis levels when pre-emphasis is
    /// enabled and output current levels when it is disabled.
    /// </summary>
    public class LinkSettingsGrid : PropertyGridPanel
    {
        #region Fields

        /// <summary>
        /// The link controller that every row reads from and writes to. It also supplies the SFP
        /// controllers and the message monitor that receives failed edits.
        /// </summary>
        private LinkController _c = null;
        /// <summary>
        /// Unlike the SFP hardware rows, which look up the selected module on every access, the
        /// SERDES rows always use these two instances fixed at construction, whichever module is
        /// selected.
        /// </summary>
        private PmcSerdesController _serdes1 = null;
        private TlkSerdesController _serdes2 = null;
        private PropertySpec IsRecSpec;
        /// <summary>
        /// Kept as a single delegate instance so that OnLinkModelChanged can detach it from one SFP
        /// model and attach it to the other when the selection changes.
        /// </summary>
        private ModelChangedHandler _sfpModelChangedListener = null;

        /// <summary>
        /// Link control rows. They are writable, but ParameterBlockingLink can make the link type
        /// read-only.
        /// </summary>
        private PropertySpec LinkTypeSpec;
        private PropertySpec RequestREResetSpec;
        private PropertySpec SDIAlarmBitSpec;
        private PropertySpec RAIAlarmDLSpec;

        /// <summary>
        /// Connection status rows. The constructor makes all of them read-only, and
        /// SetValueProcessing has no branch for any of them.
        /// </summary>
        private PropertySpec CurrentStateSpec;
        private PropertySpec AcknowledgeREResetSpec;
        private PropertySpec LOSAlarmSpec;
        private PropertySpec LOFAlarmSpec;
        private PropertySpec RAIAlarmSpec;
        private PropertySpec SDIAlarmSpec;

        /// <summary>
        /// SFP hardware rows. They describe whichever module is currently selected in the
        /// controller, not a fixed one.
        /// </summary>
        private PropertySpec SFPModuleSpec;
        private PropertySpec TransmitSpec;
        private PropertySpec RateSpec;
        private PropertySpec SfpConnectedSpec;
        private PropertySpec SfpRXLosSpec;
        private PropertySpec SfpTxFaultSpec;

        /// <summary>
        /// SERDES rows. PreEmphasisLevelSpec and HighCurrentLevelSpec share one display name and
        /// both map onto the same raw amplitude value of SERDES 1, and only one of them is in the
        /// grid at a time.
        /// </summary>
        private PropertySpec Serdes1Spec;
        private PropertySpec Serdes2Spec;
        private PropertySpec Serdes1LineBitRateSpec;
        private PropertySpec Serdes2LineBitRateSpec;
        private PropertySpec Serdes1InternalLoopbackModeSpec;
        private PropertySpec Serdes2InternalLoopbackModeSpec;
        private PropertySpec PreEmphasisSpec;
        private PropertySpec PreEmphasisLevelSpec;
        private PropertySpec EqualizationSpec;
        private PropertySpec HighCurrentLevelSpec;
        /// <summary>
        /// Grid position of the amplitude row, taken from Add in the constructor.
        /// UpdatePreEmpHighCurrentDisplay removes and inserts at this position, so it stays correct
        /// only while no row is added or removed before it.
        /// </summary>
        private int _amplitudeControlIndex = 0;
        private PropertySpec Serdes2RXLosSpec;

        /// <summary>
        /// Reference clock rows. UpdateClockDisplay decides, from the two source settings, whether
        /// the lock row and the external frequency row are shown.
        /// </summary>
        private PropertySpec ReferenceClockSourceSpec;
        private PropertySpec ReferenceFrequencySourceSpec;
        private PropertySpec ExternalReferenceFrequencySpec;
        private PropertySpec ReferenceClockLockSpec;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Loads property listing. Updates display for configuration of hardware.
        /// Adds change listener for future changes to configuration.
        /// </summary>
        /// <param name="c">The link controller whose settings are displayed.</param>
        public LinkSettingsGrid(LinkController c) : base("Link Settings")
        {
            _c = c;
            // The casts require SFP #1 to carry a PmcSerdesController and SFP #2 a
            // TlkSerdesController. Otherwise the field is null and building the SERDES rows below
            // throws. Both fields must be set before any spec is built, because PreEmphasisLevel
            // and HighCurrentLevel read _serdes1.
            _serdes1 = c.GetSfp(SfpModuleOption.Sfp1).GetSerdes() as PmcSerdesController;
            _serdes2 = c.GetSfp(SfpModuleOption.Sfp2).GetSerdes() as TlkSerdesController;


            #region LinkSpec Stuff

            #region Categories

            // Names of the six row groups. Each spec below passes one of them as its category.
            string ps0_linkControl = "1. Link Control";
            string ps1_linkStatus = "2. Connection Status";
            string ps2_sfpModule = "3. SFP Module Hardware";
            string ps3_serdes1 = "4. SFP #1 SERDES";
            string ps4_serdes2 = "5. SFP #2 SERDES";
            string ps5_refClk = "6. Reference Clock";

            #endregion Categories

            #region Descriptions

            // Help texts for the rows. Each one is passed as the description argument of exactly
            // one spec further down.
            string ld0 = "The CPRI link can be established in either passive or active mode.  Make this selection before establishing the link";

            string sd0 = "Setting this bit on the downlink connection requests the RE to reset.";
            string sd1 = "SDI (SAP Defect Indication) bit.  Set this bit to inform the RE that " +
                "the link shall not be used for any of the Service Access Points.";
            string sd2 = "RAI (Remote Alarm Indication) bit.  Any errors, including LOS and LOF, " +
                "that are linked to CPRI transceiver are indicated by the RAI information.  Set the RAI bit " +
                "to indicate such errors.";
            string sd3 = "The current state in the link setup sequence.";
            string sd4 = "If this bit is set, that means the request for RE to reset has been acknowledged by the RE."; 
            string sd5 = "LOS (Loss of Signal) bit is set when at least 16 8B/10B violations occur among a whole hyperframe."; 
            string sd6 = "LOF (Loss of Frame) bit is set when the hyperframe alignment cannot be achieved or is lost.";
            string sd7 = "RAI (Remote Alarm Indication) bit is set when any errors, including LOS and LOF, that are linked to CPRI transceiver occur.";
            string sd8 = "SDI (SAP Defect Indication) bit is set by the REC to inform the RE not to use link for SAPs."; 
            
            string sfp0 = "SFP module selection, SFP #1 or SFP #2";
            string sfp1 = "The control enables/disables transmit of the selected SFP module.";
            string sfp2 = "Select between full or reduced receiver bandwidth.";
            string sfp3 = "Indicate whether the SFP module is present.";
            string sfp4 = "Loss of signal.";
            string sfp5 = "Transmitter fault indication.";

            string s1d0 = "This control enables/disables the SERDES (converts parallel data transmission to serial)";
            string s1d1 = "The rate or speed at which data is transferred.  CPRI allows three line bit rate options.  For SFP #1 (PMC 10GX), all three rates are supported.";
            string s1d2 = "The pre-emphasis circuit accentuates high-frequency components.";
            string s1d3 = "Pre-emphasis settings.";
            string s1d4 = "Receive equalization boosts the high frequency content of received signals, counteracting some of the high frequency attenuation incurred with transmission over PCB traces and cables.";
            string s1d5 = "Speed transmit output levels.";
            string s1d6 = "Set the loopback mode of the SFP for testing and debugging purposes (Ex. for setup, timing characterization, diagnostics).";

            string s2d0 = "This control enables/disables the SERDES (converts parallel data transmission to serial)";
            string s2d1 = "The rate or speed at which data is transferred.  CPRI allows three line bit rate options.  For SPF #2 (TLK1201), only two rate options are supported.";
            string s2d2 = "Set the loopback mode of the SFP for testing and debugging purposes (Ex. for setup, timing characterization, diagnostics).";
            string s2d3 = "Loss of signal.";
            string s3d0 = "Internal clock source: Generated by internal PLL circuitry based on SERDES and the link rate.\n  SERDES 1\n    link rate - reference clock rate\n    2457.6 Mbps - 122.88 MHz\n    1228.8 Mbps -  61.44 MHz\n  SERDES 2\n    1228.8 Mbps - 122.88 MHz\n     614.4 Mbps -  61.44 MHz\nExternal clock source: User can provide an external clock into the connector labeled 5 on the N5103A card at the rate shown above.";
            string s3d1 = "Internal: An on-board 40MHz reference frequency is used.\nExternal: User can provide an external reference clock into the connector labeled 5 on the N5103A at a selected frequency (see choices under External Reference Frequency).";
            string s3d2 = "The frequency of the Reference Frequency.";
            string s3d3 = "Indicate whether the reference clock is locked or unlocked.";

            #endregion Descriptions

            #region Specs

            IsRecSpec =
               new PropertySpec(
               "Is this REC?", typeof(bool), ps0_linkControl,
               "If true, REC; if false, RE.");

            // Each spec gets a display name, a value type, a category, a help text, the
            // controller's value at construction and a type converter. While the grid is open,
            // GetValueProcessing supplies the current value instead.
            LinkTypeSpec =
                new PropertySpec(
                "Link Type", typeof(LinkType), ps0_linkControl, ld0,
                c.LinkType, null, typeof(LinkTypeConverter));

            RequestREResetSpec =
                new PropertySpec(
                "Request RE Reset, Downlink L1 Bit", typeof(SetClearBit), ps0_linkControl, sd0,
                c.RequestREReset, null, typeof(SetClearBitConverter));

            SDIAlarmBitSpec =
                new PropertySpec(
                "SDI Alarm Bit", typeof(SetClearBit), ps0_linkControl, sd1,
                c.SdiAlarm, null, typeof(SetClearBitConverter));

            RAIAlarmDLSpec =
                new PropertySpec(
                "RAI Alarm Bit", typeof(SetClearBit), ps0_linkControl, sd2,
                c.RaiAlarmDL, null, typeof(SetClearBitConverter));

            CurrentStateSpec =
                new PropertySpec(
                "Current State", typeof(LinkSetupState), ps1_linkStatus, sd3,
                c.CurrentState, null, typeof(LinkSetupStateConverter));

            AcknowledgeREResetSpec =
                new PropertySpec(
                "Acknowledge RE Reset, Uplink L1 Bit", typeof(SetClearBit), ps1_linkStatus, sd4,
                c.AcknowledgeREReset, null, typeof(SetClearBitConverter));

            LOSAlarmSpec =
                new PropertySpec(
                "LOS Alarm", typeof(SetClearBit), ps1_linkStatus, sd5,
                c.LosAlarm, null, typeof(SetClearBitConverter));

            LOFAlarmSpec =
                new PropertySpec(
                "LOF Alarm", typeof(SetClearBit), ps1_linkStatus, sd6,
                c.LofAlarm, null, typeof(SetClearBitConverter));

            RAIAlarmSpec =
                new PropertySpec(
                "RAI Alarm", typeof(SetClearBit), ps1_linkStatus, sd7,
                c.RaiAlarm, null, typeof(SetClearBitConverter));

            SDIAlarmSpec =
                new PropertySpec(
                "SDI Alarm", typeof(SetClearBit), ps1_linkStatus, sd8,
                c.ViewSdiAlarm, null, typeof(SetClearBitConverter));

            // Only the module selected at construction supplies these starting values. Afterwards
            // GetValueProcessing reads whichever module is selected at that moment.
            SfpController sfp = c.GetSfp(c.SfpModule);
            SFPModuleSpec =
                new PropertySpec(
                "SFP", typeof(SfpModuleOption), ps2_sfpModule, sfp0,
                c.SfpModule, null, typeof(SfpModuleOptionConverter));

            TransmitSpec =
                new PropertySpec(
                "Transmit", typeof(bool), ps2_sfpModule, sfp1,
                sfp.TransmitEnabled, null, typeof(EnableOptionConverter));

            RateSpec =
                new PropertySpec(
                "Rate", typeof(RateOption), ps2_sfpModule, sfp2,
                sfp.Rate, null, typeof(RateOptionConverter));

            SfpConnectedSpec =
                new PropertySpec(
                "Module", typeof(bool), ps2_sfpModule, sfp3,
                sfp.Connected, null, typeof(SfpConnectedConverter));

            SfpRXLosSpec =
                new PropertySpec(
                "RX LOS", typeof(bool), ps2_sfpModule, sfp4,
                sfp.RXLos, null, typeof(SfpRXLosBitConverter));

            SfpTxFaultSpec =
                new PropertySpec(
                "TX Fault", typeof(bool), ps2_sfpModule, sfp5,
                sfp.TXFault, null, typeof(FaultBitConverter));

            Serdes1Spec =
                new PropertySpec(
                "SERDES", typeof(bool), ps3_serdes1, s1d0,
                _serdes1.Enabled, null, typeof(EnableOptionConverter));

            Serdes1LineBitRateSpec =
                new PropertySpec(
                "Line Bit Rate", typeof(PmcBitRate), ps3_serdes1, s1d1,
                _serdes1.BitRate, null, typeof(Serdes1LineBitRateOptionConverter));


            PreEmphasisSpec =
                new PropertySpec(
                "Pre-emphasis", typeof(bool), ps3_serdes1, s1d2,
                _serdes1.PreEmphasisEnabled, null, typeof(EnableOptionConverter));

            // The starting value is read through PreEmphasisLevel, which casts the raw SERDES 1
            // amplitude integer to PreEmphasis.
            PreEmphasisLevelSpec =
                new PropertySpec(
                "Amplitude Control", typeof(PreEmphasis), ps3_serdes1, s1d3,
                PreEmphasisLevel, null, typeof(PreEmphasisLevelConverter));

            EqualizationSpec =
                new PropertySpec(
                "Equalization", typeof(bool), ps3_serdes1, s1d4,
                _serdes1.EqualizationEnabled, null, typeof(EnableOptionConverter));

            // Has the same display name as the pre-emphasis amplitude row. It is not added to the
            // grid in the constructor; UpdatePreEmpHighCurrentDisplay inserts it in place of the
            // pre-emphasis row when pre-emphasis is off.
            HighCurrentLevelSpec =
                new PropertySpec(
                "Amplitude Control", typeof(HighCurrent), ps3_serdes1, s1d5,
                HighCurrentLevel, null, typeof(HighCurrentLevelConverter));

            Serdes1InternalLoopbackModeSpec =
                new PropertySpec(
                "Internal Loopback Mode", typeof(Loopback), ps3_serdes1, s1d6,
                _serdes1.InternalLoopback, null, typeof(LoopbackModeConverter));

            // The trailing spaces make these SFP #2 display names differ from the matching SFP #1
            // names.
            Serdes2Spec =
                new PropertySpec(
                "SERDES ", typeof(bool), ps4_serdes2, s2d0,
                _serdes2.Enabled, null, typeof(EnableOptionConverter));

            Serdes2LineBitRateSpec =
                new PropertySpec(
                "Line Bit Rate ", typeof(TlkBitRate), ps4_serdes2, s2d1,
                _serdes2.BitRate, null, typeof(Serdes2LineBitRateTypeConverter));

            Serdes2InternalLoopbackModeSpec =
                new PropertySpec(
                "Internal Loopback Mode ", typeof(Loopback), ps4_serdes2, s2d2,
                _serdes2.InternalLoopback, null, typeof(LoopbackModeConverter));

            // Sits in the SFP #2 SERDES group and reads the SERDES controller's own RX LOS flag,
            // which is separate from the SFP hardware RX LOS row.
            Serdes2RXLosSpec =
                new PropertySpec(
                "SERDES RX LOS", typeof(bool),
                ps4_serdes2, s2d3,
                _serdes2.RXLos, null, typeof(SfpRXLosBitConverter));

            ReferenceClockSourceSpec =
                new PropertySpec(
                "Reference Clock Source", typeof(InternalExternalType),
                ps5_refClk, s3d0,
                c.ReferenceClockSource, null, typeof(InternalExternalTypeConverter));

            ReferenceFrequencySourceSpec =
                new PropertySpec(
                "Reference Frequency Source", typeof(InternalExternalType),
                ps5_refClk, s3d1,
                c.ReferenceFrequencySource, null, typeof(InternalExternalTypeConverter));

            ExternalReferenceFrequencySpec =
                new PropertySpec(
                "External Reference Frequency", typeof(ReferenceFrequencyOption),
                 ps5_refClk, s3d2,
                c.ExternalReferenceFrequency, null, typeof(ReferenceFrequencyOptionConverter));

            ReferenceClockLockSpec =
                new PropertySpec(
                "Reference Clock Lock", typeof(bool),
                 ps5_refClk, s3d3,
                c.ReferenceClockLock, null, typeof(LockOptionConverter));

            #endregion Specs

            #region Populating

            // Rows are added in display order. HighCurrentLevelSpec is left out because it only
            // ever takes the amplitude row's place.
            Add(LinkTypeSpec);
            Add(RequestREResetSpec);
            Add(RAIAlarmDLSpec);
            Add(SDIAlarmBitSpec);
            Add(CurrentStateSpec);
            Add(AcknowledgeREResetSpec);
            Add(LOSAlarmSpec);
            Add(LOFAlarmSpec);
            Add(RAIAlarmSpec);
            Add(SDIAlarmSpec);
            Add(SFPModuleSpec);
            Add(TransmitSpec);
            Add(RateSpec);
            Add(SfpConnectedSpec);
            Add(SfpRXLosSpec);
            Add(SfpTxFaultSpec);
            Add(Serdes1Spec);
            Add(Serdes1LineBitRateSpec);
            Add(PreEmphasisSpec);

            // Add returns the row's position. Recording it lets the amplitude slot be swapped
            // later without moving Equalization or the rows after it.
            _amplitudeControlIndex = Add(PreEmphasisLevelSpec);

            Add(EqualizationSpec);
            Add(Serdes1InternalLoopbackModeSpec);
            Add(Serdes2Spec);
            Add(Serdes2LineBitRateSpec);
            Add(Serdes2InternalLoopbackModeSpec);
            Add(Serdes2RXLosSpec);
            Add(ReferenceClockSourceSpec);
            Add(ReferenceFrequencySourceSpec);
            Add(ExternalReferenceFrequencySpec);
            Add(ReferenceClockLockSpec);

            #endregion Populating

            // These status and indicator rows can only be viewed. Some of these states are
            // overwritten later: for example, UpdateSfpModuleDisplay may hide SFP RX LOS and TX
            // Fault, and UpdateClockDisplay may hide the lock row.
            CurrentStateSpec.State = DisplayState.Readonly;
            AcknowledgeREResetSpec.State = DisplayState.Readonly;
            LOSAlarmSpec.State = DisplayState.Readonly;
            LOFAlarmSpec.State = DisplayState.Readonly;
            RAIAlarmSpec.State = DisplayState.Readonly;
            SDIAlarmSpec.State = DisplayState.Readonly;
            SfpConnectedSpec.State = DisplayState.Readonly;
            SfpRXLosSpec.State = DisplayState.Readonly;
            SfpTxFaultSpec.State = DisplayState.Readonly;
            ReferenceClockLockSpec.State = DisplayState.Readonly;

            #endregion LinkSpec Stuff

            // Row visibility depends on every spec and on _amplitudeControlIndex, so it is worked
            // out only after all rows are added: SFP and SERDES rows first, then clock rows.
            UpdateSfpModuleDisplay();
            UpdateClockDisplay();

            // From here on, link model events trigger redraws and move the SFP listener between
            // modules.
            c.ControllerModel.OnModelChanged += new ModelChangedHandler(OnLinkModelChanged);

            _sfpModelChangedListener = new ModelChangedHandler(OnCurrentSfpModelChanged);
            // The SFP listener is attached only to the module selected now. OnLinkModelChanged
            // moves it when the selection changes.
            c.GetSfp(c.SfpModule).ControllerModel.OnModelChanged += _sfpModelChangedListener;
        }

        #endregion Constructors

        #region Event Handlers

        /// <summary>
        /// Acts only on SfpEventArgs whose changed parameter is SfpParam.Option; other SFP changes
        /// and other event types are ignored. It recomputes all SFP and SERDES row states from the
        /// module's current connection and capability flags, then redraws.
        /// </summary>
        private void OnCurrentSfpModelChanged(object sender, System.EventArgs e)
        {
            if (e is SfpEventArgs)
            {
                SfpEventArgs args = e as SfpEventArgs;
                if (args.ParamChanged == SfpParam.Option)
                {
                    UpdateSfpModuleDisplay();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Updates the user interface when state changes occur.
        /// Internal state change, present state, acknowledge alarms, SDI RAI alarms, etc.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLinkModelChanged(object sender, System.EventArgs e)
        {
            // Events that are not LinkEventArgs are ignored, and so are link parameters that are
            // not listed in the switch.
            if (e is LinkEventArgs)
            {
                LinkParam lp = (e as LinkEventArgs).ParamChanged;
                switch (lp)
                {
                    // Status changes only need a redraw. The read-only rows fetch their values
                    // through GetValueProcessing on every redraw, so no row state has to change.
                    case LinkParam.CurrentState:
                    case LinkParam.TerminationState:
                    case LinkParam.AcknowledgeRESetBit:
                    case LinkParam.LosAlarm:
                    case LinkParam.LofAlarm:
                    case LinkParam.RaiAlarm:
                    case LinkParam.SdiBitCpriExternal:
                        {
                            Refresh();
                            break;
                        }

                    // Moves the SFP listener to the module now held in _c.SfpModule. oldSfpOption
                    // holds that current selection and newSfpOption holds the other module, which
                    // loses the listener. Example: with Sfp2 selected, newSfpOption becomes Sfp1,
                    // the listener is removed from Sfp1 and then added to Sfp2.
                    case LinkParam.SfpModule:
                        {
                            SfpModuleOption oldSfpOption = _c.SfpModule;
                            SfpModuleOption newSfpOption = SfpModuleOption.Sfp2;       // assume current is Sfp1
                            if (oldSfpOption == SfpModuleOption.Sfp2)
                            {
                                newSfpOption = SfpModuleOption.Sfp1;
                            }
                            // The listener is removed from the other module before it is added to
                            // the current one. In C#, removing a handler that is not attached does
                            // nothing.
                            _c.GetSfp(newSfpOption).ControllerModel.OnModelChanged -= _sfpModelChangedListener;
                            _c.GetSfp(oldSfpOption).ControllerModel.OnModelChanged += _sfpModelChangedListener;
                            break;
                        }
                }
            }
        }

        #endregion Event Handlers

        #region Display Management

        #region Blocking Control
        /// <summary>
        /// The variables that can be changed under active.
        /// True means blocking.
        /// Called in Linkbutton bar, setNewCarrier function.
        /// </summary>
        /// <param name="val"> 
        /// True - the following properties in the list are read only:
        /// Cpri link mode, sfp selection, serdes line rate,
        /// internal reference clock source and operation mode.
        /// 
        /// False - user can change all above parameters.
        /// </param>
        public void ParameterBlockingLink(bool val)
        {
            // Only the line bit rate row of the selected module is changed here; the other
            // module's bit rate row keeps the Hidden state set by the display update. The state
            // given to SFPModuleSpec here is the one that UpdateSfp1Display and UpdateSfp2Display
            // later copy onto the bit rate row.
            if (val)
            {
                LinkTypeSpec.State = DisplayState.Readonly;
                SFPModuleSpec.State = DisplayState.Readonly;

                if (SfpModule == SfpModuleOption.Sfp1)
                {
                    Serdes1LineBitRateSpec.State = DisplayState.Readonly;
                }
                else
                {
                    Serdes2LineBitRateSpec.State = DisplayState.Readonly;
                }

                ReferenceClockSourceSpec.State = DisplayState.Readonly;
                ReferenceFrequencySourceSpec.State = DisplayState.Readonly;

            }
            else
            {
                // Unblocking makes the same five rows Writeable again and changes nothing else.
                LinkTypeSpec.State = DisplayState.Writeable;
                SFPModuleSpec.State = DisplayState.Writeable;

                if (SfpModule == SfpModuleOption.Sfp1)
                {
                    Serdes1LineBitRateSpec.State = DisplayState.Writeable;
                }
                else
                {
                    Serdes2LineBitRateSpec.State = DisplayState.Writeable;
                }

                ReferenceClockSourceSpec.State = DisplayState.Writeable;
                ReferenceFrequencySourceSpec.State = DisplayState.Writeable;

            }
            // Redraws so that the new read-only or writable states take effect immediately.
            Refresh();
        }
        #endregion Blocking Control

        #region IO from Model

        /// <summary>
        /// Supplies a row's value. Rows are compared by reference; the first match writes e.Value
        /// from the matching controller-backed property and returns. A spec with no branch leaves
        /// e.Value unchanged. Values are read from the controller here rather than cached, so
        /// calling Refresh is enough to show new controller state.
        /// </summary>
        protected override void GetValueProcessing(object sender, PropertySpecEventArgs e)
        {
            PropertySpec ps = e.Property;

            if (ps == IsRecSpec)
            {
                e.Value = IsRec;
                return;
            }
            if (ps == LinkTypeSpec)
            {
                e.Value = LinkType;
                return;
            }
            if (ps == RequestREResetSpec)
            {
                e.Value = RequestREReset;
                return;
            }
            if (ps == SDIAlarmBitSpec)
            {
                e.Value = SDIAlarmBit;
                return;
            }
            if (ps == RAIAlarmDLSpec)
            {
                e.Value = RAIAlarmDL;
                return;
            }
            if (ps == CurrentStateSpec)
            {
                e.Value = CurrentState;
                return;
            }
            if (ps == AcknowledgeREResetSpec)
            {
                e.Value = AcknowledgeREReset;
                return;
            }
            if (ps == LOSAlarmSpec)
            {
                e.Value = LOSAlarm;
                return;
            }
            if (ps == LOFAlarmSpec)
            {
                e.Value = LOFAlarm;
                return;
            }
            if (ps == RAIAlarmSpec)
            {
                e.Value = RAIAlarm;
                return;
            }
            if (ps == SDIAlarmSpec)
            {
                e.Value = SDIAlarm;
                return;
            }
            if (ps == SFPModuleSpec)
            {
                e.Value = SfpModule;
                return;
            }
            if (ps == TransmitSpec)
            {
                e.Value = Transmit;
                return;
            }
            if (ps == RateSpec)
            {
                e.Value = Rate;
                return;
            }
            if (ps == SfpConnectedSpec)
            {
                e.Value = SfpConnected;
                return;
            }
            if (ps == SfpRXLosSpec)
            {
                e.Value = SfpRXLos;
                return;
            }
            if (ps == SfpTxFaultSpec)
            {
                e.Value = SfpTXFault;
                return;
            }
            if (ps == Serdes1Spec)
            {
                e.Value = Serdes1Enabled;
                return;
            }
            if (ps == Serdes2Spec)
            {
                e.Value = Serdes2Enabled;
                return;
            }
            if (ps == Serdes1LineBitRateSpec)
            {
                e.Value = Serdes1LineBitRate;
                return;
            }
            if (ps == Serdes2LineBitRateSpec)
            {
                e.Value = Serdes2LineBitRate;
                return;
            }
            if (ps == Serdes1InternalLoopbackModeSpec)
            {
                e.Value = Serdes1InternalLoopbackMode;
                return;
            }
            if (ps == Serdes2InternalLoopbackModeSpec)
            {
                e.Value = Serdes2InternalLoopbackMode;
                return;
            }

            if (ps == PreEmphasisSpec)
            {
                e.Value = PreEmphasisEnabled;
                return;
            }
            // Both amplitude rows read the same raw integer but interpret it differently. For
            // example, raw 2 is shown as the PreEmphasis value 2 here, but as Intermediate through
            // HighCurrentLevel.
            if (ps == PreEmphasisLevelSpec)
            {
                e.Value = PreEmphasisLevel;
                return;
            }
            if (ps == EqualizationSpec)
            {
                e.Value = EqualizationEnabled;
                return;
            }
            if (ps == HighCurrentLevelSpec)
            {
                e.Value = HighCurrentLevel;
                return;
            }
            if (ps == Serdes2RXLosSpec)
            {
                e.Value = Serdes2RXLos;
                return;
            }
            if (ps == ReferenceClockSourceSpec)
            {
                e.Value = ReferenceClockSource;
                return;
            }
            if (ps == ReferenceFrequencySourceSpec)
            {
                e.Value = ReferenceFrequencySource;
                return;
            }
            if (ps == ExternalReferenceFrequencySpec)
            {
                e.Value = ExternalReferenceFrequency;
                return;
            }
            if (ps == ReferenceClockLockSpec)
            {
                e.Value = ReferenceClockLock;
                return;
            }
        }

        private void InitializeComponent()
        {
            Name = "LinkSettingsGrid";
        }

        /// <summary>
        /// Writes an edited row value back to the controller through the pass-through properties.
        /// Enum values are cast directly from e.Value, and booleans go through Convert.ToBoolean.
        /// Read-only rows have no branch, so edits to them do nothing.
        /// </summary>
        protected override void SetValueProcessing(object sender, PropertySpecEventArgs e)
        {
            // An exception from any cast or controller setter below is caught and posted to the
            // controller's message monitor as an Info message. It does not propagate into the
            // grid.
            try
            {
                PropertySpec ps = e.Property;

                if (ps == IsRecSpec)
                {
                    IsRec = System.Convert.ToBoolean(e.Value);
                }
                else if (ps == LinkTypeSpec)
                {
                    LinkType = (LinkType)e.Value;
                }
                else if (ps == RequestREResetSpec)
                {
                    RequestREReset = (SetClearBit)e.Value;
                }
                else if (ps == SDIAlarmBitSpec)
                {
                    SDIAlarmBit = (SetClearBit)e.Value;
                }
                else if (ps == RAIAlarmDLSpec)
                {
                    RAIAlarmDL = (SetClearBit)e.Value;
                }

                    // sfp & serdes
                else if (ps == SFPModuleSpec)
                {
                    // Goes through the SfpModule property, whose setter also recomputes the SFP
                    // and SERDES row states.
                    SfpModule = (SfpModuleOption)e.Value;
                }

                else if (ps == TransmitSpec)
                {
                    Transmit = System.Convert.ToBoolean(e.Value);
                }
                else if (ps == RateSpec)
                {
                    Rate = (Agilent.BasebandStudio.N5103.Hardware.RateOption)e.Value;
                }
                else if (ps == Serdes1Spec)
                {
                    Serdes1Enabled = System.Convert.ToBoolean(e.Value);
                }
                else if (ps == Serdes2Spec)
                {
                    Serdes2Enabled = System.Convert.ToBoolean(e.Value);
                }
                else if (ps == Serdes1LineBitRateSpec)
                {
                    // The two bit rate rows use different enum types, PmcBitRate and TlkBitRate,
                    // matching the BitRate types of their SERDES controllers.
                    Serdes1LineBitRate = (PmcBitRate)e.Value;
                }
                else if (ps == Serdes2LineBitRateSpec)
                {
                    Serdes2LineBitRate = (TlkBitRate)e.Value;
                }

                else if (ps == Serdes1InternalLoopbackModeSpec)
                {
                    Serdes1InternalLoopbackMode = (Loopback)e.Value;
                }

                else if (ps == Serdes2InternalLoopbackModeSpec)
                {
                    Serdes2InternalLoopbackMode = (Loopback)e.Value;
                }
                else if (ps == PreEmphasisSpec)
                {
                    // The property setter also swaps the amplitude row between its pre-emphasis
                    // form and its high-current form.
                    PreEmphasisEnabled = System.Convert.ToBoolean(e.Value);
                }
                else if (ps == PreEmphasisLevelSpec)
                {
                    PreEmphasisLevel = (PreEmphasis)e.Value;
                }
                else if (ps == EqualizationSpec)
                {
                    EqualizationEnabled = System.Convert.ToBoolean(e.Value);
                }
                else if (ps == HighCurrentLevelSpec)
                {
                    HighCurrentLevel = (HighCurrent)e.Value;
                }

                    // ref clock
                else if (ps == ReferenceClockSourceSpec)
                {
                    // Both clock source setters also recompute whether the lock row and the
                    // external frequency row are shown.
                    ReferenceClockSource = (InternalExternalType)e.Value;
                }
                else if (ps == ReferenceFrequencySourceSpec)
                {
                    ReferenceFrequencySource = (InternalExternalType)e.Value;
                }

                else if (ps == ExternalReferenceFrequencySpec)
                {
                    ExternalReferenceFrequency = (ReferenceFrequencyOption)e.Value;
                }

            }
            catch (System.Exception exp)
            {
                // The message is tied to the link controller, carries the exception text and is
                // stamped with the current local time.
                Message m = new Message(_c, exp.Message, System.DateTime.Now, MessageType.Info);
                _c.MessageMonitorModel.PostMessage(m);

            }
        }
        #endregion


        #region IO Properties

        /// <summary>
        /// Pass-throughs to the link controller. The ones without a setter back rows that are
        /// read-only in the grid.
        /// </summary>
        private bool IsRec
        {
            get { return _c.IsRec; }
            set { _c.IsRec = value; }
        }

        private LinkType LinkType
        {
            get { return _c.LinkType; }
            set { _c.LinkType = value; }
        }

        private SetClearBit RequestREReset
        {
            get { return _c.RequestREReset; }
            set { _c.RequestREReset = value; }
        }

        private SetClearBit SDIAlarmBit
        {
            get { return _c.SdiAlarm; }
            set { _c.SdiAlarm = value; }
        }

        private SetClearBit RAIAlarmDL
        {
            get { return _c.RaiAlarmDL; }
            set { _c.RaiAlarmDL = value; }
        }

        /// <summary>
        /// Getter only, like the alarm properties below: the grid can show these values but cannot
        /// change them.
        /// </summary>
        private LinkSetupState CurrentState
        {
            get { return _c.CurrentState; }
        }

        private int BFNCount
        {
            get { return _c.BfnCount; }
        }

        private SetClearBit AcknowledgeREReset
        {
            get { return _c.AcknowledgeREReset; }
        }

        private SetClearBit LOSAlarm
        {
            get { return _c.LosAlarm; }
        }

        private SetClearBit LOFAlarm
        {
            get { return _c.LofAlarm; }
        }

        private SetClearBit RAIAlarm
        {
            get { return _c.RaiAlarm; }
        }

        private SetClearBit SDIAlarm
        {
            get { return _c.ViewSdiAlarm; }
        }

        /// <summary>
        /// Setting the selection also recomputes which SFP and SERDES rows are shown. The grid is
        /// not redrawn here.
        /// </summary>
        private SfpModuleOption SfpModule
        {
            get { return _c.SfpModule; }
            set
            {
                _c.SfpModule = value;
                UpdateSfpModuleDisplay();
            }
        }

        /// <summary>
        /// Each SFP accessor looks up the selected module on every call, so after a selection
        /// change these rows follow the new module without being rebound.
        /// </summary>
        private bool Transmit
        {
            get { return _c.GetSfp(_c.SfpModule).TransmitEnabled; }
            set { _c.GetSfp(_c.SfpModule).TransmitEnabled = value; }
        }

        private RateOption Rate
        {
            get { return _c.GetSfp(_c.SfpModule).Rate; }
            set { _c.GetSfp(_c.SfpModule).Rate = value; }
        }

        private bool SfpConnected
        {
            get { return _c.GetSfp(_c.SfpModule).Connected; }
        }

        private bool SfpRXLos
        {
            get { return _c.GetSfp(_c.SfpModule).RXLos; }
        }

        private bool SfpTXFault
        {
            get { return _c.GetSfp(_c.SfpModule).TXFault; }
        }

        private bool Serdes1Enabled
        {
            get { return _serdes1.Enabled; }
            set { _serdes1.Enabled = value; }
        }

        private bool Serdes2Enabled
        {
            get { return _serdes2.Enabled; }
            set { _serdes2.Enabled = value; }
        }
        //sfp1
        private PmcBitRate Serdes1LineBitRate
        {
            get { return _serdes1.BitRate; }
            set { _serdes1.BitRate = value; }
        }

        //sfp2
        private TlkBitRate Serdes2LineBitRate
        {
            get { return _serdes2.BitRate; }
            set { _serdes2.BitRate = value; }
        }

        private Loopback Serdes1InternalLoopbackMode
        {
            get { return _serdes1.InternalLoopback; }
            set { _serdes1.InternalLoopback = value; }
        }

        private Loopback Serdes2InternalLoopbackMode
        {
            get { return _serdes2.InternalLoopback; }
            set { _serdes2.InternalLoopback = value; }
        }

        /// <summary>
        /// After storing the flag, UpdatePreEmpHighCurrentDisplay reads it back through the getter
        /// to decide which amplitude row to show.
        /// </summary>
        private bool PreEmphasisEnabled
        {
            get { return _serdes1.PreEmphasisEnabled; }
            set
            {
                _serdes1.PreEmphasisEnabled = value;
                UpdatePreEmpHighCurrentDisplay();
            }
        }

        /// <summary>
        /// Casts directly between the raw amplitude integer and PreEmphasis, so the enum's numeric
        /// values are written to the SERDES unchanged.
        /// </summary>
        private PreEmphasis PreEmphasisLevel
        {
            get { return (PreEmphasis)_serdes1.AmplitudeControl; }
            set { _serdes1.AmplitudeControl = (int)value; }
        }

        private bool EqualizationEnabled
        {
            get { return _serdes1.EqualizationEnabled; }
            set { _serdes1.EqualizationEnabled = value; }
        }

        /// <summary>
        /// Maps the raw amplitude onto three levels. Reading: 0 gives Minimum, 1 or 2 gives
        /// Intermediate, and any other value, 3 included, gives Maximum. Writing: Minimum stores 0,
        /// Intermediate stores 1, and any other value stores 3. So a raw 2 reads as Intermediate
        /// and becomes 1 if that level is written back.
        /// </summary>
        private HighCurrent HighCurrentLevel
        {
            get
            {
                if (_serdes1.AmplitudeControl == 0)
                {
                    return HighCurrent.Minimum;
                }
                else if (_serdes1.AmplitudeControl == 1 || _serdes1.AmplitudeControl == 2)
                {
                    return HighCurrent.Intermediate;
                }
                else
                {
                    return HighCurrent.Maximum;
                }
            }
            set
            {
                int amp = 0;
                if (value == HighCurrent.Minimum)
                {
                    amp = 0;
                }
                else if (value == HighCurrent.Intermediate)
                {
                    amp = 1;
                }
                else
                {
                    amp = 3;
                }
                _serdes1.AmplitudeControl = amp;
            }
        }

        /// <summary>
        /// Read-only. Its row is shown only when SFP #2 is selected and reports itself connected.
        /// </summary>
        private bool Serdes2RXLos
        {
            get { return _serdes2.RXLos; }
        }

        /// <summary>
        /// Changing either clock source re-evaluates which dependent clock rows are shown.
        /// </summary>
        private InternalExternalType ReferenceClockSource
        {
            get { return _c.ReferenceClockSource; }
            set
            {
                _c.ReferenceClockSource = value;
                UpdateClockDisplay();
            }
        }

        private InternalExternalType ReferenceFrequencySource
        {
            get { return _c.ReferenceFrequencySource; }
            set
            {
                _c.ReferenceFrequencySource = value;
                UpdateClockDisplay();
            }
        }

        /// <summary>
        /// Plain pass-through. Its row is shown only while the frequency source is External.
        /// </summary>
        private ReferenceFrequencyOption ExternalReferenceFrequency
        {
            get { return _c.ExternalReferenceFrequency; }
            set { _c.ExternalReferenceFrequency = value; }
        }

        /// <summary>
        /// Read-only. Its row is shown only while the clock source is External.
        /// </summary>
        private bool ReferenceClockLock
        {
            get { return _c.ReferenceClockLock; }
        }

        #endregion IO properties





        /// <summary>
        /// The lock row is shown read-only only when the clock source is External, and the external
        /// frequency row is editable only when the frequency source is External; otherwise each is
        /// Hidden. This only sets states, and callers redraw.
        /// </summary>
        private void UpdateClockDisplay()
        {
            //referenceclocklock
            if (ReferenceClockSource == InternalExternalType.External)
            {
                ReferenceClockLockSpec.State = DisplayState.Readonly;
            }
            else
            {
                ReferenceClockLockSpec.State = DisplayState.Hidden;
            }

            //referenceclockfrequencysource
            if (ReferenceFrequencySource == InternalExternalType.External)
            {
                ExternalReferenceFrequencySpec.State = DisplayState.Writeable;
            }
            else
            {
                ExternalReferenceFrequencySpec.State = DisplayState.Hidden;
            }
        }


        /// <summary>
        /// Determines whether the SERDES 1 controls are drawn
        /// and removes them if they are not needed.
        /// </summary>
        private void UpdateSfp1Display()
        {
            // SERDES 1 rows are shown only while SFP #1 is selected.
            if (SfpModule == SfpModuleOption.Sfp1)
            {
                Serdes1Spec.State = DisplayState.Writeable;
                // While ParameterBlockingLink holds the SFP selection read-only, the bit rate stays so too.
                Serdes1LineBitRateSpec.State = SFPModuleSpec.State;
                PreEmphasisSpec.State = DisplayState.Writeable;
                // Called after PreEmphasisSpec.State is set, because it chooses the amplitude row
                // from that state.
                UpdatePreEmpHighCurrentDisplay();
                EqualizationSpec.State = DisplayState.Writeable;
                Serdes1InternalLoopbackModeSpec.State = DisplayState.Writeable;
            }
            else
            {
                Serdes1Spec.State = DisplayState.Hidden;
                Serdes1LineBitRateSpec.State = DisplayState.Hidden;
                PreEmphasisSpec.State = DisplayState.Hidden;
                // Because PreEmphasisSpec is now Hidden, this call hides both amplitude specs and
                // does no swap.
                UpdatePreEmpHighCurrentDisplay();
                EqualizationSpec.State = DisplayState.Hidden;
                Serdes1InternalLoopbackModeSpec.State = DisplayState.Hidden;
            }

        }


        /// <summary>
        /// Manages the single amplitude slot. If the pre-emphasis row is hidden, both candidates
        /// are hidden and the slot keeps whichever spec it holds. Otherwise the slot is emptied and
        /// refilled with PreEmphasisLevelSpec when pre-emphasis is on, or HighCurrentLevelSpec when
        /// it is off. Example: turning pre-emphasis off removes the row at the slot and inserts the
        /// high-current row there, so the row count and the positions after it stay the same.
        /// </summary>
        private void UpdatePreEmpHighCurrentDisplay()
        {
            if (PreEmphasisSpec.State == DisplayState.Hidden)
            {
                PreEmphasisLevelSpec.State = DisplayState.Hidden;
                HighCurrentLevelSpec.State = DisplayState.Hidden;

            }
            else if (PreEmphasisEnabled)
            {
                // RemoveAt takes out whichever spec is in the slot, even the one about to be
                // reinserted, so calling this again does not add a second amplitude row.
                RemoveAt(_amplitudeControlIndex);
                PreEmphasisLevelSpec.State = DisplayState.Writeable;
                Insert(_amplitudeControlIndex, PreEmphasisLevelSpec);

            }
            else
            {
                RemoveAt(_amplitudeControlIndex);
                HighCurrentLevelSpec.State = DisplayState.Writeable;
                Insert(_amplitudeControlIndex, HighCurrentLevelSpec);
            }
        }

        /// <summary>
        /// Determines whether the SERDES 2 controls are drawn
        /// and removes them if they are not needed.
        /// </summary>
        private void UpdateSfp2Display()
        {
            if (SfpModule == SfpModuleOption.Sfp2)
            {
                Serdes2Spec.State = DisplayState.Writeable;
                // Copies the SFP selection row's state, Readonly or Writeable, so a block set by
                // ParameterBlockingLink stays in effect after this update.
                Serdes2LineBitRateSpec.State = SFPModuleSpec.State;
                Serdes2InternalLoopbackModeSpec.State = DisplayState.Writeable;

                // In this branch SfpConnected refers to SFP #2, so its SERDES RX LOS row is shown
                // only while that module reports itself connected.
                if (SfpConnected)
                {
                    Serdes2RXLosSpec.State = DisplayState.Readonly;
                }
                else
                {
                    Serdes2RXLosSpec.State = DisplayState.Hidden;
                }
            }
            else
            {
                Serdes2Spec.State = DisplayState.Hidden;
                Serdes2LineBitRateSpec.State = DisplayState.Hidden;
                Serdes2InternalLoopbackModeSpec.State = DisplayState.Hidden;
                Serdes2RXLosSpec.State = DisplayState.Hidden;
            }
        }

        /// <summary>
        /// Determines whether the SFP/Serdes controls are drawn
        /// and removes them if they are not needed.
        /// </summary>
        public void UpdateSfpModuleDisplay()
        {
            // The RX LOS, Transmit, Rate and TX Fault rows follow the selected module's connection
            // and capability flags, then both SERDES groups are recomputed. This only sets states;
            // callers redraw.
            if (SfpConnected)
            {
                // This Readonly state is overwritten further down by the SupportRXLos check.
                SfpRXLosSpec.State = DisplayState.Readonly;

                SfpController controller = _c.GetSfp(_c.SfpModule);

                // Capability flags come from the selected SFP controller. Unsupported controls are
                // hidden rather than made read-only.
                if (controller.SupportRateSelect)
                {
                    RateSpec.State = DisplayState.Writeable;
                }
                else
                {
                    RateSpec.State = DisplayState.Hidden;
                }

                if (controller.SupportTransmitDisabled)
                {
                    TransmitSpec.State = DisplayState.Writeable;
                }
                else
                {
                    TransmitSpec.State = DisplayState.Hidden;
                }

                if (controller.SupportTXFault)
                {
                    SfpTxFaultSpec.State = DisplayState.Readonly;
                }
                else
                {
                    SfpTxFaultSpec.State = DisplayState.Hidden;
                }

                if (controller.SupportRXLos)
                {
                    SfpRXLosSpec.State = DisplayState.Readonly;
                }
                else
                {
                    SfpRXLosSpec.State = DisplayState.Hidden;
                }
            }
            else
            {
                // With no module connected, RX LOS and TX Fault are hidden, while Rate and
                // Transmit keep whatever state they had last.
                SfpRXLosSpec.State = DisplayState.Hidden;
                SfpTxFaultSpec.State = DisplayState.Hidden;
            }
            // Both SERDES groups are always recomputed, because the selection decides which group
            // is shown and which is hidden.
            UpdateSfp1Display();
            UpdateSfp2Display();
        }

        /// <summary>
        /// Public entry point that recomputes every conditional row and then redraws. Unlike the
        /// individual update methods, it calls Refresh itself.
        /// </summary>
        public void UpdateDisplay()
        {
            UpdateSfpModuleDisplay();
            UpdateClockDisplay();
            Refresh();
        }

        #endregion
    }
}
