// The downlink controller: the antenna carriers, their packing and the playback of their image.
using System;
using System.Windows.Forms;
using System.Xml;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.FrameBuilder;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Link;

namespace Agilent.BasebandStudio.N5103.Downlink
{
	/// <summary>
	/// Raised after the W/B addresses of the carriers were recalculated.
	/// </summary>
	public delegate void WBChangedHandler(object sender, EventArgs e);

	/// <summary>
	/// Holds FrameBuilder.MAX_NUM_CARRIERS antenna carriers. Start builds the image of the
	/// enabled carriers' waveforms and downloads it to the playback memory, which then plays
	/// it repeatedly into the IQ data of the CPRI downlink; Stop ends the playback. The line
	/// rate is the one the link writes to the hardware.
	/// </summary>
	public class DownlinkController : Controller
	{
		#region Private attributes

		private const int MinSampleWidth = 8;
		private const int MaxSampleWidth = 20;
		private const int DefaultSampleWidth = 8;
		/// <summary>The 32-bit words written to the playback memory at a time.</summary>
		private const int DownloadBlockWords = 65536;

		private bool _operatingState = false;
		private int _outputSampleWidth = DefaultSampleWidth;
		private FramePackingOption _framePacking = FramePackingOption.Packed;
		private bool _normalize = false;
		private ACData[] _carriers;
		private volatile bool _stopDramDownload = false;

		#endregion

		/// <summary>
		/// Raised after W/B were recalculated for packed framing.
		/// </summary>
		public event WBChangedHandler OnWBChanged;

		/// <summary>
		/// A downlink on the link; the link sets the line rate the frames are built for.
		/// </summary>
		public DownlinkController(LinkController linkController) : base("Downlink")
		{
			_carriers = new ACData[FrameBuilder.FrameBuilder.MAX_NUM_CARRIERS];
			for(int i = 0; i < _carriers.Length; i++)
			{
				_carriers[i] = new ACData(this, i);
			}
			ResetSettings();
		}

		#region Settings

		/// <summary>
		/// True when the downlink plays while running.
		/// </summary>
		public bool OperatingState
		{
			get { return _operatingState; }
			set
			{
				_operatingState = value;
				Changed(new DownlinkEventArgs());
			}
		}

		/// <summary>
		/// The bits of an I or a Q sample in the CPRI output, 8 to 20.
		/// </summary>
		public int OutputSampleWidth
		{
			get { return _outputSampleWidth; }
			set
			{
				if(value < MinSampleWidth || value > MaxSampleWidth)
				{
					throw new ArgumentOutOfRangeException("OutputSampleWidth", value,
						"The IQ sample width must be " + MinSampleWidth + " to " + MaxSampleWidth + " bits.");
				}
				_outputSampleWidth = value;
				RecalculateAddresses();
				Changed(new DownlinkEventArgs());
			}
		}

		/// <summary>
		/// How the AxC containers are placed in the basic frames: packed in AxC order, or at each
		/// carrier's W/B.
		/// </summary>
		public FramePackingOption FramePacking
		{
			get { return _framePacking; }
			set
			{
				_framePacking = value;
				RecalculateAddresses();
				Changed(new DownlinkEventArgs());
			}
		}

		/// <summary>
		/// True when each enabled waveform is brought to full scale before its power scaling.
		/// </summary>
		public bool Normalize
		{
			get { return _normalize; }
			set
			{
				_normalize = value;
				Changed(new DownlinkEventArgs());
			}
		}

		/// <summary>
		/// How many carriers fit in a basic frame at the sample width and line rate.
		/// </summary>
		public int NumberOfCarriersAllowed
		{
			get { return FrameBuilder.FrameBuilder.GetNumberOfCarriersAllowed(LineRate, _outputSampleWidth); }
		}

		/// <summary>
		/// How many carriers are enabled.
		/// </summary>
		public int NumberOfCarriersEnabled
		{
			get
			{
				int count = 0;
				foreach(ACData carrier in _carriers)
				{
					if(carrier.IsEnabled)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// The carrier of AxC number carrierIndex, 0 to FrameBuilder.MAX_NUM_CARRIERS - 1.
		/// </summary>
		public ACData GetCarrier(int carrierIndex)
		{
			return _carriers[carrierIndex];
		}

		#endregion

		#region Playback

		/// <summary>
		/// When the operating state is on, builds the image of the enabled carriers and downloads
		/// it to the playback memory, then starts the playback. A carrier that does not fit or has
		/// no usable waveform throws before the hardware is touched. StopDramDownload(true) ends
		/// the download early, and then nothing plays.
		/// </summary>
		public void Start()
		{
			if(!_operatingState)
			{
				return;
			}
			FrameBuilder.FrameBuilder builder = new FrameBuilder.FrameBuilder(LineRate, _outputSampleWidth);
			foreach(ACData carrier in _carriers)
			{
				if(carrier.IsEnabled)
				{
					builder.AddCarrier(carrier.CarrierID, carrier.WaveformData, carrier.WAddress, carrier.BAddress,
						carrier.PowerScaling, _normalize, carrier.AlignOption);
				}
			}
			uint[] image = builder.BuildImage();

			_hgController.DownlinkPlaybackEnable = false;
			for(int offset = 0; offset < image.Length; offset += DownloadBlockWords)
			{
				if(_stopDramDownload)
				{
					return;
				}
				uint[] block = new uint[Math.Min(DownloadBlockWords, image.Length - offset)];
				Array.Copy(image, offset, block, 0, block.Length);
				_hgController.WriteMemory(HgController.DownlinkMemory, offset, block);
			}
			_hgController.DownlinkPlaybackLength = (uint)image.Length;
			_hgController.DownlinkPlaybackEnable = true;
		}

		/// <summary>
		/// Ends the playback, and lets the next Start download again.
		/// </summary>
		public void Stop()
		{
			if(_hgController != null)
			{
				_hgController.DownlinkPlaybackEnable = false;
			}
			_stopDramDownload = false;
		}

		/// <summary>
		/// With true, a download in progress stops at its next block and Start returns without
		/// playing; Stop clears it.
		/// </summary>
		public void StopDramDownload(bool stop)
		{
			_stopDramDownload = stop;
		}

		#endregion

		#region Controller

		/// <summary>
		/// The settings are used when the image is built; the line rate may have changed, so the
		/// packed addresses and the number of carriers allowed are brought up to date.
		/// </summary>
		public override void PostLoad()
		{
			RecalculateAddresses();
			ControllerModel.FireModelChanged(this, new DownlinkEventArgs());
		}

		protected override void ExportSettings(XmlWriter w)
		{
			w.WriteElementString("OperatingState", XmlConvert.ToString(_operatingState));
			w.WriteElementString("OutputSampleWidth", XmlConvert.ToString(_outputSampleWidth));
			w.WriteElementString("FramePacking", _framePacking.ToString());
			w.WriteElementString("Normalize", XmlConvert.ToString(_normalize));
			foreach(ACData carrier in _carriers)
			{
				w.WriteStartElement("Carrier");
				w.WriteElementString("Enabled", XmlConvert.ToString(carrier.IsEnabled));
				string type = "None";
				string fileName = "";
				if(carrier.WaveformData != null)
				{
					type = carrier.WaveformData is BinWaveform ? "BIN" : "WCDMA";
					fileName = carrier.WaveformData.FileName;
				}
				w.WriteElementString("WaveformType", type);
				w.WriteElementString("WaveformFile", fileName);
				w.WriteElementString("WAddress", XmlConvert.ToString(carrier.WAddress));
				w.WriteElementString("BAddress", XmlConvert.ToString(carrier.BAddress));
				w.WriteElementString("PowerScaling", XmlConvert.ToString(carrier.PowerScaling));
				w.WriteElementString("AlignOption", carrier.AlignOption.ToString());
				w.WriteEndElement();
			}
		}

		protected override void ImportSettings(XmlReader r)
		{
			_operatingState = XmlConvert.ToBoolean(r.ReadElementString("OperatingState"));
			_outputSampleWidth = XmlConvert.ToInt32(r.ReadElementString("OutputSampleWidth"));
			_framePacking = (FramePackingOption)Enum.Parse(typeof(FramePackingOption), r.ReadElementString("FramePacking"));
			_normalize = XmlConvert.ToBoolean(r.ReadElementString("Normalize"));
			foreach(ACData carrier in _carriers)
			{
				r.ReadStartElement("Carrier");
				bool isEnabled = XmlConvert.ToBoolean(r.ReadElementString("Enabled"));
				string type = r.ReadElementString("WaveformType");
				string fileName = r.ReadElementString("WaveformFile");
				Waveform waveform = null;
				if(type == "BIN")
				{
					waveform = new BinWaveform(fileName);
				}
				else if(type == "WCDMA")
				{
					waveform = new WcdmaWaveform(fileName);
				}
				int wAddress = XmlConvert.ToInt32(r.ReadElementString("WAddress"));
				int bAddress = XmlConvert.ToInt32(r.ReadElementString("BAddress"));
				double powerScaling = XmlConvert.ToDouble(r.ReadElementString("PowerScaling"));
				AlignOption alignOption = (AlignOption)Enum.Parse(typeof(AlignOption), r.ReadElementString("AlignOption"));
				carrier.Load(isEnabled, waveform, wAddress, bAddress, powerScaling, alignOption);
				r.ReadEndElement();
			}
		}

		/// <summary>
		/// Downlink off, 8-bit samples, packed framing, no normalisation, and every carrier
		/// disabled, without waveform, at 0 dB, left aligned.
		/// </summary>
		protected override void ResetSettings()
		{
			_operatingState = false;
			_outputSampleWidth = DefaultSampleWidth;
			_framePacking = FramePackingOption.Packed;
			_normalize = false;
			foreach(ACData carrier in _carriers)
			{
				carrier.Load(false, null, 1, 0, 0.0, AlignOption.Left);
			}
			RecalculateAddresses();
		}

		#endregion

		#region Carrier support

		/// <summary>
		/// The line rate the link set, or the lowest one while there is no hardware.
		/// </summary>
		private Rate LineRate
		{
			get
			{
				if(_hgController == null)
				{
					return Rate.FourX_flexCPRI_2_7Mbps;
				}
				return _hgController.LineRate;
			}
		}

		/// <summary>
		/// The word length in bits at the line rate.
		/// </summary>
		internal int WordLength
		{
			get { return FrameBuilder.FrameBuilder.GetWordLength(LineRate); }
		}

		/// <summary>
		/// A carrier changed: the downlink is dirty and its views are told.
		/// </summary>
		internal void CarrierChanged()
		{
			Changed(new DownlinkEventArgs());
		}

		/// <summary>
		/// With packed framing, places every carrier's container after the previous one and
		/// raises OnWBChanged. A carrier past the allowed number gets an address beyond the IQ
		/// data, which Start refuses if it is enabled.
		/// </summary>
		private void RecalculateAddresses()
		{
			if(_framePacking != FramePackingOption.Packed)
			{
				return;
			}
			foreach(ACData carrier in _carriers)
			{
				int wAddress;
				int bAddress;
				FrameBuilder.FrameBuilder.GetPackedAddress(LineRate, _outputSampleWidth, carrier.CarrierID, out wAddress, out bAddress);
				carrier.SetAddress(wAddress, bAddress);
			}
			WBChangedHandler handler = OnWBChanged;
			if(handler == null)
			{
				return;
			}
			// Like the model's events: a handler of a control whose window lives on another
			// thread is called on that thread.
			foreach(WBChangedHandler h in handler.GetInvocationList())
			{
				Control control = h.Target as Control;
				if(control != null && control.InvokeRequired)
				{
					control.BeginInvoke(h, new object[] {this, EventArgs.Empty});
				}
				else
				{
					h(this, EventArgs.Empty);
				}
			}
		}

		#endregion
	}
}
