/*
 * Shows the uplink capture settings in a property grid and keeps them in step with the uplink
 * controller supplied by RETest. The grid's value requests arrive in GetValueProcessing and
 * SetValueProcessing, which pick a private property by the spec's display name. Those properties
 * read or write the controller, or RETest for the operating state, and clamp the numeric addresses
 * on the way in. The Destination and FramePackingOption setters also enable or disable the specs
 * that depend on them, and UpdateDisplay reruns those setters. WaveformFile is a designer-laid-out
 * control with no logic beyond layout, and the enums and delegates that follow are shared types.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using Agilent.BasebandStudio.N5103.Uplink;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Message = Agilent.BasebandStudio.N5103.CommonUtilities.Message;
using Agilent.BasebandStudio.N5103.Marker;
using Agilent.BasebandStudio.N5103.Downlink;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.PropertyGridLibrary;
using Agilent.BasebandStudio.N5103.TimingMeasurement;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.CAndM;
using Agilent.BasebandStudio.N5103.BER;

namespace Agilent.BasebandStudio.N5103
{
    #region Uplink Panel
    /// <summary>
    /// Handler signature for grid button clicks; the details of a click travel in
    /// GridButtonClickedEventArgs.
    /// </summary>
    public delegate void GridButtonClickedHandler(object sender, GridButtonClickedEventArgs e);

    /// <summary>
    /// The base constructor gives the panel the title "Uplink". Each spec's display name is also
    /// the key that both value-processing switches match on.
    /// </summary>
    public class UplinkView : PropertyGridPanel
    {
        /// <summary>
        /// Specs are kept as fields so that setters and PlayView/StopView can later change their
        /// State.
        /// </summary>
        private PropertySpec OperatingStateSpec;
        private PropertySpec AxCSpec;
        private PropertySpec SampleWidthSpec;
        private PropertySpec OversamplingRatioSpec;
        private PropertySpec FramePackingOptionSpec;
        private PropertySpec WWordAddressSpec;
        private PropertySpec BBitAddressSpec;
        private PropertySpec DestinationSpec;
        private PropertySpec DiskFileSpec;
        private PropertySpec NumberOfSamplesSpec;
 
        /// <summary>
        /// _reTest holds the uplink operating state and supplies the controller; _c is that
        /// controller, fetched once in the constructor.
        /// </summary>
        private RETest _reTest = null;
	    private UplinkController _c =null;
		
	   
        public UplinkView(RETest reTest)
            : base("Uplink")
        {
            this._reTest = reTest;
            this._c = _reTest.GetUplinkController();
            // Subscribes to the controller's capture-complete event so the panel is refreshed when
            // a capture finishes.
            this._c.OnULCaptureCompleteEvent += new UplinkCaptureCompleteHandler(OnULCaptureCompleteEvent);


            // Every spec gets this one category string, so they are all grouped under a single
            // heading in the grid.
            string  categorySetup = "1. Uplink AxC Setup";

            string descOperatingState = "The operating state of uplink indicates whether uplink gets executed when the \"Run\" button is pressed.";
            // The AxC setter below clamps to 0..23 on its own and does not evaluate this formula.
            string descAxC = "The ID of the antenna carrier that we want to capture data from. \n" +
                "The limits are determined by the link rate, sample width, and over sampling ratio.\n" +
                "Max AxC = floor((word length * 7.5) / (sample width * over sampling ratio)) - 1\n" +
                "Note the minus one is due to zero based indexing and word length is determined by rate, 8, 16, and 32 respectively. ";
            string descFramePacking = "The indicator for how the samples are expected to be packed in the CPRI frames.  \n" +
                "Packed position: Each AxC container in a basic frame is sent consecutively and in ascending order of AxC number.  \n" +
                "Flexible position: For each AxC container, the W, B indicate the address in the IQ data block " +
                "the first bit of the AxC container is positioned.";
			string descSamplesWidth = "The number of bits in an I or a Q sample expected in the input CPRI data." +
				"  If the input sample width is shorter than the output sample width specified, the sample will be left shifted to " +
				"fill the width.  If the input sample width is longer than the output sample width, the sample will be right shifted to the desired width." +
				"\n(Refer to 4.2.7.2 in CPRI spec v2.0)";
			string descOversampling = "Sets the oversampling used when capturing input data. Choose either 2 or 4 times oversampling.";

            string descWordAddress = "The 'W' word address and 'B' bit address together indicate where in the frame " +
                "to start unpacking the sample for the carrier.\nThe Word address must be 1 to 15.";
            string descBitAddress = "The “W” word address and “B” bit address together indicate where in the frame " +
                "to start unpacking the sample for the carrier.\nThe Bit address has to be an even number.";
            string descDestination = "Select the destination for captured uplink data.\n" +
                "Choices: File, VSA (Vector Signal Analyzer), BER (Bit Error Rate Measurement)";
            string descDiskFile = "File to save data to after capture completed.\n" +
				"The data is first captured to PC RAM and then written out to the file.";
            string descNumberOfSamples = "Number of samples to capture to a disk file.";

            // After name, type, category, description and initial value come an editor type (none
            // here) and a type converter that controls how the Boolean is shown and parsed in the
            // grid.
            OperatingStateSpec = new PropertySpec
                ("Operating State", typeof(System.Boolean), categorySetup, descOperatingState, _reTest.UplinkOpState,
                    null, typeof(OnOffOptionConverter));

            // Initial values are read from the controller once, here; later reads of every spec go
            // through GetValueProcessing.
            AxCSpec = new PropertySpec
                ("AxC", typeof(Int32), categorySetup, descAxC, _c.AntennaCarrierID);

            SampleWidthSpec = new PropertySpec
                ("IQ Sample Width", typeof(SampleWidth), categorySetup, descSamplesWidth, _c.SampleWidth, 
                    null, typeof(SampleWidthConverter));

            OversamplingRatioSpec = new PropertySpec
                ("Oversampling Ratio", typeof(OverSamplingRatio), categorySetup, descOversampling, _c.OverSamplingRatio,
                    null, typeof(OverSamplingRatioConverter));

            FramePackingOptionSpec = new PropertySpec
                ("Frame Packing Option", typeof(FramePackingOption), categorySetup, descFramePacking, _c.FramePacking,
                    null, typeof(FramePackingOptionConverter));

            WWordAddressSpec = new PropertySpec
                ("Word Address", typeof(Int32), categorySetup, descWordAddress, _c.WordAddress);

            BBitAddressSpec = new PropertySpec
                ("Bit Address", typeof(Int32), categorySetup, descBitAddress, _c.BitAddress);

            DestinationSpec = new PropertySpec
                ("Destination", typeof(DestinationTypeEnum), categorySetup, descDestination, _reTest.GetUplinkController().DestinationType,
                    null, typeof(DestinationTypeConverter));

            // Names the nested BinFileSaveEditor as the editor, so editing this field opens a save
            // dialog set up for .bin files.
            DiskFileSpec = new PropertySpec
                ("Disk File", typeof(string), categorySetup, descDiskFile, _c.FileName,
					typeof(BinFileSaveEditor), typeof(StringConverter));

            NumberOfSamplesSpec = new PropertySpec
                ("Number of Samples", typeof(ulong), categorySetup, descNumberOfSamples, _c.NumberOfSamples);

            // A spec must be added to be shown and to have its reads and writes routed to the two
            // handlers below.
            this.Add(OperatingStateSpec);
            this.Add(AxCSpec);
            this.Add(SampleWidthSpec);
            this.Add(OversamplingRatioSpec);
            this.Add(FramePackingOptionSpec);
            this.Add(WWordAddressSpec);
            this.Add(BBitAddressSpec);
            this.Add(DestinationSpec);
            this.Add(DiskFileSpec);
            this.Add(NumberOfSamplesSpec);

            // Both addresses start enabled whatever the controller's frame packing is; only the
            // FramePackingOption setter, or UpdateDisplay, disables them.
            WWordAddressSpec.State = DisplayState.enabled;
            BBitAddressSpec.State = DisplayState.enabled;
        }

        /// <summary>
        /// Answers the grid's read of a property by matching its display name, so a renamed spec
        /// must be renamed in both switches. An unmatched name leaves e.Value untouched.
        /// </summary>
        protected override void GetValueProcessing(object sender, PropertySpecEventArgs e)
        {
            switch (e.Property.Name)
            {   
                case "Operating State":
                    e.Value = OperatingState;
                    break;
                case "AxC":
                    e.Value = AxC;
                    break; 
                case "IQ Sample Width":
                    e.Value = SampleWidth;
                    break;
                case "Oversampling Ratio":
                    e.Value = OversamplingRatio;
                    break;
                case "Frame Packing Option":
                    e.Value = FramePackingOption;
                    break;
                case "Word Address":
                    e.Value = WWordAddress;
                    break;
                case "Bit Address":
                    e.Value = BBitAddress;
                    break;
                case "Destination":
                    e.Value = Destination;
                    break;
                case "Disk File":
                    e.Value = DiskFile;
                    break;
                case "Number of Samples":
                    e.Value = NumberOfSamples;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Converts the edited value for the matching property, using Convert for numbers and
        /// strings and direct casts for the enums. A failure in the cast or the setter is posted to
        /// the message monitor instead of being thrown back to the grid.
        /// </summary>
        protected override void SetValueProcessing(object sender, PropertySpecEventArgs e)
        {
            try
            {
                switch (e.Property.Name)
                {  
                    case "Operating State":
                        OperatingState = Convert.ToBoolean(e.Value);
                        break;
                    case "AxC":
                        AxC = Convert.ToInt32(e.Value);
                        break;
                    case "IQ Sample Width":
                        SampleWidth = (SampleWidth)e.Value;
                        break;
                    case "Oversampling Ratio":
                        OversamplingRatio = (OverSamplingRatio)e.Value;
                        break;
                    case "Frame Packing Option":
                        FramePackingOption = (FramePackingOption)e.Value;
                        break;
                    case "Word Address":
                        WWordAddress = Convert.ToInt32(e.Value);
                        break;
                    case "Bit Address":
                        BBitAddress = Convert.ToInt32(e.Value);
                        break;
                    case "Destination":
                        Destination = (DestinationTypeEnum)e.Value;
                        break;
                    case "Disk File":
                        DiskFile = Convert.ToString(e.Value);
                        break;
                    case "Number of Samples":
                        // Converted to Int64 because the NumberOfSamples property is a long.
                        NumberOfSamples = Convert.ToInt64(e.Value);
                        break;

                    default:
                        break;
                }	// end switch
            }
            catch (Exception ex)
            {
                // The message names the controller as its source, carries the current time, and is
                // flagged as an error.
                Message msg = new Message(_c, ex.Message, System.DateTime.Now, MessageType.ERR);
                _c.MessageMonitorModel.PostMessage(msg);
            }
        }

        /// <summary>
        /// Stored on RETest rather than on the controller.
        /// </summary>
        private bool OperatingState
        {
            get { return _reTest.UplinkOpState; }
            set { _reTest.UplinkOpState = value; }
        }

        private int AxC
        {
            get { return _c.AntennaCarrierID; }
            set
            {
                // Clamps to 0..23: -3 becomes 0, 30 becomes 23, and 7 is kept.
                if (value < 0)
                    _c.AntennaCarrierID = 0;
                else if (value > 23)
                    _c.AntennaCarrierID = 23;
                else
                    _c.AntennaCarrierID = value;
            }
        }

        private SampleWidth SampleWidth
        {
            get { return _c.SampleWidth; }
            set { _c.SampleWidth = value; }
        }

        private OverSamplingRatio OversamplingRatio
        {
            get { return _c.OverSamplingRatio; }
            set { _c.OverSamplingRatio = value; }
        }

        private int WWordAddress
        {
            get { return _c.WordAddress; }
            set
            {
                // Clamps to 1..15: 0 becomes 1, and 20 becomes 15.
                if (value > 15)
                    _c.WordAddress = 15;
                else if (value < 1)
                    _c.WordAddress = 1;
                else
                    _c.WordAddress = value;
            }
        }

        private int BBitAddress
        {
            get { return _c.BitAddress; }
            set
            {
                // Odd values are raised to the next even number, so 5 becomes 6 while 4 is kept.
                // With C# remainder, -3 % 2 is -1, so -3 becomes -2. No upper bound is applied
                // here.
                if (value % 2 == 0)
                    _c.BitAddress = value;
                else
                    _c.BitAddress = value + 1;
            }
        }
 
        private DestinationTypeEnum Destination
        {   
            get { return _reTest.GetUplinkController().DestinationType; }
            set
            {
                // The enabled state below is chosen from the value read back from the controller
                // after this write.
                _reTest.GetUplinkController().DestinationType = value;
            
                // The disk file and sample count fields are enabled only when the destination is
                // FILE, the one destination that uses them.
                if (_reTest.GetUplinkController().DestinationType != DestinationTypeEnum.FILE)
                {
                    DiskFileSpec.State = DisplayState.disabled;
                    NumberOfSamplesSpec.State = DisplayState.disabled;
                }
                else
                {
                    DiskFileSpec.State = DisplayState.enabled;
                    NumberOfSamplesSpec.State = DisplayState.enabled;
                }
            }    
        }

        private string DiskFile
        {
            get { return _c.FileName; }
            set { _c.FileName = value; }
        }

        private long NumberOfSamples
        {
            get { return _c.NumberOfSamples; }
            set { _c.NumberOfSamples = value; }
        }

        private FramePackingOption FramePackingOption
        {
            get { return _c.FramePacking; }
            set
            {
                _c.FramePacking = value;

                // Word and bit address are editable only for Flexible, where they place the
                // container; packed position works them out from the AxC.
                if (value == FramePackingOption.Flexible)
                {
                    WWordAddressSpec.State = DisplayState.enabled;
                    BBitAddressSpec.State = DisplayState.enabled;
                }
                else
                {
                    WWordAddressSpec.State = DisplayState.disabled;
                    BBitAddressSpec.State = DisplayState.disabled;
                }
            }
        }

        /// <summary>
        /// While running, the destination is locked. StopView makes it editable again.
        /// </summary>
        public void PlayView()
        {
            DestinationSpec.State = DisplayState.disabled;
        }

        public void StopView()
        {
            DestinationSpec.State = DisplayState.enabled;
        }

        /// <summary>
        /// Fits the UplinkCaptureCompleteHandler signature; redraws the panel so it shows the
        /// controller's state after a capture.
        /// </summary>
        private void OnULCaptureCompleteEvent(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Writes back the controller's own destination and frame packing. The values do not
        /// change, but the setters' side effects re-sync the enabled state of the dependent specs
        /// before the redraw.
        /// </summary>
        public void UpdateDisplay()
        {
            Destination = _c.DestinationType;
            FramePackingOption = _c.FramePacking;
            this.Refresh();
        }

		/// <summary>
		/// Save-file editor for the Disk File spec; it only customises the dialog through the
		/// SaveFileDialogSetup hook.
		/// </summary>
		public class BinFileSaveEditor : FileSaveEditor
		{
			protected override void SaveFileDialogSetup()
			{
				SaveFileDialog sfd = this.GetSaveFileDialog();
				// Each filter entry pairs display text with a pattern, separated by '|'; .bin is
				// listed first.
				sfd.Filter = "N5120 Binary Files (*.bin)|*.bin|All files (*.*)|*.*";
				// Lets the dialog append an extension when the user types a name without one.
				sfd.AddExtension = true;
				sfd.Title = "Open File";
			}
		}
    }
    #endregion

	public class WaveformFile : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.ComboBox comboBox3;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public WaveformFile()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only when disposing is true, that is on an explicit
			// Dispose. On a finalizer path only the base cleanup runs.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.comboBox3 = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(104, 32);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(224, 20);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "textBox1";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "File Name";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(32, 72);
			this.label2.Name = "label2";
			this.label2.TabIndex = 2;
			this.label2.Text = "File Type";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 120);
			this.label3.Name = "label3";
			this.label3.TabIndex = 3;
			this.label3.Text = "I variable";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 176);
			this.label4.Name = "label4";
			this.label4.TabIndex = 4;
			this.label4.Text = "Q variable";
			// 
			// comboBox1
			// 
			this.comboBox1.Location = new System.Drawing.Point(152, 72);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(121, 21);
			this.comboBox1.TabIndex = 5;
			this.comboBox1.Text = "comboBox1";
			// 
			// comboBox2
			// 
			this.comboBox2.Location = new System.Drawing.Point(152, 112);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(121, 21);
			this.comboBox2.TabIndex = 6;
			this.comboBox2.Text = "comboBox2";
			// 
			// comboBox3
			// 
			this.comboBox3.Location = new System.Drawing.Point(152, 168);
			this.comboBox3.Name = "comboBox3";
			this.comboBox3.Size = new System.Drawing.Size(121, 21);
			this.comboBox3.TabIndex = 7;
			this.comboBox3.Text = "comboBox3";
			// 
			// WaveformFile
			// 
			this.Controls.Add(this.comboBox3);
			this.Controls.Add(this.comboBox2);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox1);
			this.Name = "WaveformFile";
			this.Size = new System.Drawing.Size(352, 248);
			this.ResumeLayout(false);

		}
		#endregion

	}

	/// <summary>
	/// Waveform file kinds.
	/// </summary>
	public enum WaveformType { WCDMA, BIN }

	/// <summary>
	/// Two numeric encodings for sample values; the member name TwosCompliment is kept as spelled.
	/// </summary>
	public enum NumericFormatType { TwosCompliment, OffsetBinary };

	/// <summary>
	/// Three ordered levels, from Minimum through Intermediate to Maximum.
	/// </summary>
	public enum HighCurrent{ Minimum, Intermediate, Maximum }

	/// <summary>
	/// Four pre-emphasis settings.
	/// </summary>
	public enum PreEmphasis{ XAUI46, XAUI56, XAUI66, XAUI76 }

    /// <summary>
    /// Identifies which of the two BER buttons, start or stop, a press refers to.
    /// </summary>
    public enum BERButtonType { StartBER, StopBER }

    /// <summary>
    /// Identifies which of the four C&amp;M actions a button press refers to.
    /// </summary>
    public enum CMButtonType { SendCMFile, SendHDLC, ViewReceivedCM, ReceiveCM }

    /// <summary>
    /// Internal, so only code in this assembly can declare events of this type; the pressed button
    /// travels in CMButtonPressedEventArgs.
    /// </summary>
    internal delegate void CMButtonPressedEventHandler(object sender, CMButtonPressedEventArgs e);

    /// <summary>
    /// Internal counterpart for BER button presses, carrying BERButtonPressedEventArgs.
    /// </summary>
    internal delegate void BERButtonPressedEventHandler(object sender, BERButtonPressedEventArgs e);

    /// <summary>
    /// Internal signature for link status refresh notifications; it carries only plain EventArgs.
    /// </summary>
    internal delegate void LinkRefreshStatusEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Public signature for a waveform file change notification, with no payload beyond EventArgs.
	/// </summary>
	public delegate void WaveformFileChangedHandler(object sender, EventArgs e);

    /// <summary>
    /// Public signature raised when measurements stop, again with plain EventArgs.
    /// </summary>
    public delegate void MeasurementsStoppedEventHandler(object sender, EventArgs e);

}
