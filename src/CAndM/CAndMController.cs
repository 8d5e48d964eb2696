// The control and management (C&M) controller: the C&M settings, sends and captures.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.Downlink;
using Agilent.BasebandStudio.N5103.Uplink;

namespace Agilent.BasebandStudio.N5103.CAndM
{
	/// <summary>
	/// Sends C&amp;M to the RE and captures what the RE sends back. The C&amp;M travels in the
	/// CPRI control words, one per basic frame: 256 a hyperframe, 150 hyperframes a 10 ms UMTS
	/// frame, a word being 1, 2 or 4 bytes at 614.4, 1228.8 or 2457.6 Mbit/s. The slow C&amp;M
	/// (HDLC) link is subchannel 1 (control words 1, 65, 129 and 193 of a hyperframe), the vendor
	/// specific data subchannels 16 to 63. A .cmbin file holds whole UMTS frames of control words,
	/// each word's bytes first byte first. Sends are queued and played by the processing loop
	/// (BeginPlaybackCM/EndPlaybackCM); captures take CaptureNumberUmtsFrames UMTS frames. The line
	/// rate is the one the link has written to the hardware; the downlink and uplink are not
	/// needed, the C&amp;M having its own playback and capture memories.
	/// </summary>
	public class CAndMController : Controller
	{
		#region constants

		private const int ControlWordsPerHyperframe = 256;
		private const int ControlWordsPerUmtsFrame = ControlWordsPerHyperframe * 150;
		private const int Subchannels = 64;
		private const int HdlcSubchannel = 1;
		private const int FirstVendorSubchannel = 16;
		private const int WordsPerTextLine = 16;
		private const int MinUmtsFrames = 2;

		/// <summary>
		/// The C&amp;M bit rates, in bit/s. The first 2, 3 or 4 are valid at 614.4, 1228.8 or
		/// 2457.6 Mbit/s.
		/// </summary>
		private static readonly double[] _bitRates = { 240000, 480000, 960000, 1920000 };

		#endregion

		#region fields

		private BitRateAdjustment _bitRateAdjustment;
		private double _bitRate;
		private string _cAndMFile;
		private string _hdlcCommand;
		private string _vendorSpecificData;
		private int _startingHfn;
		private CmUplinkTriggerModeOption _captureTriggerMode;
		private string _captureTriggerPattern;
		private string _captureFilename;
		private ushort _captureNumberUmtsFrames;
		private bool _captureTxResponse;
		private uint _captureTimeout;

		private string _protocolVersion = "1";
		private double _hdlcBitRateAchieved = 0;
		private Status _achievedStatus;
		private bool _captureOnly = false;
		private bool _isProcessing = false;
		private Rate _lineRate = Rate.FourX_flexCPRI_2_7Mbps;

		private object _lock = new object();
		private Queue _pendingPlaybacks = new Queue();
		private PlaybackDelegate _playbackDelegate;
		private bool _captureArmed = false;
		private int _captureLength = 0;
		private int _captureWordSize = 1;
		private uint[] _receivedWords = new uint[0];
		private int _receivedWordSize = 1;
		private CAndMReceivedModel _receivedModel = new CAndMReceivedModel();

		private delegate void PlaybackDelegate(uint[] image);

		#endregion

		#region events

		/// <summary>
		/// Raised when a queued send has been played (or dropped when processing stopped).
		/// </summary>
		public event CAndMSendCompletedHandler OnCAndMSendCompleted;

		/// <summary>
		/// Raised when a capture has been received and ReceivedData holds it.
		/// </summary>
		public event CAndMReceiveCompletedHandler OnCAndMReceiveCompleted;

		/// <summary>
		/// Raised with true when a capture starts and with false when it ends.
		/// </summary>
		public event CAndMReceiveActiveChangedHandler CAndMReceiveActiveChanged;

		#endregion

		/// <summary>
		/// The controllers are those of RETest; the C&amp;M needs none of them beyond the line
		/// rate, which it reads from the hardware.
		/// </summary>
		public CAndMController(LinkController link, DownlinkController downlink, UplinkController uplink) : base("CAndM")
		{
			_playbackDelegate = new PlaybackDelegate(Playback);
			ResetSettings();
		}

		#region settings

		/// <summary>
		/// The C&amp;M protocol version; RETest sets it from the hardware in diagnostic mode.
		/// </summary>
		public string ProtocolVersion
		{
			get { return _protocolVersion; }
			set
			{
				_protocolVersion = value;
				ControllerModel.FireModelChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// What becomes of BitRate when the line rate changes.
		/// </summary>
		public BitRateAdjustment BitRateAdjustment
		{
			get { return _bitRateAdjustment; }
			set
			{
				_bitRateAdjustment = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The maximum HDLC bit rate offered to the RE, in bit/s: 240000 or 480000 at 614.4 Mbit/s,
		/// also 960000 at 1228.8 Mbit/s, also 1920000 at 2457.6 Mbit/s. Other values throw.
		/// </summary>
		public double BitRate
		{
			get { return _bitRate; }
			set
			{
				Rate rate = CurrentRate;
				if(!IsValidBitRate(value, rate))
				{
					throw new ArgumentException("The C&M bit rate must be " + ValidBitRatesText(rate) + " at this line rate.");
				}
				_bitRate = value;
				if(_hgController != null)
				{
					_hgController.CmHdlcRate = ToHdlcRate(_bitRate);
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The HDLC bit rate negotiated with the RE, in bit/s, as HWStatusUpdate last read it; -1
		/// when the hardware reports an invalid rate.
		/// </summary>
		public double HdlcBitRateAchieved
		{
			get { return _hdlcBitRateAchieved; }
		}

		/// <summary>
		/// The .cmbin file SendCAndMFile sends.
		/// </summary>
		public string CAndMFile
		{
			get { return _cAndMFile; }
			set
			{
				_cAndMFile = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The HDLC command SendHdlcCommand sends: 4 control words in hex. It is checked when sent,
		/// against the line rate of that time.
		/// </summary>
		public string HdlcCommand
		{
			get { return _hdlcCommand; }
			set
			{
				_hdlcCommand = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The hyperframe (0 to 149) of the UMTS frame in which SendHdlcCommand sends.
		/// </summary>
		public int StartingHfn
		{
			get { return _startingHfn; }
			set
			{
				if(value < 0 || value >= ControlWordsPerUmtsFrame / ControlWordsPerHyperframe)
				{
					throw new ArgumentException("The starting hyperframe number must be 0 to 149.");
				}
				_startingHfn = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The vendor specific data sent with the HDLC command: a multiple of 4 control words in
		/// hex, possibly none. It is checked when sent.
		/// </summary>
		public string VendorSpecificData
		{
			get { return _vendorSpecificData; }
			set
			{
				_vendorSpecificData = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// What starts a capture.
		/// </summary>
		public CmUplinkTriggerModeOption CaptureTriggerMode
		{
			get { return _captureTriggerMode; }
			set
			{
				_captureTriggerMode = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The 16-bit pattern that starts a PatternBased capture, as 16 binary digits.
		/// </summary>
		public string CaptureTriggerPattern
		{
			get { return _captureTriggerPattern; }
			set
			{
				ParsePattern(value);
				_captureTriggerPattern = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The .cmbin file every capture is saved to; none when empty.
		/// </summary>
		public string CaptureFilename
		{
			get { return _captureFilename; }
			set
			{
				_captureFilename = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The UMTS frames a capture takes: 2 to 8, 2 to 7 at 2457.6 Mbit/s. A value out of range
		/// is clamped to it.
		/// </summary>
		public ushort CaptureNumberUmtsFrames
		{
			get { return _captureNumberUmtsFrames; }
			set
			{
				_captureNumberUmtsFrames = ClampFrames(value, CurrentRate);
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// True: a capture follows every send.
		/// </summary>
		public bool CaptureTxResponse
		{
			get { return _captureTxResponse; }
			set
			{
				_captureTxResponse = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The milliseconds a capture waits for its trigger before it is cancelled.
		/// </summary>
		public uint CaptureTimeout
		{
			get { return _captureTimeout; }
			set
			{
				_captureTimeout = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// True when a capture was asked for by the Receive button; cleared once it is taken.
		/// </summary>
		public bool CaptureOnly
		{
			get { return _captureOnly; }
			set { _captureOnly = value; }
		}

		/// <summary>
		/// True while the processing loop runs; sends are only accepted then.
		/// </summary>
		public bool IsProcessing
		{
			get { return _isProcessing; }
			set { _isProcessing = value; }
		}

		#endregion

		#region send

		/// <summary>
		/// Queues CAndMFile for sending. Returns false, with a message, when no file is chosen or
		/// processing is not running. Throws when the file does not exist or is not 1 to 8 UMTS
		/// frames (7 at 2457.6 Mbit/s) of control words at the line rate.
		/// </summary>
		public bool SendCAndMFile()
		{
			if(_cAndMFile == null || _cAndMFile.Length == 0)
			{
				PostMessage("No C&M file is chosen.", MessageType.ActionIncomplete);
				return false;
			}
			if(!File.Exists(_cAndMFile))
			{
				throw new FileNotFoundException("The C&M file " + _cAndMFile + " does not exist.", _cAndMFile);
			}
			Rate rate = CurrentRate;
			int wordSize = WordSize(rate);
			int frameBytes = wordSize * ControlWordsPerUmtsFrame;
			byte[] data = File.ReadAllBytes(_cAndMFile);
			if(data.Length == 0 || data.Length % frameBytes != 0 || data.Length / frameBytes > MaxFrames(rate))
			{
				throw new ApplicationException(String.Format("The C&M file {0} holds {1} bytes; at this line rate a C&M file holds 1 to {2} UMTS frames of {3} bytes.",
					_cAndMFile, data.Length, MaxFrames(rate), frameBytes));
			}
			uint[] image = new uint[data.Length / wordSize];
			for(int i = 0; i < image.Length; i++)
			{
				uint word = 0;
				for(int b = 0; b < wordSize; b++)
				{
					word = (word << 8) | data[i * wordSize + b];
				}
				image[i] = word;
			}
			return QueuePlayback(image);
		}

		/// <summary>
		/// Queues one UMTS frame holding HdlcCommand in the HDLC subchannel and VendorSpecificData
		/// in the vendor specific subchannels of hyperframe StartingHfn. Returns false, with a
		/// message, when there is no command or processing is not running. Throws when the command
		/// is not 4 control words, or the vendor data not a multiple of 4 (at most 48 times 4), in
		/// hex at the line rate.
		/// </summary>
		public bool SendHdlcCommand()
		{
			if(_hdlcCommand == null || _hdlcCommand.Trim().Length == 0)
			{
				PostMessage("No HDLC command is entered.", MessageType.ActionIncomplete);
				return false;
			}
			int wordSize = WordSize(CurrentRate);
			uint[] command = ParseControlWords(_hdlcCommand, wordSize, "HDLC command");
			if(command.Length != 4)
			{
				throw new ArgumentException(String.Format("The HDLC command must be 4 control words, {0} hex digits at this line rate.", 8 * wordSize));
			}
			uint[] vendor = ParseControlWords(_vendorSpecificData, wordSize, "vendor specific data");
			int vendorGroups = vendor.Length / 4;
			if(vendor.Length % 4 != 0 || vendorGroups > Subchannels - FirstVendorSubchannel)
			{
				throw new ArgumentException(String.Format("The vendor specific data must be a multiple of 4 control words ({0} hex digits at this line rate), at most {1} times.",
					8 * wordSize, Subchannels - FirstVendorSubchannel));
			}
			uint[] image = new uint[ControlWordsPerUmtsFrame];
			int hyperframe = _startingHfn * ControlWordsPerHyperframe;
			for(int xs = 0; xs < 4; xs++)
			{
				image[hyperframe + xs * Subchannels + HdlcSubchannel] = command[xs];
				for(int g = 0; g < vendorGroups; g++)
				{
					image[hyperframe + xs * Subchannels + FirstVendorSubchannel + g] = vendor[4 * g + xs];
				}
			}
			return QueuePlayback(image);
		}

		/// <summary>
		/// Starts the oldest queued send; null when none is queued.
		/// </summary>
		public IAsyncResult BeginPlaybackCM()
		{
			uint[] image = null;
			lock(_lock)
			{
				if(_pendingPlaybacks.Count > 0)
				{
					image = (uint[])_pendingPlaybacks.Dequeue();
				}
			}
			if(image == null)
			{
				return null;
			}
			return _playbackDelegate.BeginInvoke(image, null, null);
		}

		/// <summary>
		/// Ends a completed send and raises OnCAndMSendCompleted. With CaptureTxResponse it arms
		/// the capture of the response, which CaptureCAndM takes.
		/// </summary>
		public void EndPlaybackCM(IAsyncResult result)
		{
			_playbackDelegate.EndInvoke(result);
			RaiseSendCompleted();
			if(_captureTxResponse)
			{
				AllocateBufferIn();
			}
		}

		private bool QueuePlayback(uint[] image)
		{
			if(!_isProcessing)
			{
				PostMessage("C&M is only sent while running.", MessageType.ActionIncomplete);
				return false;
			}
			lock(_lock)
			{
				_pendingPlaybacks.Enqueue(image);
			}
			return true;
		}

		private void Playback(uint[] image)
		{
			_hgController.WriteMemory(HgController.CmPlaybackMemory, 0, image);
			_hgController.CmPlaybackLength = image.Length;
			_hgController.CmPlaybackStart();
			while(_hgController.CmPlaybackBusy)
			{
				Thread.Sleep(1);
			}
		}

		#endregion

		#region receive

		/// <summary>
		/// Arms a capture of CaptureNumberUmtsFrames UMTS frames at the line rate; CaptureCAndM takes it.
		/// </summary>
		public void AllocateBufferIn()
		{
			int wordSize = WordSize(CurrentRate);
			lock(_lock)
			{
				_captureLength = _captureNumberUmtsFrames * ControlWordsPerUmtsFrame;
				_captureWordSize = wordSize;
				_captureArmed = true;
			}
		}

		/// <summary>
		/// Takes the armed capture, if any, and clears CaptureOnly.
		/// </summary>
		public void CaptureCAndM()
		{
			lock(_lock)
			{
				if(!_captureArmed)
				{
					return;
				}
				_captureArmed = false;
			}
			Capture();
			_captureOnly = false;
		}

		/// <summary>
		/// Captures at once, outside the processing loop.
		/// </summary>
		public void ReceiveCAndM()
		{
			AllocateBufferIn();
			CaptureCAndM();
		}

		/// <summary>
		/// Waits CaptureTimeout ms at most for the trigger (cancelling the capture, with a message,
		/// when it does not come), then reads the capture into ReceivedData and raises
		/// OnCAndMReceiveCompleted; CAndMReceiveActiveChanged is raised around it.
		/// </summary>
		private void Capture()
		{
			RaiseReceiveActiveChanged(true);
			try
			{
				_hgController.CmCaptureLength = _captureLength;
				_hgController.CmCapturePatternTrigger = _captureTriggerMode == CmUplinkTriggerModeOption.PatternBased;
				_hgController.CmCaptureTriggerPattern = ParsePattern(_captureTriggerPattern);
				_hgController.CmCaptureStart();
				DateTime deadline = DateTime.Now.AddMilliseconds(_captureTimeout);
				while(_hgController.CmCaptureWaitingForTrigger)
				{
					if(DateTime.Now >= deadline)
					{
						_hgController.CmCaptureAbort();
						PostMessage("C&M capture cancelled: no trigger within " + _captureTimeout + " ms.", MessageType.ActionIncomplete);
						return;
					}
					Thread.Sleep(1);
				}
				while(_hgController.CmCaptureBusy)
				{
					Thread.Sleep(1);
				}
				uint[] words = _hgController.ReadMemory(HgController.CmCaptureMemory, 0, _captureLength);
				lock(_lock)
				{
					_receivedWords = words;
					_receivedWordSize = _captureWordSize;
				}
				_receivedModel.SetReceivedData(ToTextLines(words, _captureWordSize));
				RaiseReceiveCompleted();
			}
			finally
			{
				RaiseReceiveActiveChanged(false);
			}
		}

		/// <summary>
		/// The model of the last capture.
		/// </summary>
		public CAndMReceivedModel GetCAndMReceivedModel()
		{
			return _receivedModel;
		}

		/// <summary>
		/// Writes the last capture as the text lines of ReceivedData.
		/// </summary>
		public void SaveTxtDataToFile(string fileName)
		{
			StreamWriter writer = new StreamWriter(fileName, false);
			try
			{
				foreach(string line in _receivedModel.ReceivedData)
				{
					writer.WriteLine(line);
				}
			}
			finally
			{
				writer.Close();
			}
		}

		/// <summary>
		/// Writes the last capture as a .cmbin file.
		/// </summary>
		public void SaveBinDataToFile(string fileName)
		{
			uint[] words;
			int wordSize;
			lock(_lock)
			{
				words = _receivedWords;
				wordSize = _receivedWordSize;
			}
			byte[] data = new byte[words.Length * wordSize];
			for(int i = 0; i < words.Length; i++)
			{
				for(int b = 0; b < wordSize; b++)
				{
					data[i * wordSize + b] = (byte)(words[i] >> (8 * (wordSize - 1 - b)));
				}
			}
			FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			try
			{
				stream.Write(data, 0, data.Length);
			}
			finally
			{
				stream.Close();
			}
		}

		#endregion

		#region status and processing

		/// <summary>
		/// Reads the HDLC bit rate achieved and tells the views when it has changed.
		/// </summary>
		public void HWStatusUpdate()
		{
			if(_hgController == null)
			{
				return;
			}
			double achieved = ToBitsPerSecond(_hgController.CmHdlcRateAchieved);
			if(achieved != _hdlcBitRateAchieved)
			{
				_hdlcBitRateAchieved = achieved;
				UpdateStatus(_achievedStatus, achieved.ToString());
				ControllerModel.FireModelChanged(this, new CAndMEventArgs(CAndMParam.Achieved));
			}
		}

		/// <summary>
		/// When processing stops: drops the sends not yet played (raising OnCAndMSendCompleted, so
		/// that they can be sent again) and the armed capture.
		/// </summary>
		public void CleanUp()
		{
			int dropped;
			lock(_lock)
			{
				dropped = _pendingPlaybacks.Count;
				_pendingPlaybacks.Clear();
				_captureArmed = false;
			}
			_captureOnly = false;
			if(dropped > 0)
			{
				PostMessage("C&M send cancelled: processing stopped.", MessageType.ActionIncomplete);
				RaiseSendCompleted();
			}
		}

		#endregion

		#region Controller

		/// <summary>
		/// The HDLC bit rate achieved, as the hardware status reads last found it.
		/// </summary>
		protected override void AddStatusItems(StatusMonitorModel model)
		{
			_achievedStatus = model.AddStatus("HDLC Bit Rate Achieved", "C&M", "The HDLC bit rate negotiated with the RE, in bit/s.", _hdlcBitRateAchieved.ToString());
		}

		/// <summary>
		/// Follows the line rate (see BitRateAdjustment; the frames are clamped to the rate's
		/// maximum) and writes the bit rate to the hardware. RETest calls it after every line rate
		/// change.
		/// </summary>
		public override void PostLoad()
		{
			FollowLineRate();
			if(_hgController != null)
			{
				_hgController.CmHdlcRate = ToHdlcRate(_bitRate);
			}
		}

		protected override void ExportSettings(XmlWriter w)
		{
			w.WriteElementString("BitRateAdjustment", _bitRateAdjustment.ToString());
			w.WriteElementString("BitRate", _bitRate.ToString("R", CultureInfo.InvariantCulture));
			w.WriteElementString("CAndMFile", _cAndMFile);
			w.WriteElementString("HdlcCommand", _hdlcCommand);
			w.WriteElementString("VendorSpecificData", _vendorSpecificData);
			w.WriteElementString("StartingHfn", _startingHfn.ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("CaptureTriggerMode", _captureTriggerMode.ToString());
			w.WriteElementString("CaptureTriggerPattern", _captureTriggerPattern);
			w.WriteElementString("CaptureFilename", _captureFilename);
			w.WriteElementString("CaptureNumberUmtsFrames", _captureNumberUmtsFrames.ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("CaptureTxResponse", _captureTxResponse.ToString());
			w.WriteElementString("CaptureTimeout", _captureTimeout.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Reads what ExportSettings wrote; PostLoad then makes the bit rate and frames valid at
		/// the line rate.
		/// </summary>
		protected override void ImportSettings(XmlReader r)
		{
			_bitRateAdjustment = (BitRateAdjustment)Enum.Parse(typeof(BitRateAdjustment), r.ReadElementString("BitRateAdjustment"));
			_bitRate = Double.Parse(r.ReadElementString("BitRate"), CultureInfo.InvariantCulture);
			_cAndMFile = r.ReadElementString("CAndMFile");
			_hdlcCommand = r.ReadElementString("HdlcCommand");
			_vendorSpecificData = r.ReadElementString("VendorSpecificData");
			_startingHfn = Int32.Parse(r.ReadElementString("StartingHfn"), CultureInfo.InvariantCulture);
			_captureTriggerMode = (CmUplinkTriggerModeOption)Enum.Parse(typeof(CmUplinkTriggerModeOption), r.ReadElementString("CaptureTriggerMode"));
			_captureTriggerPattern = r.ReadElementString("CaptureTriggerPattern");
			_captureFilename = r.ReadElementString("CaptureFilename");
			_captureNumberUmtsFrames = UInt16.Parse(r.ReadElementString("CaptureNumberUmtsFrames"), CultureInfo.InvariantCulture);
			_captureTxResponse = Boolean.Parse(r.ReadElementString("CaptureTxResponse"));
			_captureTimeout = UInt32.Parse(r.ReadElementString("CaptureTimeout"), CultureInfo.InvariantCulture);
		}

		protected override void ResetSettings()
		{
			Rate rate = CurrentRate;
			_bitRateAdjustment = BitRateAdjustment.Auto;
			_bitRate = HighestBitRate(rate);
			_cAndMFile = "";
			_hdlcCommand = "";
			_vendorSpecificData = "";
			_startingHfn = 0;
			_captureTriggerMode = CmUplinkTriggerModeOption.Immediate;
			_captureTriggerPattern = "0111111001111110";
			_captureFilename = "";
			_captureNumberUmtsFrames = MinUmtsFrames;
			_captureTxResponse = true;
			_captureTimeout = 1000;
		}

		#endregion

		#region line rate

		/// <summary>
		/// The line rate the link has written to the hardware; without hardware, the last one seen.
		/// </summary>
		private Rate CurrentRate
		{
			get
			{
				if(_hgController != null)
				{
					return _hgController.LineRate;
				}
				return _lineRate;
			}
		}

		/// <summary>
		/// On a line rate change, Auto takes the highest bit rate valid at the new rate; Manual
		/// keeps the bit rate while it is valid, else takes the highest valid one. The frames are
		/// clamped to the new rate's range.
		/// </summary>
		private void FollowLineRate()
		{
			Rate rate = CurrentRate;
			bool rateChanged = rate != _lineRate;
			_lineRate = rate;
			bool adjusted = false;
			if((rateChanged && _bitRateAdjustment == BitRateAdjustment.Auto) || !IsValidBitRate(_bitRate, rate))
			{
				adjusted = _bitRate != HighestBitRate(rate);
				_bitRate = HighestBitRate(rate);
			}
			ushort frames = ClampFrames(_captureNumberUmtsFrames, rate);
			if(frames != _captureNumberUmtsFrames)
			{
				_captureNumberUmtsFrames = frames;
				adjusted = true;
			}
			if(adjusted)
			{
				ControllerModel.FireModelChanged(this, EventArgs.Empty);
			}
		}

		private static int WordSize(Rate rate)
		{
			return 1 << (int)rate;
		}

		private static int MaxFrames(Rate rate)
		{
			if(rate == Rate.SixteenX_6_144Mbps)
			{
				return 7;
			}
			return 8;
		}

		private static ushort ClampFrames(ushort frames, Rate rate)
		{
			if(frames < MinUmtsFrames)
			{
				return MinUmtsFrames;
			}
			if(frames > MaxFrames(rate))
			{
				return (ushort)MaxFrames(rate);
			}
			return frames;
		}

		private static int ValidBitRateCount(Rate rate)
		{
			return 2 + (int)rate;
		}

		private static double HighestBitRate(Rate rate)
		{
			return _bitRates[ValidBitRateCount(rate) - 1];
		}

		private static bool IsValidBitRate(double bitRate, Rate rate)
		{
			for(int i = 0; i < ValidBitRateCount(rate); i++)
			{
				if(_bitRates[i] == bitRate)
				{
					return true;
				}
			}
			return false;
		}

		private static string ValidBitRatesText(Rate rate)
		{
			StringBuilder text = new StringBuilder();
			for(int i = 0; i < ValidBitRateCount(rate); i++)
			{
				if(i > 0)
				{
					text.Append(i == ValidBitRateCount(rate) - 1 ? " or " : ", ");
				}
				text.Append(_bitRates[i] / 1000);
				text.Append(" kbit/s");
			}
			return text.ToString();
		}

		#endregion

		#region conversions

		private static HdlcRate ToHdlcRate(double bitRate)
		{
			if(bitRate == 240000)
			{
				return HdlcRate._240k;
			}
			if(bitRate == 480000)
			{
				return HdlcRate._480k;
			}
			if(bitRate == 960000)
			{
				return HdlcRate._960k;
			}
			if(bitRate == 1920000)
			{
				return HdlcRate._1920k;
			}
			return HdlcRate._error;
		}

		private static double ToBitsPerSecond(HdlcRate rate)
		{
			switch(rate)
			{
				case HdlcRate._zero:
					return 0;
				case HdlcRate._240k:
					return 240000;
				case HdlcRate._480k:
					return 480000;
				case HdlcRate._960k:
					return 960000;
				case HdlcRate._1920k:
					return 1920000;
				case HdlcRate._3840k:
					return 3840000;
				default:
					return -1;
			}
		}

		/// <summary>
		/// The control words of a hex text (white space ignored) of wordSize bytes each.
		/// </summary>
		private static uint[] ParseControlWords(string text, int wordSize, string what)
		{
			StringBuilder digits = new StringBuilder();
			if(text != null)
			{
				foreach(char c in text)
				{
					if(Char.IsWhiteSpace(c))
					{
						continue;
					}
					if(!Uri.IsHexDigit(c))
					{
						throw new ArgumentException("The " + what + " must be in hex.");
					}
					digits.Append(c);
				}
			}
			int digitsPerWord = 2 * wordSize;
			if(digits.Length % digitsPerWord != 0)
			{
				throw new ArgumentException(String.Format("The {0} must be whole control words of {1} hex digits at this line rate.", what, digitsPerWord));
			}
			uint[] words = new uint[digits.Length / digitsPerWord];
			for(int i = 0; i < words.Length; i++)
			{
				words[i] = UInt32.Parse(digits.ToString(i * digitsPerWord, digitsPerWord), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
			}
			return words;
		}

		/// <summary>
		/// The 16 binary digits of a trigger pattern as a number; throws on anything else.
		/// </summary>
		private static ushort ParsePattern(string pattern)
		{
			if(pattern == null || pattern.Length != 16 || pattern.Trim('0', '1').Length != 0)
			{
				throw new ArgumentException("The trigger pattern must be 16 binary digits (0 or 1).");
			}
			return Convert.ToUInt16(pattern, 2);
		}

		private static string[] ToTextLines(uint[] words, int wordSize)
		{
			string format = "X" + (2 * wordSize).ToString(CultureInfo.InvariantCulture);
			string[] lines = new string[(words.Length + WordsPerTextLine - 1) / WordsPerTextLine];
			for(int l = 0; l < lines.Length; l++)
			{
				int first = l * WordsPerTextLine;
				StringBuilder line = new StringBuilder();
				line.AppendFormat(CultureInfo.InvariantCulture, "Frame {0} HFN {1:D3} CW {2:D3}:",
					first / ControlWordsPerUmtsFrame, (first % ControlWordsPerUmtsFrame) / ControlWordsPerHyperframe, first % ControlWordsPerHyperframe);
				for(int i = first; i < first + WordsPerTextLine && i < words.Length; i++)
				{
					line.Append(' ');
					line.Append(words[i].ToString(format, CultureInfo.InvariantCulture));
				}
				lines[l] = line.ToString();
			}
			return lines;
		}

		#endregion

		#region raising events

		/// <summary>
		/// Calls a handler whose target is a control on the control's thread; false when the
		/// handler is to be called here.
		/// </summary>
		private static bool InvokeOnOwnThread(Delegate handler, object[] args)
		{
			Control control = handler.Target as Control;
			if(control != null && control.InvokeRequired)
			{
				control.BeginInvoke(handler, args);
				return true;
			}
			return false;
		}

		private void RaiseSendCompleted()
		{
			CAndMSendCompletedHandler handlers = OnCAndMSendCompleted;
			if(handlers == null)
			{
				return;
			}
			foreach(CAndMSendCompletedHandler h in handlers.GetInvocationList())
			{
				if(!InvokeOnOwnThread(h, new object[] {this, EventArgs.Empty}))
				{
					h(this, EventArgs.Empty);
				}
			}
		}

		private void RaiseReceiveCompleted()
		{
			CAndMReceiveCompletedHandler handlers = OnCAndMReceiveCompleted;
			if(handlers == null)
			{
				return;
			}
			foreach(CAndMReceiveCompletedHandler h in handlers.GetInvocationList())
			{
				if(!InvokeOnOwnThread(h, new object[] {this, EventArgs.Empty}))
				{
					h(this, EventArgs.Empty);
				}
			}
		}

		private void RaiseReceiveActiveChanged(bool active)
		{
			CAndMReceiveActiveChangedHandler handlers = CAndMReceiveActiveChanged;
			if(handlers == null)
			{
				return;
			}
			CAndMReceiveActiveChangedEventArgs e = new CAndMReceiveActiveChangedEventArgs(active);
			foreach(CAndMReceiveActiveChangedHandler h in handlers.GetInvocationList())
			{
				if(!InvokeOnOwnThread(h, new object[] {this, e}))
				{
					h(this, e);
				}
			}
		}

		#endregion
	}
}
