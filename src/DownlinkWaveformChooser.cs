/*
 * A dialog lets the user pick a waveform file and its type for one downlink carrier. On OK it
 * builds a WCDMA or BIN waveform object from the chosen path, stores it on the carrier fetched
 * from the controller, and raises a change event with that carrier as sender. OK, Cancel and
 * closing all hide the form, and DisposeMe is the member that releases it. The remaining classes
 * are property-grid type converters. One reads text with an " ns" suffix as seconds and writes
 * seconds back as whole nanoseconds; the others pair a list of display names with an equally
 * ordered array of enum or bool values.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Agilent.BasebandStudio.N5103
{
	public class DownlinkWaveformChooser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button _browseButton;
		private System.Windows.Forms.Label _fileTypeLabel;
		private System.Windows.Forms.ComboBox _fileTypeList;
		private System.Windows.Forms.Label _fileNameLabel;
		private System.Windows.Forms.TextBox _fileSelectionTextBox;
		private System.Windows.Forms.OpenFileDialog _openFileDialog;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		
		/// <summary>
		/// The carrier is always looked up again through the controller by this ID rather than
		/// cached, so every read and write goes to whatever carrier the controller holds at that
		/// moment.
		/// </summary>
		private Downlink.DownlinkController _c;
		private int _carrierID;
		/// <summary>
		/// Starts empty so that pressing OK with no browsed file and no existing waveform replaces
		/// nothing and raises no event.
		/// </summary>
		private string _fileName="";
		/// <summary>
		/// Defaults to WCDMA to match combo index 0, which the constructor selects before checking
		/// for a BIN waveform.
		/// </summary>
		private WaveformType _fileType=WaveformType.WCDMA;

		/// <summary>
		/// Raised only from the OK handler, after the carrier's waveform has been replaced; a
		/// Cancel or an empty file name never raises it.
		/// </summary>
		public event WaveformFileChangedHandler OnWaveformFileChanged;
		
		public DownlinkWaveformChooser(Downlink.DownlinkController c,int carrierID)
		{
			InitializeComponent();
			
			MinimizeBox=false;

			// For example, carrier ID 3 gives the title "AxC3".
			Text = "AxC" + carrierID;
			
			_c=c;
			_carrierID=carrierID;
			
			// The existing file name goes into _fileName but not into the text box, so OK without
			// browsing rebuilds the waveform from that same file using the currently selected
			// type.
			if(_c.GetCarrier(_carrierID).WaveformData!=null)
			{
				_fileName=_c.GetCarrier(_carrierID).WaveformData.FileName;
			}

			_fileTypeList.SelectedIndex=0;

			_openFileDialog.Filter="WCDMA files (*.wfm)|*.wfm|BIN files (*.bin)|*.bin|All files (*.*)|*.*";
			// OpenFileDialog counts FilterIndex from 1, so the value 2 used for BIN selects the
			// "*.bin" entry.
			_openFileDialog.FilterIndex=0;

			// The "is" test is false for a null waveform, so a carrier without one keeps the WCDMA
			// defaults set just above.
			if(_c.GetCarrier(_carrierID).WaveformData is FrameBuilder.BinWaveform)
			{
				_openFileDialog.FilterIndex=2;
				_fileType = WaveformType.BIN;
				_fileTypeList.SelectedIndex=1;
			}
		}

		/// <summary>
		/// Calls to Dispose() reach this empty override and release nothing here; DisposeMe is the
		/// member that frees the panel and the form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
		}

		/// <summary>
		/// Disposing the panel also disposes the child controls it contains, and then the base Form
		/// disposal is called directly, bypassing the empty override.
		/// </summary>
		public void DisposeMe()
		{
			if( panel1 != null )
				panel1.Dispose();

			base.Dispose(true);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Besides layout, this wires the three button clicks, the combo's SelectionChangeCommitted
		/// handler and the Closing handler that the rest of the class depends on.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DownlinkWaveformChooser));
			this.panel1 = new System.Windows.Forms.Panel();
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this._browseButton = new System.Windows.Forms.Button();
			this._fileSelectionTextBox = new System.Windows.Forms.TextBox();
			this._fileNameLabel = new System.Windows.Forms.Label();
			this._fileTypeList = new System.Windows.Forms.ComboBox();
			this._fileTypeLabel = new System.Windows.Forms.Label();
			this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this._cancelButton);
			this.panel1.Controls.Add(this._okButton);
			this.panel1.Controls.Add(this._browseButton);
			this.panel1.Controls.Add(this._fileSelectionTextBox);
			this.panel1.Controls.Add(this._fileNameLabel);
			this.panel1.Controls.Add(this._fileTypeList);
			this.panel1.Controls.Add(this._fileTypeLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(482, 153);
			this.panel1.TabIndex = 0;
			// 
			// _cancelButton
			// 
			this._cancelButton.Location = new System.Drawing.Point(384, 112);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.TabIndex = 6;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// _okButton
			// 
			this._okButton.Location = new System.Drawing.Point(296, 112);
			this._okButton.Name = "_okButton";
			this._okButton.TabIndex = 5;
			this._okButton.Text = "OK";
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// _browseButton
			// 
			this._browseButton.Location = new System.Drawing.Point(402, 64);
			this._browseButton.Name = "_browseButton";
			this._browseButton.Size = new System.Drawing.Size(65, 23);
			this._browseButton.TabIndex = 4;
			this._browseButton.Text = "Browse...";
			this._browseButton.Click += new System.EventHandler(this._browseButton_Click);
			// 
			// _fileSelectionTextBox
			// 
			this._fileSelectionTextBox.Location = new System.Drawing.Point(120, 64);
			this._fileSelectionTextBox.Name = "_fileSelectionTextBox";
			this._fileSelectionTextBox.Size = new System.Drawing.Size(280, 20);
			this._fileSelectionTextBox.TabIndex = 3;
			this._fileSelectionTextBox.Text = "";
			// 
			// _fileNameLabel
			// 
			this._fileNameLabel.Location = new System.Drawing.Point(8, 64);
			this._fileNameLabel.Name = "_fileNameLabel";
			this._fileNameLabel.TabIndex = 2;
			this._fileNameLabel.Text = "Waveform File";
			// 
			// _fileTypeList
			// 
			this._fileTypeList.Items.AddRange(new object[] {
															   "WCDMA",
															   "BIN"});
			this._fileTypeList.Location = new System.Drawing.Point(120, 16);
			this._fileTypeList.Name = "_fileTypeList";
			this._fileTypeList.Size = new System.Drawing.Size(121, 21);
			this._fileTypeList.TabIndex = 1;
			this._fileTypeList.SelectionChangeCommitted += new System.EventHandler(this._fileTypeList_SelectionChangeCommitted);
			// 
			// _fileTypeLabel
			// 
			this._fileTypeLabel.Location = new System.Drawing.Point(8, 16);
			this._fileTypeLabel.Name = "_fileTypeLabel";
			this._fileTypeLabel.Size = new System.Drawing.Size(112, 23);
			this._fileTypeLabel.TabIndex = 0;
			this._fileTypeLabel.Text = "Waveform File Type";
			// 
			// DownlinkWaveformChooser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(482, 153);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DownlinkWaveformChooser";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.DownlinkWaveformChooser_Closing);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void _browseButton_Click(object sender, System.EventArgs e)
		{
			// Only a confirmed dialog changes the selection; cancelling the file dialog keeps the
			// previous _fileName, including one preloaded from the carrier.
			if(_openFileDialog.ShowDialog()==DialogResult.OK)
			{
				_fileName=_openFileDialog.FileName;
				if(_openFileDialog.FileName!=null)
				{
					_fileSelectionTextBox.Text=_openFileDialog.FileName;
				}
			}
		}

		/// <summary>
		/// SelectionChangeCommitted fires only for a choice the user makes, not when SelectedIndex
		/// is set in code, which is why the constructor sets _fileType itself.
		/// </summary>
		private void _fileTypeList_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			if(_fileTypeList.SelectedIndex==0)
			{
				_fileType=WaveformType.WCDMA;
				// Keeps the file dialog's filter in step with the chosen type so that the next
				// Browse opens on the matching extension.
				_openFileDialog.FilterIndex=0;
			}
			else if(_fileTypeList.SelectedIndex==1)
			{
				_fileType=WaveformType.BIN;
				_openFileDialog.FilterIndex=2;
			}
		}

		/// <summary>
		/// The form is hidden and its result set first, so the carrier is updated only after the
		/// dialog has disappeared.
		/// </summary>
		private void _okButton_Click(object sender, System.EventArgs e)
		{
			Hide();
			DialogResult = DialogResult.OK;

			// With a null or empty name, the carrier keeps its current waveform and no event is
			// raised, although the dialog still reports OK.
			if(_fileName!=null && _fileName.Length>0)
			{
				if(_fileType==WaveformType.WCDMA)
				{
					// Replaces the carrier's waveform object outright; subscribers are notified
					// only when at least one handler is attached.
					_c.GetCarrier(_carrierID).WaveformData=new FrameBuilder.WcdmaWaveform(_fileName);
					if (OnWaveformFileChanged != null)
						OnWaveformFileChanged(_c.GetCarrier(_carrierID), System.EventArgs.Empty);
				}
				else if(_fileType==WaveformType.BIN)
				{
					_c.GetCarrier(_carrierID).WaveformData=new FrameBuilder.BinWaveform(_fileName);
					if (OnWaveformFileChanged != null)
						OnWaveformFileChanged(_c.GetCarrier(_carrierID), System.EventArgs.Empty);
				}
				else
				{
					Console.WriteLine("Currently unsupported");
				}
			}
		}

		/// <summary>
		/// Cancel leaves the carrier untouched, but any file or type picked so far stays on this
		/// instance and is used by a later OK.
		/// </summary>
		private void _cancelButton_Click(object sender, System.EventArgs e)
		{
			Hide();
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Only hides the form; e.Cancel is not set, so the close proceeds.
		/// </summary>
		private void DownlinkWaveformChooser_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Hide();
		}
	}

	/// <summary>
	/// Converts between a time held as a double in seconds and property-grid text in nanoseconds
	/// such as "260 ns".
	/// </summary>
	public class TimeNsConverter : System.ComponentModel.TypeConverter 
	{
		/// <summary>
		/// Multiplies nanoseconds by 1e-9 to give seconds when text is parsed.
		/// </summary>
		private double _secUnitMultiplier = Math.Pow(10,-9);
		/// <summary>
		/// Multiplies seconds by 1e9 to give nanoseconds when a value is formatted.
		/// </summary>
		private double _nsecUnitMultiplier = Math.Pow(10,9);
		#region Can Convert
		/// <summary>
		/// Strings are accepted here; every other source type is left to the base converter.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if (sourceType == typeof(string)) 
			{
				return(true);
			}
			else
			{
				return base.CanConvertFrom(context, sourceType);
			}
		}
		#endregion

		#region Can ConvertTo
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
		{
			if (destinationType == typeof(string)) 
			{
				return(true);
			}
			else
			{
				return( base.CanConvertTo(context, destinationType) );
			}
		}
		#endregion

		#region Convert From
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) 
		{
			if (value is string) 
			{
				// Example: "260 ns" is cut to "260" and returned as 260 × 1e-9 = 2.6e-7 seconds;
				// "15" with no suffix is read as 15 ns.
				string ueStr = (string)value;

				// Parse and remove units
				int unitIndex = ueStr.IndexOf(" ns");
				if (unitIndex > -1)
				{
					ueStr = ueStr.Substring(0,unitIndex);
				}

				return (Convert.ToDouble(ueStr) * _secUnitMultiplier);
			}
			else
			{
				return base.ConvertFrom(context, culture, value);
			}
		}
		#endregion

		#region Convert To
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) 
		{
			if (destinationType == typeof(string)) 
			{
				// Example: 2.604e-7 s becomes 260.4 ns, which rounds to 260 and is shown as "260
				// ns". Math.Round rounds halves to even, and a value above about 2.1 s exceeds the
				// Int32 range, making Convert.ToInt32 throw.
				double time_ns = ((double)value) * _nsecUnitMultiplier;
				double  rounded = Math.Round(time_ns);
				return (Convert.ToString(Convert.ToInt32(rounded)) + " ns");
			}

			else 
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
		#endregion
	}

	public class TimeNs2Converter : Agilent.BasebandStudio.PropertyGridLibrary.TimeConverter
	{
		/// <summary>
		/// Returns the precision 2 to the base TimeConverter, which decides how it is applied;
		/// nothing else differs from the base.
		/// </summary>
		public override int GetPrecision()
		{
			return (2);
		}
	}
		
	public class HdlcRateConverter : PropertyGridLibrary.EnumTypeConverter
	{
		// The name list must match the corresponding Hardware descriptions in Hardware.HdlcRate enum type declare file.
		static string[] m_list = new string[] {"No HDLC", "240.00 kbps", "480.00 kbps", "960.00 kbps", "1.92 Mbps", "3.84 Mbps", "Invalid"};
		
		/// <summary>
		/// The seven names line up by position with the seven rates in GetStandardValues, so
		/// reordering one list without the other pairs names with the wrong rates.
		/// </summary>
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Hardware.HdlcRate[] rateArr = new Hardware.HdlcRate[] 
				{
					Hardware.HdlcRate.NO_HDLC,
					Hardware.HdlcRate.HDLC_240KHz,
					Hardware.HdlcRate.HDLC_480KHz,
					Hardware.HdlcRate.HDLC_960KHz,
					Hardware.HdlcRate.HDLC_1_92MHz,
					Hardware.HdlcRate.HDLC_3_84MHz,
					Hardware.HdlcRate.Invalid
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(rateArr));
		}
	}

	public class OnOffOptionConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"Off","On"};
				
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		/// <summary>
		/// Index 0 is false and index 1 is true, matching the "Off"/"On" order of m_list.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			bool[] optArr = new bool[] 
				{
					false, // OFF
					true // ON
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(optArr));
		}
	}

	public class NormalizeConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"No","Yes"};
				
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		/// <summary>
		/// Same false/true order as the "No"/"Yes" names.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			bool[] optArr = new bool[] 
				{
					false, // NO
					true // YES
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(optArr));
		}
	}

	public class SampleWidthConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"4","5","6","7","8","9","10"};
				
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Uplink.SampleWidth[] widthArr = new Uplink.SampleWidth[] 
				{
					Uplink.SampleWidth.WIDTH_21,
					Uplink.SampleWidth.WIDTH_24,
					Uplink.SampleWidth.WIDTH_27,
					Uplink.SampleWidth.WIDTH_30,
					Uplink.SampleWidth.WIDTH_33,
					Uplink.SampleWidth.WIDTH_36,
					Uplink.SampleWidth.WIDTH_39
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(widthArr));
		}

		/// <summary>
		/// Maps grid positions 0 to 6 to the seven width values in widthArr order; any other index
		/// throws.
		/// </summary>
		protected override int ConvertPropertyEnumIndexToInternalEnumValue(int index)
		{
			switch(index) // Mapping is determined by how you order the widthArr derived on above.
			{
				case 0:
					return((int)Uplink.SampleWidth.WIDTH_21);

				case 1:
					return((int)Uplink.SampleWidth.WIDTH_24);

				case 2:
					return((int)Uplink.SampleWidth.WIDTH_27);

				case 3:
					return((int)Uplink.SampleWidth.WIDTH_30);

				case 4:
					return((int)Uplink.SampleWidth.WIDTH_33);

				case 5:
					return((int)Uplink.SampleWidth.WIDTH_36);

				case 6:
					return((int)Uplink.SampleWidth.WIDTH_39);

				default:
					throw new System.ApplicationException("Invalid sample width selection: " + index.ToString());
			}
		}

		/// <summary>
		/// The reverse mapping has no error case: any value other than the first six widths,
		/// including unknown ones, falls through to index 6.
		/// </summary>
		protected override int ConvertInternalEnumValueToPropertyEnumIndex(int value)
		{
			if(value==(int)Uplink.SampleWidth.WIDTH_21)
				return(0);
			else if(value==(int)Uplink.SampleWidth.WIDTH_24)
				return(1);
			else if(value==(int)Uplink.SampleWidth.WIDTH_27)
				return(2);
			else if(value==(int)Uplink.SampleWidth.WIDTH_30)
				return(3);
			else if(value==(int)Uplink.SampleWidth.WIDTH_33)
				return(4);
			else if(value==(int)Uplink.SampleWidth.WIDTH_36)
				return(5);
			else
				return(6);
		}
	}

	/// <summary>
	/// Two entries: position 0 is OSR_2 and position 1 is OSR_4, in the same order as the names "2"
	/// and "4".
	/// </summary>
	public class OverSamplingRatioConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"2","4"};
		
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Hardware.OverSamplingRatio[] ratioArr = new Hardware.OverSamplingRatio[] 
				{
					Hardware.OverSamplingRatio.OSR_2,
					Hardware.OverSamplingRatio.OSR_4
				};
			return(new System.ComponentModel.TypeConverter.StandardValuesCollection(ratioArr));
		}

		/// <summary>
		/// Any index other than 0 or 1 throws.
		/// </summary>
		protected override int ConvertPropertyEnumIndexToInternalEnumValue(int index)
		{
			switch(index)
			{
				case 0:
					return((int)Hardware.OverSamplingRatio.OSR_2);

				case 1:
					return((int)Hardware.OverSamplingRatio.OSR_4);

				default:
					throw new System.ApplicationException("Invalid sample width selection: " + index.ToString());
			}
		}

		/// <summary>
		/// Any value other than OSR_2, including unknown ones, maps to index 1.
		/// </summary>
		protected override int ConvertInternalEnumValueToPropertyEnumIndex(int value)
		{
			if(value==(int)Hardware.OverSamplingRatio.OSR_2)
				return(0);
			else
				return(1);
		}
	}
		
	public class DestinationTypeConverter : PropertyGridLibrary.EnumTypeConverter
	{
		// The name list must match the corresponding Hardware descriptions in Uplink.DestinationType enum type declare file.
		static string[] m_list = new string[] {"Disk","VSA","BER"};

		public override string[] GetEnumItems()
		{
			return m_list;
		}

		/// <summary>
		/// Disk, VSA and BER values are listed in the same order as their display names.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Uplink.DestinationTypeEnum[] destTypeArr = new Uplink.DestinationTypeEnum[]
				{
					Uplink.DestinationTypeEnum.DISK,
					Uplink.DestinationTypeEnum.VSA,
					Uplink.DestinationTypeEnum.BER
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(destTypeArr));
		}
	}

	public class NumericFormatTypeConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"2's Compliment","Offset Binary"};
		
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		/// <summary>
		/// The two formats appear in the same order as the two display strings.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			NumericFormatType[] formatArr = new NumericFormatType[] 
				{
					NumericFormatType.TwosCompliment,
					NumericFormatType.OffsetBinary
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(formatArr));
		}
	}

	public class MarkerModeConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"Off", "On"};		
		
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		/// <summary>
		/// Off comes before On, matching the order of the names.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Hardware.MarkerModeType[] modeArr = new Hardware.MarkerModeType[] 
				{
					Hardware.MarkerModeType.Off,
					Hardware.MarkerModeType.On
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(modeArr));
		}
	}

	public class MarkerEventTypeConverter : PropertyGridLibrary.EnumTypeConverter
	{
		private static string m0 = "TX Sync, Sync character strobe at 8B10B input";
		private static string m1 = "DL Basic Frame, 260.4 ns";
		private static string m2 = "DL Hyper Frame, 66.7 us";
		private static string m3 = "DL Node B Frame, 10.0 ms";
		private static string m4 = "RX Sync, Sync character strobe at 10B8B output";
		private static string m5 = "UL Basic Frame, 260.4 ns";
		private static string m6 = "UL Hyper Frame, 66.7 us";
		private static string m7 = "UL Node B Frame, 10.0 ms";
		private static string m9 = "Timing Measure Clock, 122.88 MHz";
		private static string m10 = "RF Pulse Detect";

		/// <summary>
		/// The list has ten entries, so the timing-clock name held in m9 sits at position 8 and the
		/// pulse-detect name in m10 at position 9, matching eventArr and the index switch below.
		/// </summary>
		static string[] m_list = new string[] {m0,m1,m2,m3,m4,m5,m6,m7,m9,m10};

		
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		// Here we map the string value to our enum type.
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Hardware.MarkerEventType[] eventArr = new Hardware.MarkerEventType[] 
				{
					Hardware.MarkerEventType.TX_SYNC,
					Hardware.MarkerEventType.DL_BASIC,
					Hardware.MarkerEventType.DL_HYPER,
					Hardware.MarkerEventType.DL_NODEB,
					Hardware.MarkerEventType.RX_SYNC,
					Hardware.MarkerEventType.UL_BASIC,
					Hardware.MarkerEventType.UL_HYPER,
					Hardware.MarkerEventType.UL_NODEB,
					Hardware.MarkerEventType.CPRI_TIMING_MEASUREMENT_CLOCK,
					Hardware.MarkerEventType.CPRI_RF_PULSE_DETECT
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(eventArr));
		}

		/// <summary>
		/// Positions 0 to 9 map to eventArr in order; for example, index 8 returns
		/// CPRI_TIMING_MEASUREMENT_CLOCK, and any index outside 0–9 throws.
		/// </summary>
		protected override int ConvertPropertyEnumIndexToInternalEnumValue(int index)
		{
			switch(index) // Mapping is determined by how you order the eventArr derived on above.
			{
				case 0:
					return((int)Hardware.MarkerEventType.TX_SYNC);

				case 1:
					return((int)Hardware.MarkerEventType.DL_BASIC);

				case 2:
					return((int)Hardware.MarkerEventType.DL_HYPER);

				case 3:
					return((int)Hardware.MarkerEventType.DL_NODEB);

				case 4:
					return((int)Hardware.MarkerEventType.RX_SYNC);

				case 5:
					return((int)Hardware.MarkerEventType.UL_BASIC);

				case 6:
					return((int)Hardware.MarkerEventType.UL_HYPER);

				case 7:
					return((int)Hardware.MarkerEventType.UL_NODEB);

				case 8:
					return((int)Hardware.MarkerEventType.CPRI_TIMING_MEASUREMENT_CLOCK);

				case 9:
					return((int)Hardware.MarkerEventType.CPRI_RF_PULSE_DETECT);

				default:
					throw new System.ApplicationException("Invalid marker source selection: " + index.ToString());
			}
		}

		/// <summary>
		/// Unlike the sample-width converter, an unrecognised value throws here instead of mapping
		/// to the last index.
		/// </summary>
		protected override int ConvertInternalEnumValueToPropertyEnumIndex(int value)
		{
			if(value==(int)Hardware.MarkerEventType.TX_SYNC)
				return(0);
			else if(value==(int)Hardware.MarkerEventType.DL_BASIC)
				return(1);
			else if(value==(int)Hardware.MarkerEventType.DL_HYPER)
				return(2);
			else if(value==(int)Hardware.MarkerEventType.DL_NODEB)
				return(3);
			else if(value==(int)Hardware.MarkerEventType.RX_SYNC)
				return(4);
			else if(value==(int)Hardware.MarkerEventType.UL_BASIC)
				return(5);
			else if(value==(int)Hardware.MarkerEventType.UL_HYPER)
				return(6);
			else if(value==(int)Hardware.MarkerEventType.UL_NODEB)
				return(7);
			else if(value==(int)Hardware.MarkerEventType.CPRI_TIMING_MEASUREMENT_CLOCK)
				return(8);
			else if(value==(int)Hardware.MarkerEventType.CPRI_RF_PULSE_DETECT)
				return(9);
			else
				throw new System.ApplicationException("Invalid Marker Event Type:" + value.ToString());
		}	
	}

	public class PolarityTypeConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"Positive", "Negative"};
				
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		/// <summary>
		/// Positive comes first and Negative second, matching the names.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Hardware.PolarityType[] polArr = new Hardware.PolarityType[] 
				{
					Hardware.PolarityType.Positive,
					Hardware.PolarityType.Negative
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(polArr));
		}
	}

	public class FramePackingOptionConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"Packed", "Flexible"};
				
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		/// <summary>
		/// Packed and Flexible follow the order of the names.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Downlink.FramePackingOption[] optArr = new Downlink.FramePackingOption[]
				{
					Downlink.FramePackingOption.Packed,
					Downlink.FramePackingOption.Flexible
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(optArr));
		}

	}

	public class LinkTypeConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"Active", "Passive"};

		public override string[] GetEnumItems()
		{
			return m_list;
		}

		/// <summary>
		/// Active and Passive follow the order of the names.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Link.LinkType[] linkArr = new Link.LinkType[] 
				{
					Link.LinkType.Active,
					Link.LinkType.Passive
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(linkArr));
		}

	}

	public class SetClearBitConverter : PropertyGridLibrary.EnumTypeConverter
	{
		static string[] m_list = new string[] {"Clear","Set"};
				
		public override string[] GetEnumItems()
		{
			return m_list;
		}

		/// <summary>
		/// Clear is position 0 and Set is position 1, matching the names "Clear" and "Set".
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Link.SetClearBit[] arr = new Link.SetClearBit[] 
				{
					Link.SetClearBit.Clear,
					Link.SetClearBit.Set
				};
			return (new System.ComponentModel.TypeConverter.StandardValuesCollection(arr));
		}
	}
}
