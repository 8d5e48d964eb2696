using System;
using System.IO;

using Agilent.BasebandStudio.PropertyGridLibrary;

using N5120 = Agilent.BasebandStudio.N5103;
using N5120Utility = Agilent.BasebandStudio.N5103.CommonUtilities;
using Hw = Agilent.BasebandStudio.N5103.Hardware;

using CAndM = Agilent.BasebandStudio.N5103.CAndM;
using Link = Agilent.BasebandStudio.N5103.Link;

namespace Agilent.BasebandStudio.N5103
{

	/// <summary>
	/// Property grid panel for C&amp;M settings. Each PropertySpec is read from and written to the
	/// C&amp;M controller through GetValueProcessing and SetValueProcessing, so the grid holds no
	/// values of its own.
	/// </summary>
	public class CMGrid : PropertyGridPanel
	{
		// Member objects
		private PropertySpec  _protocolVersionSpec,
						      _bitRateAdjustmentSpec,
							  _hdlcBitRateSpec,
							  _hdlcBitRateAchievedSpec,
							  _cAndMFileSpec,
							  _hdlcCommandSpec,
							  _startingHfnSpec,
							  _vendorSpecificDataSpec,
							  _uplinkNumUmtsFramesSpec,
							  _uplinkTriggerModeSpec,
							  _uplinkTriggerPatternSpec,
							  _uplinkTxResponseSpec,
							  _uplinkRxTimeoutSpec;

		/// <summary>
		/// Supplies both controllers whose model-changed events this panel subscribes to in the
		/// constructor.
		/// </summary>
		private RETest _reTest = null;

		/// <summary>
		/// All property reads and writes go to this controller, and messages for failed sets are
		/// posted to its message monitor.
		/// </summary>
		private N5120.CAndM.CAndMController _c = null;
		
		//Properties that would appear in the property window--can be bound using PropertySpec
		//properties

		/// <summary>
		/// The c&amp;m property panel to manage all c&amp;m properties
		/// </summary>
		public CMGrid( RETest reTest ) : base("Control and Management Setup")
		{
			// Must be assigned before _c is fetched, because the controller comes from reTest.
			_reTest = reTest;
			// thus get a handle to modify the static conf
			_c =  _reTest.GetCAndMController();

			//  Define Messages
			string s1 = "1. Configuration Control and Management";
			string m1 = "C&M protocol version.";
			string m2 = "Adjustment = Auto: when the CPRI link rate changes, the C&M bit rate will be adjusted to the highest bit rate in the valid range.\n" +
				        "Adjustment = Manual: when the CPRI link rate changes, the C&M bit rate will not change if it is still valid.  Otherwise, " + 
						"C&M bit rate will be adjusted to the highest bit rate in the valid range.";
			string m3 = "240 kbit/s, 480 kbit/s when Line Bit Rate = 614.4 Mbit/s\n"  +
						"240 kbit/s, 480 kbit/s, 960 kbit/s when Line Bit Rate = 1228.8 Mbit/s\n" +
						"240 kbit/s, 480 kbit/s, 960 kbit/s, 1920 kbit/s when Line Bit Rate = 2457.6 Mbit/s";
			string m4 = "The HDLC bit rate achieved after negotiated with the RE";
			string m5 = "The C&M file to be transmitted.";
			string m6 = "The HDLC data to be transmitted.  The input should be in hex format and should consist of 4 control words.  The size of a control word depends on the CPRI link rate: 1 byte if 614.4 Mbit/s, 2 bytes if 1228.8 Mbit/s, and 4 bytes if 2457.6 Mbit/s.";
			string m7 = "The vendor specific data to be transmitted with the HDLC command.  The input should be in hex format and should consist a multiple of 4 control words.  The size of a control word depends on the CPRI link rate: 1 byte if 614.4 Mbit/s, 2 bytes if 1228.8 Mbit/s, and 4 bytes if 2457.6 Mbit/s.";
			string m8 = "The HDLC data will be transmitted in the hyper frame indicated by the frame number.  This value must be an integer in the range of 0 and 149.";

			string m9 = "Sets the mode used to trigger C&M received data capture.\n" +
						"Immediate – starts C&M receive immediately after C&M receive button is pressed or in response to C&M send.\n" +
						"Pattern Based – C&M receive is triggered by a based bit pattern matching incoming C&M.";

			string m10 = "Sets the 16 bit pattern used to trigger C&M receive when the trigger mode is set to pattern.";
			string m11 = "The number of UMTS frames of C&M data to capture.\n" +
						 "Rates 614.4 and 1228.8 MBits/s\tMinium: 2, Maximum: 8.\n" +
				         "Rate 2457.6 MBits/s\tMinium: 2, Maximum: 7.";
			string m12 = "Sets the response to transmiting, Tx (Send CM File or Send HDLC Command), C&M to either capture after Tx or not capture after Tx.\n" +
						  "The 'Recieve CM' button will always capture based on the 'Trigger Mode' regardless of this setting";
			string m13 = "The capture timeout in miliseconds. If capture has not been started before the timeout is reached the capture operation will be canceled.";

			// Create PropertySpec objects
			_protocolVersionSpec      = new PropertySpec("Protocol Version",             typeof(double),      s1, m1, _c.ProtocolVersion);
			// The converter controls how the enum is shown and parsed. Without it the grid falls
			// back to the default enum text.
			_bitRateAdjustmentSpec    = new PropertySpec("Bit Rate Adjustment",          typeof(CAndM.BitRateAdjustment), s1, m2, _c.BitRateAdjustment,
														 null, typeof(BitRateAdjustmentConverter));
			_hdlcBitRateSpec          = new PropertySpec("Maximum allowed C&M bit rate, HDLC", typeof(double),      s1, m3, _c.BitRate, 
														 null, typeof(BpsConverter));
			// convert double to enum type...
			double bps = _c.HdlcBitRateAchieved;
			// The achieved rate arrives as a double in bit/s and is mapped to an enum for display.
			// For example, 480000 becomes _480k.
			Hw.HdlcRate rate = this.ConvertToHdlcRateEnum( bps );

			_hdlcBitRateAchievedSpec  = new PropertySpec("HDLC bit rate achieved",       typeof(Hw.HdlcRate),
														 s1, m4, rate, null, typeof(HdlcRateConverter));

			string s2 = "2. Downlink Control and Management";
			// The file path is chosen through CMBinFileOpenEditor, which sets up the dialog's
			// cmbin filter.
			_cAndMFileSpec            = new PropertySpec("C&M File",                     typeof(string),      s2, m5, null,
														 typeof(CMBinFileOpenEditor), typeof(System.ComponentModel.StringConverter));
			_hdlcCommandSpec          = new PropertySpec("HDLC Slow C&M Link",           typeof(string),      s2, m6, null,
														 null, typeof(System.ComponentModel.StringConverter));
			_vendorSpecificDataSpec   = new PropertySpec("Vendor Specific Data",         typeof(string),      s2, m7, null);
			// No default value is passed. Values set here are clamped to 0..149 by the StartingHfn
			// setter.
			_startingHfnSpec          = new PropertySpec("Starting Hyperframe Number (0-149)", typeof(int),    s2, m8, null);

			string s3 = "3. Uplink Control and Management";
			_uplinkTriggerModeSpec    = new PropertySpec("Trigger Mode",                 typeof(CAndM.CmUplinkTriggerModeOption),      s3, m9, _c.CaptureTriggerMode, null,
														 typeof(CmTriggerTypeConverter));
			_uplinkTriggerPatternSpec = new PropertySpec("Trigger Pattern",              typeof(string),      s3, m10, _c.CaptureTriggerPattern, null,
														 typeof(System.ComponentModel.StringConverter));
			// The value is a ushort, so SetValueProcessing unboxes it with (ushort) and a boxed
			// value of any other type throws InvalidCastException.
			_uplinkNumUmtsFramesSpec  = new PropertySpec("Number of UMTS frames",        typeof(ushort),      s3, m11, _c.CaptureNumberUmtsFrames);
			_uplinkTxResponseSpec     = new PropertySpec("Response to C&M Send",         typeof(bool),        s3, m12, _c.CaptureTxResponse, null, typeof(CmTxRespConverter));
            _uplinkRxTimeoutSpec      = new PropertySpec("Response Timeout (ms)",        typeof(uint),        s3, m13, _c.CaptureTimeout);

			// add property specs; 
			Add(_protocolVersionSpec);
			Add(_bitRateAdjustmentSpec);
			Add( _hdlcBitRateSpec );
			Add( _hdlcBitRateAchievedSpec );
			Add( _cAndMFileSpec );
			Add( _hdlcCommandSpec );
			Add( _vendorSpecificDataSpec );
			Add( _startingHfnSpec );

			// The uplink specs are added in a different order from their declaration, and this
			// order is the one the grid shows within the section.
			Add( _uplinkTxResponseSpec );
			Add( _uplinkTriggerModeSpec );
			Add (_uplinkRxTimeoutSpec);
			Add( _uplinkTriggerPatternSpec );
			Add( _uplinkNumUmtsFramesSpec );


			// the protocol version and the achieved HDLC bit rate are read only
			_protocolVersionSpec.State = DisplayState.ReadOnly;
			// There is no setter branch for these two specs in SetValueProcessing, so the
			// read-only state is what keeps them from being edited.
			_hdlcBitRateAchievedSpec.State = DisplayState.ReadOnly;

			// Need to monitor the link type to determine if the HDLC bit rate
			// field should be enabled or disabled.
			_reTest.GetLinkController().ControllerModel.OnModelChanged += new N5120Utility.ModelChangedHandler(OnLinkModelChanged);
			// The same controller instance as _c. Only changes to the achieved rate trigger a
			// refresh (see OnCAndMModelChanged).
			_reTest.GetCAndMController().ControllerModel.OnModelChanged += new N5120Utility.ModelChangedHandler(OnCAndMModelChanged);
		}

		/// <summary>
		/// Exact floating-point comparison is used, so any rate that is not exactly one of these
		/// values maps to _error. For example, 240000.5 gives _error.
		/// </summary>
		private Hw.HdlcRate ConvertToHdlcRateEnum( double rate )
		{
			if( rate == 0 )
				return Hw.HdlcRate._zero;
			else if( rate == 240000 )
				return Hw.HdlcRate._240k;
			else if( rate == 480000 )
				return Hw.HdlcRate._480k;
			else if( rate == 960000 )
				return Hw.HdlcRate._960k;
			else if( rate == 1920000 )
				return Hw.HdlcRate._1920k;
			else if( rate == 3840000 )
				return Hw.HdlcRate._3840k;
			else
				return Hw.HdlcRate._error;
		}

		// This is a callback function that is informed whenever the C&M model
		// is changed.

		private void OnCAndMModelChanged( object sender, EventArgs e)
		{
			// Other C&M parameter changes are ignored here, so the grid may show stale values for
			// them until something else refreshes it.
			if( e is N5120Utility.CAndMEventArgs &&
				(e as N5120Utility.CAndMEventArgs).ParamChanged == N5120Utility.CAndMParam.Achieved )
			{
				this.Refresh();
			}
		}


		/// <summary>
		/// Callback routine that is called when the link is changed.
		/// </summary>
		/// <param name="sender">The controller who has the changed model</param>
		/// <param name="e">event argv</param>
		private void OnLinkModelChanged(object sender, EventArgs e)
		{
			// The single/multi check runs only when the link-enable flag changes. Other link
			// changes leave the bit-rate field state as it is.
			if( e is N5120Utility.LinkEventArgs &&
                (e as N5120Utility.LinkEventArgs).ParamChanged == N5120Utility.LinkParam.LinkEnableFlag )
			{
				// A single link disables the HDLC bit-rate field. Any other link type makes it
				// editable.
				if( _reTest.GetLinkController().LinkType == Link.LinkType.Single )
					this._hdlcBitRateSpec.State = DisplayState.Disabled;
				else
					this._hdlcBitRateSpec.State = DisplayState.ReadWrite;

				this.Refresh();
			}
		}

		/// <summary>
		/// Unlike OnLinkModelChanged and UpdateDisplay, true here makes the field ReadOnly rather
		/// than Disabled.
		/// </summary>
		public void ParameterBlockingLink( bool val )
		{
			if( val == true ) // single link
				this._hdlcBitRateSpec.State = DisplayState.ReadOnly;
			else
				this._hdlcBitRateSpec.State = DisplayState.ReadWrite;
			this.Refresh();
		}


		/// <summary>
		/// Override base class GetValueProcessing, to retrieve values from
		/// the C&amp;M controller
		/// </summary>


		protected override void GetValueProcessing(object sender, PropertySpecEventArgs e)
		{
			// PropertySpec objects will call this function when fetching values and state

			// Get the property specifier
			if (e.Property == _protocolVersionSpec)
			{
				e.Value = this.ProtocolVersion;
			}
			else if (e.Property == _bitRateAdjustmentSpec)
			{
				e.Value = this.BitRateAdjustment;
			}
			else if( e.Property == _hdlcBitRateSpec )
			{
				e.Value = this.BitRate;
			}
			else if( e.Property == _hdlcBitRateAchievedSpec )
			{
				e.Value = this.HdlcBitRateAchieved;
			}
			else if( e.Property == this._cAndMFileSpec )
			{
				e.Value = this.CAndMFile;
			}
			else if ( e.Property == _hdlcCommandSpec )
			{
				e.Value = this.HdlcCommand;
			}
			else if( e.Property == _startingHfnSpec )
			{
				e.Value = this.StartingHfn;
			}
			else if( e.Property == _vendorSpecificDataSpec )
			{
				e.Value = this.VendorSpecificData;
			}

			////Uplink items
			else if (e.Property == _uplinkTriggerModeSpec)
			{
				e.Value = this.TriggerMode;
			}
			else if( e.Property == _uplinkTriggerPatternSpec )
			{
				e.Value = this.TriggerPattern;
			}
			else if ( e.Property == this._uplinkNumUmtsFramesSpec )
			{
				e.Value = this.CaptureNumberUmtsFrames;
			}
			else if( e.Property == _uplinkTxResponseSpec )
			{
				e.Value = this.CaptureTxResponse;
			}
            else if( e.Property == _uplinkRxTimeoutSpec )
            {
                e.Value = this.CaptureTimeout;
            }

		}


		/// <summary>
		/// Override base class SetValueProcessing, to provide error checking
		/// </summary>

		protected override void SetValueProcessing(object sender, PropertySpecEventArgs e)
		{
			// The controller may throw during a set. In that case the exception is logged here
			// instead of being propagated to the grid.
			try
			{
				// The set process may fail, and generate an exception in
				// the model controller.  The exception will be caught by
				// the RETest.cs SetExceptionHandling routine, but at this
				// time, the values that were entered are already in the 
				// property grid.  Values must be restored to the proper
				// model values.
				if (e.Property == _bitRateAdjustmentSpec)
				{
					this.BitRateAdjustment = (CAndM.BitRateAdjustment)e.Value;
				}
				else if( e.Property == _hdlcBitRateSpec )
				{
					this.BitRate = Convert.ToDouble(e.Value);
				}
				else if( e.Property == _cAndMFileSpec )
				{
					this.CAndMFile = (string)e.Value;
				}
				else if ( e.Property == _hdlcCommandSpec )
				{
					this.HdlcCommand = (string)e.Value;
				}
				else if( e.Property == _startingHfnSpec )
				{
					// Convert.ToInt32 turns a null value into 0. An out-of-range value is then
					// clamped by the setter.
					this.StartingHfn = Convert.ToInt32( e.Value );
				}
				else if( e.Property == _vendorSpecificDataSpec )
				{
					this.VendorSpecificData = (string)e.Value;
				}
				////Uplink items
				else if (e.Property == _uplinkTriggerModeSpec)
				{
					this.TriggerMode = (CAndM.CmUplinkTriggerModeOption)e.Value;
				}
				else if( e.Property == _uplinkTriggerPatternSpec )
				{
					this.TriggerPattern = (string)e.Value;
				}
				else if ( e.Property == this._uplinkNumUmtsFramesSpec )
				{
						// This is a direct unbox, so it throws if the grid passes an int or a
						// string. That exception lands in the catch below.
						this.CaptureNumberUmtsFrames = (ushort)e.Value;
				}
				else if( e.Property == _uplinkTxResponseSpec )
				{
					this.CaptureTxResponse = Convert.ToBoolean( e.Value );
				}
				else if( e.Property == _uplinkRxTimeoutSpec )
				{
					this.CaptureTimeout = Convert.ToUInt32( e.Value );
				}
			}
			// The setvalue function may get exception from validation of
			// values, which is fine because we know what value was set before
			// the failure.  We just post it onto the message log.  Message
			// should already been created, that contains the originally
			// entered values before the error was encountered.
			catch( Exception ex )
			{
                // The message is attributed to the C&M controller and stamped with local time.
                N5120Utility.Message message = new N5120Utility.Message(_c, ex.Message, System.DateTime.Now, N5120Utility.MessageType.ActionIncomplete);
				_c.MessageMonitorModel.PostMessage( message );
			}
		}

		// PropertySpec objects to retrieve N5103ControlAndManagement component 
		// properties
		/// <summary>
		/// Retrieves the value of the protocol version in the static configuration file
		/// </summary>
		private string ProtocolVersion
		{
			get { return _c.ProtocolVersion; }
			set { _c.ProtocolVersion = value; }
		}


		private CAndM.BitRateAdjustment BitRateAdjustment
		{
			get { return _c.BitRateAdjustment; }
			set { _c.BitRateAdjustment = value; }
		}

		private double BitRate
		{
			get { return _c.BitRate; }
			set { _c.BitRate = value; }
		}

		/// <summary>
		/// There is no setter, which matches the ReadOnly state set on this spec.
		/// </summary>
		private Hw.HdlcRate HdlcBitRateAchieved
		{
			// get the hdlc bit rate from hardware, which is the achieved
			// value actually used between the HW and RE.
		
			get
			{
				return this.ConvertToHdlcRateEnum( _c.HdlcBitRateAchieved );
			}
		}

		private string CAndMFile
		{
			get { return _c.CAndMFile; }
			set { _c.CAndMFile = value; }
		}

		private string HdlcCommand
		{
			get { return _c.HdlcCommand; }
			set { _c.HdlcCommand = value; }
		}

		private int StartingHfn
		{
			get { return _c.StartingHfn; }
			set 
			{ 
				// This is the last valid hyperframe number, matching the "0-149" shown in the
				// label.
				int endingHfn = 149;

				// Out-of-range input is clamped rather than rejected. For example, -5 stores 0 and
				// 200 stores 149.
				if( value < 0 )
				{
					_c.StartingHfn = 0;
				}
				else if( value > endingHfn )
				{
					_c.StartingHfn = endingHfn;
				}
				else
				{
					_c.StartingHfn = value; 
				}

			}
		}

		private string VendorSpecificData
		{
			get { return _c.VendorSpecificData; }
			set { _c.VendorSpecificData = value; }
		}
		
		//Uplink properties
		private CAndM.CmUplinkTriggerModeOption TriggerMode
		{
			get { return _c.CaptureTriggerMode; }
			set { _c.CaptureTriggerMode = value; }
		}


		/// <summary>
		/// Retrieves the value of the trigger pattern in the static configuration file
		/// </summary>
		private string TriggerPattern
		{
			get { return _c.CaptureTriggerPattern; }	
			set { _c.CaptureTriggerPattern = value; }
		}

		/// <summary>
		/// Retrieves the value of the capture file name in the static configuration file
		/// </summary>
		private string CaptureCmFile
		{
			get { return _c.CaptureFilename; }		
			set { _c.CaptureFilename = value; }
		}

		/// <summary>
		/// Retrieves the value of the capture number of frames in the static configuration file
		/// </summary>
		private ushort CaptureNumberUmtsFrames
		{
			get { return _c.CaptureNumberUmtsFrames; }
			set
				{
					// The frame count is clamped to 2..8 regardless of line rate, although the
					// help text gives a maximum of 7 at 2457.6 Mbit/s. For example, 1 stores 2 and
					// 10 stores 8.
					if(value < 2)
					{
						_c.CaptureNumberUmtsFrames = 2;
					}
					else if(value > 8)
					{
						_c.CaptureNumberUmtsFrames = 8;
					}
					else
					{
						_c.CaptureNumberUmtsFrames = value;
					}
				}
		}

		/// <summary>
		/// Retrieves the value of the capture response to C&amp;M send in the static configuration file
		/// </summary>
		private bool CaptureTxResponse
		{
			get { return _c.CaptureTxResponse; }		
			set { _c.CaptureTxResponse = value; }
		}

        /// <summary>
        /// Retrieves the value of the RX timeout in the static configuration file
        /// </summary>
        private uint CaptureTimeout
        {
            get { return _c.CaptureTimeout; }		
            set { _c.CaptureTimeout = value; }
        }


		/// <summary>
		/// This applies the same single-link rule as OnLinkModelChanged, for callers outside the
		/// event path.
		/// </summary>
		public void UpdateDisplay()
		{
			if( _reTest.GetLinkController().LinkType == Link.LinkType.Single )
				this._hdlcBitRateSpec.State = DisplayState.Disabled;
			else
				this._hdlcBitRateSpec.State = DisplayState.ReadWrite;
			this.Refresh();

		}


		// File open editor opens files using openfiledialog object.  Set file filter
		// dialog
		public class CMBinFileOpenEditor : FileOpenEditor
		{
			/// <summary>
			/// Only configures the dialog supplied by the base class. Showing it is left to
			/// FileOpenEditor.
			/// </summary>
			protected override void OpenFileDialogSetup() 
			{
				System.Windows.Forms.OpenFileDialog ofd = GetOpenFileDialog();
				// The filter lists cmbin files first, so that is the default filter in the dialog.
				ofd.Filter = "N5120 C&M Binary Files (*.cmbin)|*.cmbin|All files (*.*)|*.*";
				ofd.AddExtension = true;
				ofd.Title = "Open File";
			}
		}
	}
}
