/*
 * Builds a property-grid panel for setting up and reading an uplink bit or block error rate
 * measurement, backed by a BerController taken from the RETest passed in. The constructor creates
 * one PropertySpec per setting or result, sorts them into numbered groups, adds diagnostic rows
 * when the controller's Diag.MasterSwitch is on, and then listens for controller model changes.
 * The grid pulls each displayed value through GetValueProcessing and pushes edits through
 * SetValueProcessing, both keyed on the row's display name, with private item properties clamping
 * values before they reach the controller. The model-change handler narrows the Target Channel and
 * Measurement Type choice lists and redraws result rows, while the three public view methods lock
 * or unlock rows for out-of-sync, ready and running states.
 */
using System;
using System.Windows.Forms; 
using System.ComponentModel;

using Agilent.BasebandStudio.PropertyGridLibrary;
using Agilent.BasebandStudio.N5103.BER;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Message = Agilent.BasebandStudio.N5103.CommonUtilities.Message;

namespace Agilent.BasebandStudio.N5103
{
    /// <summary>
    /// The panel keeps no row values of its own: every read and write goes to the BerController in
    /// _c, so a redraw shows the controller's current state. Callers switch the set of editable
    /// rows with BerOutOfSyncView, BerReadyView and BerRunningView.
    /// </summary>
    public class BERGrid : PropertyGridPanel
    {
        //ModelNames and description captions
        private const string ScramblingCodeSpecName = "Scrambling Code";
        /// <summary>
        /// Each SpecName constant in this block is both the caption shown in the grid and the key
        /// that GetValueProcessing and SetValueProcessing switch on, so renaming one renames the
        /// row and its lookup key together; two equal names would be rejected by the compiler as
        /// duplicate case labels.
        /// </summary>
        private const string DPCCHSlotFormatSpecName = "DPCCH Slot Format";
        private const string DPDCHSlotFormatSpecName = "DPDCH Slot Format";
        private const string DPDCHDataTypeSpecName = "DPDCH Data Type";
        private const string TargetChannelSpecName = "Target Channel";
        private const string MeasurementTypeSpecName = "Measurement Type";
        private const string NumberOfBitsBlocksSpecName = "Number of Bits or Blocks";
        private const string PassFailLimitSpecName = "Pass/Fail Limit";
        private const string TotalBitsBlocksSpecName = "Total Bits or Blocks";
        private const string ErrorBitsBlocksSpecName = "Error Bits or Blocks";
        private const string BEROrBLERResultSpecName = "BER or BLER";
        private const string PassFailResultSpecName = "Pass/Fail";
        private const string PilotBERResultSpecName = "Pilot BER";
        private const string FrameSyncModeSpecName = "Frame Synchronization Mode";
        private const string FrameTriggerDelaySpecName = "Frame Trigger Delay";
        
        /// <summary>
        /// Description texts appear for the selected row. The bracketed ranges are only text; the
        /// limits actually enforced live in the item property setters, for example ScramblingCode
        /// clamps to 0 to 16777215.
        /// </summary>
        private const string ScramblingCodeDsc =
            "Sets the sequence number of scrambling code. [0 - 16777215]";
        private const string DPCCHSlotFormatDsc =
            "Slot Format for uplink dedicated physical control channel.";
        private const string DPDCHSlotFormatDsc =
            "Slot Format for uplink dedicated physical data channel.";
        private const string DPDCHDataTypeDsc =
            "Data pattern for the uplink dedicated physical data channel.[PN9, RMC 12.2kbps]";
        /// <summary>
        /// The coupling described here is applied by OnBerModelChanged, which swaps this row's
        /// value type to TargetChannelPhysical or TargetChannelTransport according to the data
        /// type.
        /// </summary>
        private const string TargetChannelDsc =
            "Select the channel for BER or BLER measurement. [DPDCH, DCH1, DCH2]\n\n" +
            "DPDCH can be selected if the DPDCH Data Type is PN9.\n" +
            "DCH1 and DCH2 can be selected if the DPDCH Data Type is RMC 12.2kbps.";
        /// <summary>
        /// Likewise applied by OnBerModelChanged, which swaps this row to MeasurementTypePhysical
        /// or MeasurementTypeTransport according to the target channel.
        /// </summary>
        private const string MeasurementTypeDsc =
            "The type of measurement to perform, either Bit Error Rate or Block Error Rate. [BER, BLER]\n\n" +
            "BER can be selected if the Target Channel is DPDCH.\n" +
            "BER and BLER can be selected if the Target Channel is DCH1 or DCH2.";
        private const string NumberOfBitsBlocksDsc =
            "Specify the bit or block count to be measured for one BER or BLER measurement. [2 - 2147483647]";
        private const string PassFailLimitDsc =
            "Set the Pass/Fail limit of BER or BLER measurement. [0.0001 - 1.0000]";
        private const string TotalBitsBlocksDsc =
            "The total number of bits(BER measurement) or blocks(BLER measurement) received. This count starts after decoder synchronization is established and then measurement is started. [0 - 2147483647]";
        private const string ErrorBitsBlocksDsc =
            "The number of bits(BER measurement) or blocks(BLER measurement) that were in error. [0 - 2147483647]";
        private const string BEROrBLERResultDsc =
            "The number of error bits as a proportion of the total number of bits received. [0.00000000 - 1.00000000]";
        private const string PassFailResultDsc =
            "Indicate whether the BER or BLER measurement has passed or failed. [Pass, Fail]";
        private const string PilotBERResultDsc =
            "The number of error bits as a proportion of received pilot bits. [0.00000000 - 1.00000000]";

        private const string FrameSyncModeDsc =
            "3GPP Frame Synchronization mode of demodulator. [Auto Manual Calibration]\n\n" +
            "Auto : Demodulator makes frame synchronization automatically.\n" +
            "Manual : Demodulator makes frame synchronization at the timing of external frame trigger input(Connector 3 of the 11-hole auxiliary plate) with Frame Trigger Delay.\n" +
            "Calibration : Demodulator makes frame synchronization automatically and detects delay between external frame trigger timing and 3GPP frame boundary. This mode is used to get Frame Trigger Delay value for Manual mode.";
        private const string FrameTriggerDelayDsc =
            "Frame Trigger Delay in chips. This value is valid in Manual synchronization mode. [0 - 38399]";


        /// <summary>
        /// Diagnostic rows are created only by diagFields when _c.Diag.MasterSwitch is set; their
        /// names still appear as cases in the get and set switches, which read and write _c.Diag
        /// directly rather than through the spec fields.
        /// </summary>
        private const string DiagDisablePhaseCompenSpecName = "Disable Phase Compensation";
        private const string DiagDisablePhaseCompenSpecDsc = "Diag function. Disable Phase Compensation of Demod FPGA.\n";

        private const string DiagDpcchSlotFormatSpecName = "Diag DPCCH Slot Format";
        private const string DiagDpcchSlotFormatSpecDsc = "Diag function. DPDCH slot format. [0...6]\n";

        private const string DiagDumpDemodBitSpecName = "DPDCH Demod Bits Capture";
        private const string DiagDumpDemodBitSpecDsc = "Diag function. DPDCH demod bit. 0:disabled, 1:bin, 2:txt\n";

        private const string DiagDiskFileSpecName = "Disk File";
        private const string DiagDiskFileSpecDsc = "Diag function.\n";

        private const string DiagPn9SyncThreshSpecName = "PN9 Sync Threshold";
        private const string DiagPn9SyncThreshSpecDsc = "Diag function.\n";

        private const string DiagDemodSyncFrameAccumulationDiagModeName = "Frame Accumulation Diag Mode";
        private const string DiagDemodSyncFrameAccumulationDsc = "Diag function.\n";

        private const string DiagDemodSyncFrameAccumulationNumAccName = "Number Of Frame Accumulation";
        private const string DiagDemodSyncFrameAccumulationNumAccDsc = "Diag function. Accumulation Number 2^X, X = 0-8\n";

        private const string DiagDemodSyncFrameAccumulationNumCycleName = "Frame Accumulation Retry Num";
        private const string DiagDemodSyncFrameAccumulationNumCycleDsc = "Diag function. Accumulation number of Retry. int 0 - \n";

        private const string DiagDemodRegSettingManualName = "Manual Reg Setting";
        private const string DiagDemodRegSettingManualDsc = "Diag function. Set Register values manually, befor start demod.\n";

        private const string DiagDemodReg103HName = "Reg 103 Higher32bit in Hex";
        private const string DiagDemodReg103HDsc = "Diag function. Set Reg103 high 32bit value. hex.\n";

        private const string DiagDemodReg103LName = "Reg 103 Lower32bit in Hex";
        private const string DiagDemodReg103LDsc = "Diag function. Set Reg103 low 32bit value. hex.\n";

        private const string DiagDemodReg104HName = "Reg 104 Higher32bit in Hex";
        private const string DiagDemodReg104HDsc = "Diag function. Set Reg104 high 32bit value. hex.\n";

        private const string DiagDemodReg104LName = "Reg 104 Lower32bit in Hex";
        private const string DiagDemodReg104LDsc = "Diag function. Set Reg104 low 32bit value. hex.\n";

        private const string DiagDemodReg105HName = "Reg 105 Higher32bit in Hex";
        private const string DiagDemodReg105HDsc = "Diag function. Set Reg105 high 32bit value. hex.\n";

        private const string DiagDemodReg105LName = "Reg 105 Lower32bit in Hex";
        private const string DiagDemodReg105LDsc = "Diag function. Set Reg105 low 32bit value. hex.\n";


        /// <summary>
        /// Spec fields are kept after the rows are added so the view methods and the model-change
        /// handler can change a row's State or TypeName later.
        /// </summary>
        private PropertySpec ScramblingCodeSpec;
        private PropertySpec DPCCHSlotFormatSpec;
        private PropertySpec DPDCHSlotFormatSpec;
        private PropertySpec DPDCHDataTypeSpec;
        private PropertySpec TargetChannelSpec;
        private PropertySpec MeasurementTypeSpec;
        private PropertySpec NumberOfBitsBlocksSpec;
        private PropertySpec PassFailLimitSpec;
        private PropertySpec TotalBitsBlocksSpec;
        private PropertySpec ErrorBitsBlocksSpec;
        private PropertySpec BEROrBLERResultSpec;
        private PropertySpec PassFailResultSpec;
        private PropertySpec PilotBERResultSpec;
        private PropertySpec FrameSyncModeSpec;
        private PropertySpec FrameTriggerDelaySpec;

        /// <summary>
        /// These stay null when the diagnostic master switch is off; only diagFields assigns or
        /// reads them.
        /// </summary>
        private PropertySpec DiagDisablePhaseCompenSpec;
        private PropertySpec DiagDpcchSlotFormatSpec;
        private PropertySpec DiagDumpDemodBitSpec;
        private PropertySpec DiagDiskFileSpec;
        private PropertySpec DiagPn9SyncThreshSpec;
        private PropertySpec DiagDemodSyncFrameAccumulationDiagMode;
        private PropertySpec DiagDemodSyncFrameAccumulationNumAcc;
        private PropertySpec DiagDemodSyncFrameAccumulationNumCycle;
        private PropertySpec DiagDemodRegSettingManual;
        private PropertySpec DiagDemodReg103H;
        private PropertySpec DiagDemodReg103L;
        private PropertySpec DiagDemodReg104H;
        private PropertySpec DiagDemodReg104L;
        private PropertySpec DiagDemodReg105H;
        private PropertySpec DiagDemodReg105L;

        /// <summary>
        /// Assigned once in the constructor and used only to reach the controller.
        /// </summary>
        private RETest _reTest = null;
        /// <summary>
        /// Controller for all get and set processing and the source of model-change events; fetched
        /// once in the constructor.
        /// </summary>
        private BerController _c = null;

        #region Constructor
        /// <summary>
        /// Order matters here: the controller is fetched before any spec because each spec takes
        /// its starting value from it, specs are added before their states are set, and the
        /// model-change subscription comes last. A null reTest fails at once with
        /// NullReferenceException.
        /// </summary>
        public BERGrid(RETest reTest)
        :base("Bit Error Rate Measurement")
        {
            _reTest = reTest;

            _c = _reTest.GetUplinkController().GetBerController();

            string groupName_1 = "1. 3GPP Channel Setup";
            // The last argument is only the starting value shown; later reads come from
            // GetValueProcessing. Integer settings such as this one use typeof(string) as the row
            // type, and SetValueProcessing parses the typed text through ValueCheck.
            ScramblingCodeSpec = new PropertySpec(
                ScramblingCodeSpecName, typeof(string), groupName_1,
                ScramblingCodeDsc, _c.ScramblingCode);
            
            DPCCHSlotFormatSpec = new PropertySpec(
                DPCCHSlotFormatSpecName, typeof(string), groupName_1,
                DPCCHSlotFormatDsc, _c.DPCCHSlotFormat);
            
            DPDCHSlotFormatSpec = new PropertySpec(
                DPDCHSlotFormatSpecName, typeof(string), groupName_1,
                DPDCHSlotFormatDsc, _c.DPDCHSlotFormat);

            // Unlike the other rows, this one also names a converter type, DPDCHDataTypeConverter,
            // for turning the enum to and from its display text.
            DPDCHDataTypeSpec = new PropertySpec(
                DPDCHDataTypeSpecName, typeof(DPDCHDataType), groupName_1,
                DPDCHDataTypeDsc, _c.DPDCHDataType, null, typeof(DPDCHDataTypeConverter));


            string groupName_2 = "2. Measurement Setup";
            // Declared with the full TargetChannel type; OnBerModelChanged later replaces TypeName
            // with a narrower enum, but only once a model change arrives, because the constructor
            // does not call the handler.
            TargetChannelSpec = new PropertySpec(
                TargetChannelSpecName, typeof(TargetChannel), groupName_2,
                TargetChannelDsc, _c.TargetChannel);
            
            MeasurementTypeSpec = new PropertySpec(
                MeasurementTypeSpecName, typeof(MeasurementType), groupName_2,
                MeasurementTypeDsc, _c.MeasurementType);
            
            // Text row; an edit goes through ValueCheck and then the NumberOfBitsOrBlocks setter,
            // which raises anything below 2 to 2.
            NumberOfBitsBlocksSpec = new PropertySpec(
                NumberOfBitsBlocksSpecName, typeof(string), groupName_2,
                NumberOfBitsBlocksDsc, _c.NumberOfBitsOrBlocks);

            // Shown as the four-decimal string from the PassFailLimit getter, for example 0.05
            // shows as 0.0500.
            PassFailLimitSpec = new PropertySpec(
                PassFailLimitSpecName, typeof(string), groupName_2,
                PassFailLimitDsc, _c.PassFailLimit);


            string groupName_3 = "3. Results and Status Display";
            // Result rows show controller counters and ratios; OnBerModelChanged redraws the grid
            // when one of the result parameters changes.
            TotalBitsBlocksSpec = new PropertySpec(
                TotalBitsBlocksSpecName, typeof(string), groupName_3,
                TotalBitsBlocksDsc, _c.TotalBitsBlocks);
            
            ErrorBitsBlocksSpec = new PropertySpec(
                ErrorBitsBlocksSpecName, typeof(string), groupName_3,
                ErrorBitsBlocksDsc, _c.ErrorBitsBlocks);
            
            // Displayed through BEROrBLERResult, which formats the ratio with eight decimals.
            BEROrBLERResultSpec = new PropertySpec(
                BEROrBLERResultSpecName, typeof(string), groupName_3,
                BEROrBLERResultDsc, _c.BEROrBLERResult);
            
            PassFailResultSpec = new PropertySpec(
                PassFailResultSpecName, typeof(PassFail), groupName_3,
                PassFailResultDsc, _c.PassFailResult);
            
            PilotBERResultSpec = new PropertySpec(
                PilotBERResultSpecName, typeof(string), groupName_3,
                PilotBERResultDsc, _c.PilotBERResult);


            string groupName_4 = "4. Demodulator Frame Synchronization Setup";
            // Changing this row decides the Frame Trigger Delay row's State through
            // DisplayStateCouplingOfFrameTriggerDelay, called from the handler and from
            // BerOutOfSyncView.
            FrameSyncModeSpec = new PropertySpec(
                FrameSyncModeSpecName, typeof(FrameSynchronizationMode), groupName_4, 
                FrameSyncModeDsc, _c.FrameSynchronizationMode);

            FrameTriggerDelaySpec = new PropertySpec(
                FrameTriggerDelaySpecName, typeof(string), groupName_4, 
                FrameTriggerDelayDsc, _c.FrameTriggerDelay);


            // Add PropertySpecs to the PropertyGrid
            this.Add(ScramblingCodeSpec);
            this.Add(DPCCHSlotFormatSpec);
            this.Add(DPDCHSlotFormatSpec);
            this.Add(DPDCHDataTypeSpec);

            this.Add(TargetChannelSpec);
            this.Add(MeasurementTypeSpec);
            this.Add(NumberOfBitsBlocksSpec);
            this.Add(PassFailLimitSpec);

            this.Add(TotalBitsBlocksSpec);
            this.Add(ErrorBitsBlocksSpec);
            this.Add(BEROrBLERResultSpec);
            this.Add(PassFailResultSpec);
            this.Add(PilotBERResultSpec);

            this.Add(FrameSyncModeSpec);
            this.Add(FrameTriggerDelaySpec);

            // Results and the two slot formats start as DisplayState.None instead of ReadWrite,
            // and no view method changes them afterwards, so they keep this state for the panel's
            // lifetime.
            TotalBitsBlocksSpec.State = DisplayState.None;
            ErrorBitsBlocksSpec.State = DisplayState.None;
            BEROrBLERResultSpec.State = DisplayState.None;
            PassFailResultSpec.State = DisplayState.None;
            PilotBERResultSpec.State = DisplayState.None;
            DPCCHSlotFormatSpec.State = DisplayState.None;
            DPDCHSlotFormatSpec.State = DisplayState.None;

            // Add Diag fields
            diagFields();

            // Subscribing last means every spec field the handler uses is already assigned when it
            // first runs.
            _c.ControllerModel.OnModelChanged
                += new ModelChangedHandler(OnBerModelChanged);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
        }
        #endregion

        #region Model Changed Handler
        /// <summary>
        /// Runs on every model change. Only result and measurement-mode changes trigger Refresh,
        /// but the two type swaps run on every event, and the trigger-delay coupling on every event
        /// while the sync mode is editable. This keeps the choice lists and delay state following
        /// the controller, whoever changed it.
        /// </summary>
        private void OnBerModelChanged(object sender, EventArgs e)
        {

            // Only BerEventArgs say which parameter changed; other event args skip the redraw but
            // still run the type swaps below.
            if (e is BerEventArgs)
            {
                BerParam paramName = (e as BerEventArgs).ParamChanged;

                // Result counters, ratios, pass/fail and the measurement mode are the only changes
                // that trigger a redraw from this handler.
                if (paramName == BerParam.BerTotalBitsBlocks ||
                    paramName == BerParam.BerErrorBitsBlocks ||
                    paramName == BerParam.BerBerOrBlerResult ||
                    paramName == BerParam.BerPassFailResult ||
                    paramName == BerParam.BerPilotBerResult ||
                    paramName == BerParam.BerMeasurementMode)
                {
                    // Redraws so the result rows, which nobody edits, pick up the new controller
                    // values.
                    this.Refresh();
                }
            }


            // Narrows the Target Channel choices to match the controller's current data type: PN9
            // offers only DPDCH, and RMC 12.2kbps offers DCH1 and DCH2. Only the offered list
            // changes; the controller's TargetChannel is not altered here.
            switch (DPDCHDataType) {
                case DPDCHDataType.PN9:
                    TargetChannelSpec.TypeName = typeof(TargetChannelPhysical).AssemblyQualifiedName;
                    break;
                case DPDCHDataType.RMC_12_2kbps:
                    TargetChannelSpec.TypeName = typeof(TargetChannelTransport).AssemblyQualifiedName;
                    break;
                default:
                    // Any other data type leaves the previous TypeName in place.
                    break;
            }


            // Same narrowing for Measurement Type, chosen from the controller's current target
            // channel: DPDCH allows only BER, while DCH1 and DCH2 allow BER and BLER.
            switch (TargetChannel) {
                case TargetChannel.DPDCH:
                    MeasurementTypeSpec.TypeName = typeof(MeasurementTypePhysical).AssemblyQualifiedName;
                    break;
                case TargetChannel.DCH1:
                case TargetChannel.DCH2:
                    MeasurementTypeSpec.TypeName = typeof(MeasurementTypeTransport).AssemblyQualifiedName;
                    break;
                default:
                    break;
            }

            // Called last so the delay field's state reflects the mode as it is after this change.
            // Only while the sync mode is editable: the ready and running views keep the delay locked.
            if (FrameSyncModeSpec.State == DisplayState.ReadWrite) {
                DisplayStateCouplingOfFrameTriggerDelay();
            }
        }
        #endregion

        #region Get and Set Processing
        /// <summary>
        /// Called when the grid needs a row's value; matches the row's display name and fills
        /// e.Value from the item properties or, for diagnostic rows, straight from _c.Diag. A name
        /// with no case leaves e.Value untouched. Diagnostic cases are only reached if diagFields
        /// added those rows.
        /// </summary>
        protected override void GetValueProcessing(object sender, PropertySpecEventArgs e)
        {
            switch (e.Property.Name)
            {
                case ScramblingCodeSpecName:
                    e.Value = ScramblingCode;
                    break;
                case DPCCHSlotFormatSpecName:
                    e.Value = DPCCHSlotFormat;
                    break;
                case DPDCHSlotFormatSpecName:
                    e.Value = DPDCHSlotFormat;
                    break;
                case DPDCHDataTypeSpecName:
                    e.Value = DPDCHDataType;
                    break;

                case TargetChannelSpecName:
                    e.Value = TargetChannel;
                    break;
                case MeasurementTypeSpecName:
                    e.Value = MeasurementType;
                    break;
                case NumberOfBitsBlocksSpecName:
                    e.Value = NumberOfBitsOrBlocks;
                    break;
                case PassFailLimitSpecName:
                    // Returns the four-decimal string, not the stored double, matching the row's
                    // typeof(string).
                    e.Value = PassFailLimit;
                    break;

                case TotalBitsBlocksSpecName:
                    e.Value = TotalBitsBlocks;
                    break;
                case ErrorBitsBlocksSpecName:
                    e.Value = ErrorBitsBlocks;
                    break;
                case BEROrBLERResultSpecName:
                    // Eight-decimal text from the property, not the raw double.
                    e.Value = BEROrBLERResult;
                    break;
                case PassFailResultSpecName:
                    e.Value = PassFailResult;
                    break;
                case PilotBERResultSpecName:
                    e.Value = PilotBERResult;
                    break;

                case FrameSyncModeSpecName:
                    e.Value = FrameSynchronizationMode;
                    break;

                case FrameTriggerDelaySpecName:
                    e.Value = FrameTriggerDelay;
                    break;

                case DiagDumpDemodBitSpecName:
                    e.Value = _c.Diag.DiagSwDemodBitCapture;
                    break;
                case DiagDiskFileSpecName:
                    e.Value = _c.Diag.FileName;
                    break;
                case DiagDisablePhaseCompenSpecName:
                    e.Value = _c.Diag.DiagSwDemodPhaseCompenOff;
                    break;
                case DiagDpcchSlotFormatSpecName:
                    e.Value = _c.Diag.DiagDpcchSlotFormat;
                    break;
                case DiagPn9SyncThreshSpecName:
                    e.Value = _c.Diag.DiagPn9SyncThresh;
                    break;
                case DiagDemodSyncFrameAccumulationDiagModeName:
                    e.Value = _c.Diag.DiagSwFrameAccumulationDiagMode;
                    break;
                case DiagDemodSyncFrameAccumulationNumAccName:
                    e.Value = _c.Diag.DiagSwFrameAccumulationNumOfAcc;
                    break;
                case DiagDemodSyncFrameAccumulationNumCycleName:
                    e.Value = _c.Diag.DiagSwFrameAccumulationNumOfRetry;
                    break;
                case DiagDemodRegSettingManualName:
                    e.Value = _c.Diag.DiagSwRegSetManual;
                    break;
                case DiagDemodReg103HName:
                    e.Value = _c.Diag.DiagReg103H;
                    break;
                case DiagDemodReg103LName:
                    e.Value = _c.Diag.DiagReg103L;
                    break;
                case DiagDemodReg104HName:
                    e.Value = _c.Diag.DiagReg104H;
                    break;
                case DiagDemodReg104LName:
                    e.Value = _c.Diag.DiagReg104L;
                    break;
                case DiagDemodReg105HName:
                    e.Value = _c.Diag.DiagReg105H;
                    break;
                case DiagDemodReg105LName:
                    e.Value = _c.Diag.DiagReg105L;
                    break;
            }
        }

        /// <summary>
        /// Writes an edited value back to the controller. Any exception from a cast, a Convert call
        /// or a controller setter is caught and posted to the controller's message monitor as an
        /// error instead of reaching the grid; a failing cast or conversion happens before the
        /// assignment, so the controller value is left as it was.
        /// </summary>
        protected override void SetValueProcessing(object sender, PropertySpecEventArgs e)
        {
            try {
                switch (e.Property.Name) {
                   case ScramblingCodeSpecName:
                        // ValueCheck keeps the current value when the text does not parse, and the
                        // property setter then clamps: entering 20000000 stores 16777215, and
                        // entering abc reassigns the current code.
                        ScramblingCode
                            = ValueCheck(ScramblingCode, e.Value);
                        break;
                    case DPCCHSlotFormatSpecName:
                        DPCCHSlotFormat
                            = ValueCheck(DPCCHSlotFormat, e.Value);
                        break;
                    case DPDCHSlotFormatSpecName:
                        DPDCHSlotFormat
                            = ValueCheck(DPDCHSlotFormat, e.Value);
                        break;
                    case DPDCHDataTypeSpecName:
                        // Enum rows arrive already typed by the grid, so a direct cast is used; a
                        // value of another type throws InvalidCastException, which the catch below
                        // reports.
                        DPDCHDataType = (DPDCHDataType)e.Value;
                        break;

                    case TargetChannelSpecName:
                        TargetChannel = (TargetChannel)e.Value;
                        break;
                    case MeasurementTypeSpecName:
                        MeasurementType = (MeasurementType)e.Value;
                        break;
                    case NumberOfBitsBlocksSpecName:
                        NumberOfBitsOrBlocks
                            = ValueCheck(NumberOfBitsOrBlocks, e.Value);
                        break;
                    case PassFailLimitSpecName:
                        // Passed as text because the PassFailLimit setter does its own parse,
                        // four-place rounding and clamp.
                        PassFailLimit = e.Value.ToString();
                        break;
                    case FrameSyncModeSpecName:
                        FrameSynchronizationMode = (FrameSynchronizationMode)e.Value;
                        break;
                    case FrameTriggerDelaySpecName:
                        // Parsed like the other integer rows, then clamped to 0 to 38399 by the
                        // property setter.
                        FrameTriggerDelay = ValueCheck(FrameTriggerDelay, e.Value);
                        break;
                   
                    case DiagDumpDemodBitSpecName:
                        // Diagnostic values other than the threshold use a cast or Convert with no
                        // range check, so non-numeric text for an int or bool row throws
                        // FormatException and is reported below.
                        _c.Diag.DiagSwDemodBitCapture = ((BerDiagDemodCapture)e.Value);
                        break;
                    case DiagDiskFileSpecName:
                        _c.Diag.FileName = Convert.ToString(e.Value);
                        break;
                    case DiagDisablePhaseCompenSpecName:
                        _c.Diag.DiagSwDemodPhaseCompenOff = Convert.ToBoolean(e.Value);
                        break;
                    case DiagDpcchSlotFormatSpecName:
                        _c.Diag.DiagDpcchSlotFormat = Convert.ToInt32(e.Value);
                        break;
                    case DiagPn9SyncThreshSpecName:
                        // The only diagnostic row that goes through ValueCheck, so unparsable text
                        // keeps the previous threshold instead of being reported as an error.
                        _c.Diag.DiagPn9SyncThresh
                            = ValueCheck(_c.Diag.DiagPn9SyncThresh, e.Value);
                        break;
                    case DiagDemodSyncFrameAccumulationDiagModeName:
                        _c.Diag.DiagSwFrameAccumulationDiagMode = Convert.ToBoolean(e.Value);
                        break;
                    case DiagDemodSyncFrameAccumulationNumAccName:
                        _c.Diag.DiagSwFrameAccumulationNumOfAcc = Convert.ToInt32(e.Value);
                        break;
                    case DiagDemodSyncFrameAccumulationNumCycleName:
                        _c.Diag.DiagSwFrameAccumulationNumOfRetry = Convert.ToInt32(e.Value);
                        break;
                    case DiagDemodRegSettingManualName:
                        _c.Diag.DiagSwRegSetManual = Convert.ToBoolean(e.Value);
                        break;
                    case DiagDemodReg103HName:
                        // Register halves are stored as the raw text entered; this method does no
                        // hex check.
                        _c.Diag.DiagReg103H = Convert.ToString(e.Value);
                        break;
                    case DiagDemodReg103LName:
                        _c.Diag.DiagReg103L = Convert.ToString(e.Value);
                        break;
                     case DiagDemodReg104HName:
                        _c.Diag.DiagReg104H = Convert.ToString(e.Value);
                        break;
                    case DiagDemodReg104LName:
                        _c.Diag.DiagReg104L = Convert.ToString(e.Value);
                        break;
                    case DiagDemodReg105HName:
                        _c.Diag.DiagReg105H = Convert.ToString(e.Value);
                        break;
                    case DiagDemodReg105LName:
                        _c.Diag.DiagReg105L = Convert.ToString(e.Value);
                        break;
                }
            }
            catch (Exception exc) {
                // The controller is passed as the message's source, stamped with the local time
                // and posted as an error.
                Message m = new Message(_c, exc.Message, DateTime.Now, MessageType.Error);
                _c.MessageMonitorModel.PostMessage(m);
            }
        }

        #endregion

        #region Utility
        // Input error check functions. Input value is assigned only when input value is valid.
        private int ValueCheck(int prevVal, object val)
        {
            double dVal = 0;
            int value = 0;
            try {
                dVal = Convert.ToDouble(val.ToString());
            }
            catch {
                return prevVal;
            }

            // Out-of-range doubles are pinned to the int limits before conversion so
            // Convert.ToInt32 does not overflow on them; 5e9 becomes 2147483647, which the
            // caller's setter then clamps further.
            if (dVal > (double)int.MaxValue) {
                value = int.MaxValue;
            }
            else if (dVal < (double)int.MinValue) {
                value = int.MinValue;
            }
            else {
                // Convert.ToInt32 rounds to the nearest integer with ties to even: 2.5 gives 2 and
                // 3.5 gives 4.
                value = Convert.ToInt32(dVal);
            }
            return value;
        }

        /// <summary>
        /// Same parse as the int version without the range pinning; unparsable or null input yields
        /// prevVal.
        /// </summary>
        private double ValueCheck(double prevVal, object val)
        {
            double dVal = 0;
            try {
                dVal = Convert.ToDouble(val.ToString());
            }
            catch {
                dVal = prevVal;
            }
            return dVal;
        }

        private double ValueCheck(double prevVal, string val)
        {
            double dVal = 0;
            try {
                dVal = Convert.ToDouble(val);
            }
            catch {
                dVal = prevVal;
            }
            return dVal;
        }

        // Clip a value to the specified range.
        private int RoundToLimit(int val, int max, int min)
        {
            // Argument order is value, max, min. ScramblingCode passes (value, 16777215, 0), so -5
            // becomes 0 and 20000000 becomes 16777215.
            if (val > max) {
                return max;
            }
            else if (val < min) {
                return min;
            }
            return val;
        }

        private double RoundToLimit(double val, double max, double min, int digit)
        {
            // Rounds before clipping, so the limits apply to the rounded value: with 4 digits,
            // 0.00004 rounds to 0 and is raised to 0.0001, while 1.00004 rounds to 1.0 and is
            // kept. Math.Round here uses its default midpoint rule, ties to even.
            double d = Math.Round(val, digit);
            if (d > max) {
                return max;
            }
            else if (d < min) {
                return min;
            }
            return d;
        }
        #endregion

        #region Item properties
        /// <summary>
        /// For the main rows, these properties are the only path between grid and controller:
        /// getters return controller values unchanged and setters clamp first.
        /// </summary>
        private int ScramblingCode
        {
            get { return _c.ScramblingCode; }
            set { _c.ScramblingCode = RoundToLimit(value, 16777215, 0); }
        }

        /// <summary>
        /// Clamped to 0 to 5; the DPDCH slot format below is clamped to 0 to 6.
        /// </summary>
        private int DPCCHSlotFormat
        {
            get { return _c.DPCCHSlotFormat; }
            set { _c.DPCCHSlotFormat = RoundToLimit(value, 5, 0); }
        }

        private int DPDCHSlotFormat
        {
            get { return _c.DPDCHSlotFormat; }
            set { _c.DPDCHSlotFormat = RoundToLimit (value, 6, 0); }
        }

        /// <summary>
        /// Enum settings pass straight through without checks; the grid's narrowed choice lists
        /// decide what can be chosen.
        /// </summary>
        private DPDCHDataType DPDCHDataType
        {
            get { return _c.DPDCHDataType; }
            set { _c.DPDCHDataType = value; }
        }

        private TargetChannel TargetChannel
        {
            get { return _c.TargetChannel; }
            set { _c.TargetChannel = value; }
        }

        private MeasurementType MeasurementType
        {
            get { return _c.MeasurementType; }
            set { _c.MeasurementType = value; }
        }

        /// <summary>
        /// The lower limit is 2, so 0, 1 or a negative count is raised to 2; the upper limit is
        /// int.MaxValue.
        /// </summary>
        private int NumberOfBitsOrBlocks
        {
            get { return _c.NumberOfBitsOrBlocks; }
            set { _c.NumberOfBitsOrBlocks = RoundToLimit(value, int.MaxValue, 2); }
        }

        /// <summary>
        /// Read as text with four decimals and written through the string ValueCheck, then rounded
        /// and clipped to 0.0001 to 1.0; typing 0.05678 stores 0.0568, and unparsable text keeps
        /// the current limit.
        /// </summary>
        private string PassFailLimit
        {
            get { return _c.PassFailLimit.ToString("0.0000"); }
            set { _c.PassFailLimit = RoundToLimit(ValueCheck(_c.PassFailLimit, value), 1.0, 0.0001, 4); }
        }

        private MeasurementMode MeasurementMode
        {
            get { return _c.MeasurementMode; }
            set { _c.MeasurementMode = value; }
        }

        /// <summary>
        /// Result values are read-only here; their rows are redrawn by OnBerModelChanged.
        /// </summary>
        private int TotalBitsBlocks
        {
            get { return _c.TotalBitsBlocks; }
        }
        private int ErrorBitsBlocks
        {
            get { return _c.ErrorBitsBlocks; }
        }
        /// <summary>
        /// The ratio comes back as text fixed at eight decimals, so 0.001 shows as 0.00100000, with
        /// the current culture's decimal separator.
        /// </summary>
        private string BEROrBLERResult
        {
            get { return _c.BEROrBLERResult.ToString("0.00000000"); }
        }
        private string PilotBERResult
        {
            get { return _c.PilotBERResult.ToString("0.00000000"); }
        }

        private PassFail PassFailResult
        {
            get { return _c.PassFailResult; }
        }

        private FrameSynchronizationMode FrameSynchronizationMode
        {
            get { return _c.FrameSynchronizationMode; }
            set { _c.FrameSynchronizationMode = value; }
        }
        /// <summary>
        /// Clamped to 0 to 38399.
        /// </summary>
        private int FrameTriggerDelay
        {
            get { return _c.FrameTriggerDelay; }
            set { _c.FrameTriggerDelay = RoundToLimit(value, 38399, 0); }
        }
        #endregion

        #region View control

        /// <summary>
        /// Unlocks the setup and measurement rows and then recomputes the delay row from the sync
        /// mode, so Frame Trigger Delay is editable only in Manual. Slot format and result rows are
        /// not touched.
        /// </summary>
        public void BerOutOfSyncView()
        {
            ScramblingCodeSpec.State = DisplayState.ReadWrite;
            DPDCHDataTypeSpec.State = DisplayState.ReadWrite;

            TargetChannelSpec.State = DisplayState.ReadWrite;
            MeasurementTypeSpec.State = DisplayState.ReadWrite;
            NumberOfBitsBlocksSpec.State = DisplayState.ReadWrite;
            PassFailLimitSpec.State = DisplayState.ReadWrite;

            FrameSyncModeSpec.State = DisplayState.ReadWrite;

            DisplayStateCouplingOfFrameTriggerDelay();
        }

        /// <summary>
        /// Only the count and limit stay editable. The delay is locked regardless of sync mode, and
        /// OnBerModelChanged skips its coupling while the sync mode row is not ReadWrite, so the
        /// delay stays locked until BerOutOfSyncView runs.
        /// </summary>
        public void BerReadyView()
        {
            ScramblingCodeSpec.State = DisplayState.None;
            DPDCHDataTypeSpec.State = DisplayState.None;

            TargetChannelSpec.State = DisplayState.None;
            MeasurementTypeSpec.State = DisplayState.None;
            NumberOfBitsBlocksSpec.State = DisplayState.ReadWrite;
            PassFailLimitSpec.State = DisplayState.ReadWrite;

            FrameSyncModeSpec.State = DisplayState.None;
            FrameTriggerDelaySpec.State = DisplayState.None;
        }

        /// <summary>
        /// Locks every row the view methods switch, including count and limit.
        /// </summary>
        public void BerRunningView()
        {
            ScramblingCodeSpec.State = DisplayState.None;
            DPDCHDataTypeSpec.State = DisplayState.None;

            TargetChannelSpec.State = DisplayState.None;
            MeasurementTypeSpec.State = DisplayState.None;
            NumberOfBitsBlocksSpec.State = DisplayState.None;
            PassFailLimitSpec.State = DisplayState.None;

            FrameSyncModeSpec.State = DisplayState.None;
            FrameTriggerDelaySpec.State = DisplayState.None;
        }

        /// <summary>
        /// Auto and Calibration take the delay row out of ReadWrite; Manual makes it editable. A
        /// mode not listed leaves the delay row's State as it was.
        /// </summary>
        private void DisplayStateCouplingOfFrameTriggerDelay()
        {
            //Display state coupling of FrameSynchronizationMode and FrameTriggerDelay
            switch (FrameSynchronizationMode) {
                case FrameSynchronizationMode.Auto:
                case FrameSynchronizationMode.Calibration:
                    FrameTriggerDelaySpec.State = DisplayState.None;
                    break;
                case FrameSynchronizationMode.Manual:
                    FrameTriggerDelaySpec.State = DisplayState.ReadWrite;
                    break;
            }
        }
        #endregion

        #region Diag
        private void diagFields()
        {
            // MasterSwitch is checked only here, during construction; switching it on later does
            // not add the rows.
            if (!_c.Diag.MasterSwitch) {
                return;
            }

            string groupNameDiag = "Diag Functions";
            DiagDumpDemodBitSpec = new PropertySpec(
                DiagDumpDemodBitSpecName, typeof(BerDiagDemodCapture), groupNameDiag,
                DiagDumpDemodBitSpecDsc, _c.Diag.DiagSwDemodBitCapture);
            Add(DiagDumpDemodBitSpec);

            // This row names FileSaveEditor as its editor and StringConverter as its converter,
            // unlike the other diagnostic rows.
            DiagDiskFileSpec = new PropertySpec(
                DiagDiskFileSpecName, typeof(String), groupNameDiag,
                DiagDiskFileSpecDsc, _c.Diag.FileName, typeof(FileSaveEditor), typeof(StringConverter));
            Add(DiagDiskFileSpec);

            // PN9 sync threshold
            DiagPn9SyncThreshSpec = new PropertySpec(
                DiagPn9SyncThreshSpecName, typeof(double), groupNameDiag,
                DiagPn9SyncThreshSpecDsc, _c.Diag.DiagPn9SyncThresh);
            Add(DiagPn9SyncThreshSpec);

            DiagDisablePhaseCompenSpec = new PropertySpec(
                DiagDisablePhaseCompenSpecName, typeof(bool), groupNameDiag,
                DiagDisablePhaseCompenSpecDsc, _c.Diag.DiagSwDemodPhaseCompenOff);
            Add(DiagDisablePhaseCompenSpec);


            // Typed int with no clamp on write; the [0...6] range in its description is not
            // enforced by SetValueProcessing.
            DiagDpcchSlotFormatSpec = new PropertySpec(
                DiagDpcchSlotFormatSpecName, typeof(int), groupNameDiag,
                DiagDpcchSlotFormatSpecDsc, _c.Diag.DiagDpcchSlotFormat);
            Add(DiagDpcchSlotFormatSpec);

            DiagDemodSyncFrameAccumulationDiagMode = new PropertySpec(
                DiagDemodSyncFrameAccumulationDiagModeName, typeof(bool), groupNameDiag,
                DiagDemodSyncFrameAccumulationDsc, _c.Diag.DiagSwFrameAccumulationDiagMode);
            Add(DiagDemodSyncFrameAccumulationDiagMode);

            DiagDemodSyncFrameAccumulationNumAcc = new PropertySpec(
                DiagDemodSyncFrameAccumulationNumAccName, typeof(int), groupNameDiag,
                DiagDemodSyncFrameAccumulationNumAccDsc, _c.Diag.DiagSwFrameAccumulationNumOfAcc);
            Add(DiagDemodSyncFrameAccumulationNumAcc);

            DiagDemodSyncFrameAccumulationNumCycle = new PropertySpec(
                DiagDemodSyncFrameAccumulationNumCycleName, typeof(int), groupNameDiag,
                DiagDemodSyncFrameAccumulationNumCycleDsc, _c.Diag.DiagSwFrameAccumulationNumOfRetry);
            Add(DiagDemodSyncFrameAccumulationNumCycle);

            DiagDemodRegSettingManual = new PropertySpec(
                DiagDemodRegSettingManualName, typeof(bool), groupNameDiag,
                DiagDemodRegSettingManualDsc, _c.Diag.DiagSwRegSetManual);
            Add(DiagDemodRegSettingManual);

            // Each register is split into high and low 32-bit halves held as text;
            // SetValueProcessing stores whatever string is entered.
            DiagDemodReg103H = new PropertySpec(
                DiagDemodReg103HName, typeof(string), groupNameDiag,
                DiagDemodReg103HDsc, _c.Diag.DiagReg103H);
            Add(DiagDemodReg103H);

            DiagDemodReg103L = new PropertySpec(
                DiagDemodReg103LName, typeof(string), groupNameDiag,
                DiagDemodReg103LDsc, _c.Diag.DiagReg103L);
            Add(DiagDemodReg103L);
 
            DiagDemodReg104H = new PropertySpec(
                DiagDemodReg104HName, typeof(string), groupNameDiag,
                DiagDemodReg104HDsc, _c.Diag.DiagReg104H);
            Add(DiagDemodReg104H);

            DiagDemodReg104L = new PropertySpec(
                DiagDemodReg104LName, typeof(string), groupNameDiag,
                DiagDemodReg104LDsc, _c.Diag.DiagReg104L);
            Add(DiagDemodReg104L);
 
            DiagDemodReg105H = new PropertySpec(
                DiagDemodReg105HName, typeof(string), groupNameDiag,
                DiagDemodReg105HDsc, _c.Diag.DiagReg105H);
            Add(DiagDemodReg105H);

            DiagDemodReg105L = new PropertySpec(
                DiagDemodReg105LName, typeof(string), groupNameDiag,
                DiagDemodReg105LDsc, _c.Diag.DiagReg105L);
            Add(DiagDemodReg105L);
        }
        #endregion

        #region Selectable value sets
        /// <summary>
        /// Narrowed enums assigned to TypeName by OnBerModelChanged so the grid lists only the
        /// choices allowed for the current data type or channel. This one offers BER alone.
        /// </summary>
        private enum MeasurementTypePhysical
        {
            BER = 0,
        }

        private enum MeasurementTypeTransport
        {
            BER = 0,
            BLER = 1,
        }

        private enum TargetChannelPhysical
        {
            DPDCH = 0,
        }

        /// <summary>
        /// Numbered from 1, unlike the other narrowed enums, and holding only DCH1 and DCH2.
        /// </summary>
        private enum TargetChannelTransport
        {
            DCH1 = 1,
            DCH2 = 2,
        }
        #endregion
    }
}
