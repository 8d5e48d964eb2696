/*
 * Shows the downlink antenna-carrier settings as six rows in a property grid and keeps them in
 * step with the downlink controller and the test object. Each row is a PropertySpec that holds no
 * value of its own. The panel asks GetValueProcessing for a value when it shows a row, and
 * SetValueProcessing when the user edits one. Both go through private properties that read and
 * write the test's operating state or the controller. When the controller's model raises a
 * downlink change, the panel refreshes so it re-reads every value. PlayView and StopView lock and
 * unlock the editable rows around a run.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Security.Permissions;
using Agilent.BasebandStudio.PropertyGridLibrary;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.FrameBuilder;
namespace Agilent.BasebandStudio.N5103
{
	public class DownlinkGrid : PropertyGridPanel
	{
		/// <summary>
		/// The spec fields are kept so the get and set callbacks can tell which row an event is
		/// for, by comparing references.
		/// </summary>
		private PropertySpec _operatingStateSpec;
		private PropertySpec _outputSampleWidthSpec;
		private PropertySpec _framePackingOptionSpec;
		private PropertySpec _numberOfCarriersAllowedSpec;
		private PropertySpec _numberOfCarriersEnabledSpec;
		private PropertySpec _normalizeSpec;
		private RETest _reTest = null;
        /// <summary>
        /// The downlink controller is fetched once from the test in the constructor and serves
        /// every later read, write and warning.
        /// </summary>
        private Agilent.BasebandStudio.N5103.Downlink.DownlinkController _c = null;
		#region Constructors
		public DownlinkGrid(RETest reTest) : base("Downlink")
		{
			_reTest = reTest;
			_c = _reTest.GetDownlinkController();
			#region set attribute string
			const string categoryAntenna = ("1. Downlink Antenna Carrier Setup");
			const string operatingStateDescription = "The operating state of downlink indicates whether downlink gets executed when the \"Run\" button is pressed.";
			const string outputSampleWidthDescription = "The number of bits in an I or a Q sample when output in CPRI format.  " +
				"If the input sample width is shorter than the output sample width specified, the sample will be left shifted to fill the width.  " +
				"If the input sample width is longer than the output sample width, the sample will be right shifted to the desired width.";
			const string framePackingOptionDescription = "The indicator for how the samples are supposed to be packed into the CPRI frames.  " +
				"Packed position: Each AxC container in a basic frame is sent consecutively and in ascending order of AxC number.  " +
				"Flexible position: For each AxC container, the W, B indicate the address in the IQ data block the first bit of the AxC container is positioned.";
			const string numberOfCarriersAllowedDescription = "The number of carriers that can be enabled.  This value depends on the sample width and CPRI link rate.";
			const string numberOfCarriersEnabledDescription = "The number of carriers that are currently enabled in the table.";
			const string normalizeOptionDescription = "When this option is selected to be Yes, all waveforms of enabled AxCs will be normalized before scaling is applied.  The normalization process will map the samples to a full scale.";
			#endregion
			// Each spec gets the current model value as its initial value, but the grid shows
			// whatever GetValueProcessing returns. The converter type controls how the boolean is
			// shown and parsed.
			_operatingStateSpec = new PropertySpec(
				"Operating State", typeof(bool), categoryAntenna,
				operatingStateDescription,
				_reTest.DownlinkOpState, null, typeof(OnOffOptionConverter)
				);
			_outputSampleWidthSpec = new PropertySpec(
				"IQ Sample Width", typeof(System.Int32), categoryAntenna,
				outputSampleWidthDescription,
				_c.OutputSampleWidth);
			_framePackingOptionSpec = new PropertySpec(
				"Frame Packing Option", typeof(Agilent.BasebandStudio.N5103.Downlink.FramePackingOption), categoryAntenna,
				framePackingOptionDescription,
				_c.FramePacking, null, typeof(FramePackingOptionConverter));
			_numberOfCarriersAllowedSpec = new PropertySpec(
				"Number Of Carriers Allowed", typeof(System.Int32), categoryAntenna,
				numberOfCarriersAllowedDescription,
				_c.NumberOfCarriersAllowed);
			_numberOfCarriersEnabledSpec = new PropertySpec(
				"Number Of Carriers Enabled", typeof(System.Int32), categoryAntenna,
				numberOfCarriersEnabledDescription,
				_c.NumberOfCarriersEnabled);
			_normalizeSpec = new PropertySpec(
				"Apply Normalization", typeof(bool), categoryAntenna,
				normalizeOptionDescription,
				_c.Normalize, null, typeof(NormalizeConverter)
				);
			// Rows are added in this order. The two carrier counts follow the editable settings.
			Add(_operatingStateSpec);
			Add(_outputSampleWidthSpec);
			Add(_framePackingOptionSpec);
			Add(_normalizeSpec);
			Add(_numberOfCarriersAllowedSpec);
			Add(_numberOfCarriersEnabledSpec);
			// The carrier counts come from the controller and have no branch in
			// SetValueProcessing, so they stay read-only in every view state.
			_numberOfCarriersAllowedSpec.State = DisplayState.READ_ONLY;
			_numberOfCarriersEnabledSpec.State = DisplayState.READ_ONLY;

			// This subscription runs for the life of the controller's model. It is the only way
			// the panel learns of changes made elsewhere, such as enabling a carrier in the table.
			_c.ControllerModel.OnModelChanged += new ModelChangedHandler(OnDownlinkModelChanged);
		}
		#endregion
		#region Event handler
		#region Downlink event handler
		private void OnDownlinkModelChanged(object sender, EventArgs e)
		{
			// Model changes that carry other event-argument types are ignored here.
			if ( e is DownlinkEventArgs )
			{
				this.Refresh();
			}
		}
		#endregion
		#region Abstract function override
		/// <summary>
		/// Fills e.Value from the matching private property. A spec with no branch leaves e.Value
		/// as it is.
		/// </summary>
		protected override void GetValueProcessing(object sender, PropertySpecEventArgs e)		 
		{
			if (e.Property == _operatingStateSpec )
			{
				e.Value = this.OperatingState;
			}
			else if ( e.Property == _outputSampleWidthSpec )
			{
				e.Value = this.OutputSampleWidth;
			}
			else if ( e.Property == _framePackingOptionSpec )
			{
				e.Value = this.FramePacking;
			}
			else if ( e.Property == _normalizeSpec )
			{
				e.Value = this.Normalize;
			}
			else if ( e.Property == _numberOfCarriersAllowedSpec)
			{
				e.Value = this.NumberOfCarriersAllowed;
			}
			else if  (e.Property == _numberOfCarriersEnabledSpec)
			{
				e.Value = this.NumberOfCarriersEnabled;
			}
		}
		/// <summary>
		/// Writes an edited value back to the model. Values are converted with Convert, while the
		/// frame packing value is cast directly, so a value of the wrong type throws and is caught
		/// below.
		/// </summary>
		protected override void SetValueProcessing( object sender, PropertySpecEventArgs e)
		{
			try
			{
			if (e.Property == _operatingStateSpec )
			{
				this.OperatingState = Convert.ToBoolean(e.Value);
			}
			else if ( e.Property == _outputSampleWidthSpec )
			{
				this.OutputSampleWidth = Convert.ToInt32(e.Value);
			}
			else if ( e.Property == _framePackingOptionSpec )
			{
				this.FramePacking = (Agilent.BasebandStudio.N5103.Downlink.FramePackingOption)e.Value;
			}
			else if ( e.Property == _normalizeSpec )
			{
				this.Normalize = Convert.ToBoolean(e.Value);
			}
			}
			catch (Exception exception)
			{
				// Any failure during conversion or in a model setter is turned into a warning
				// message, with the controller as its source, instead of reaching the grid.
				CommonUtilities.Message msg = new CommonUtilities.Message(
					_c,
					exception.Message,
					System.DateTime.Now,
					MessageType.WARNING);
				_c.MessageMonitorModel.PostMessage(msg);
			}
		}

		#endregion
		#endregion
		#region Private attributes
		private bool OperatingState
		{
			get
			{
				return _reTest.DownlinkOpState;
			}
			set
			{
				_reTest.DownlinkOpState = value;
			}
		}
		private int OutputSampleWidth
		{
			get
			{
				return _c.OutputSampleWidth;
			}
			set
			{
				// Clamps the width to the range 8 to 20 before it reaches the controller. For
				// example, 24 is stored as 20, 4 as 8, and 16 unchanged.
				if(value > 20)
				{
					_c.OutputSampleWidth = 20;
				}
				else if(value < 8)
				{
					_c.OutputSampleWidth = 8;
				}
				else
				{
					_c.OutputSampleWidth = value;
				}
			}
		}
		private Agilent.BasebandStudio.N5103.Downlink.FramePackingOption FramePacking
		{
			get
			{
				return _c.FramePacking;
			}
			set
			{
				_c.FramePacking = value;
			}
		}
		private bool Normalize
		{
			get
			{
				return _c.Normalize;
			}
			set
			{
				_c.Normalize = value;
			}
		}
		private int NumberOfCarriersAllowed
		{
			get
			{
				return _c.NumberOfCarriersAllowed;
			}
		}
		private int NumberOfCarriersEnabled
		{
			get
			{
				return _c.NumberOfCarriersEnabled;
			}
		}
		#endregion
		#region Public functions
		/// <summary>
		/// Locks width, packing and normalization during a run. The operating state stays editable.
		/// </summary>
		public void PlayView()
		{
			_outputSampleWidthSpec.State = DisplayState.READ_ONLY;
			_framePackingOptionSpec.State = DisplayState.READ_ONLY;
			_normalizeSpec.State = DisplayState.READ_ONLY;
		}
		/// <summary>
		/// Restores only the three rows that PlayView locked. The carrier counts remain read-only.
		/// </summary>
		public void StopView()
		{
			_outputSampleWidthSpec.State = DisplayState.READ_WRITE;
			_framePackingOptionSpec.State = DisplayState.READ_WRITE;
			_normalizeSpec.State = DisplayState.READ_WRITE;
		}
		#endregion
	}
}
