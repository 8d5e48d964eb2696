// The uplink controller: the AxC capture settings, the capture to PC RAM and its destinations (disk file, VSA, BER, generator copy).
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Agilent.BasebandStudio.N5103.BER;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Downlink;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103.Uplink
{
	/// <summary>
	/// Captures one antenna carrier (AxC) of the received CPRI data. The capture memory holds the
	/// received basic frames as the playback memory holds the sent ones: 16 CPRI words of the
	/// line rate's word length to a frame (word 0 the control word, words 1 to 15 the IQ data),
	/// bit address W * word length + B of a frame being bit (address mod 32) of 32-bit memory word
	/// address / 32 from the frame's start. The AxC container is taken out of each basic frame at
	/// the start position: OverSamplingRatio samples one after the other, each of SampleWidth I
	/// and Q bits interleaved from the least significant (I0 Q0 I1 Q1 ...). The captured samples
	/// are kept in PC RAM and, for the FILE destination, then written to FileName. The controller owns the BerController, the BER
	/// destination, and passes the models, the hardware and the settings on to it.
	/// </summary>
	public class UplinkController : Controller
	{
		#region fields

		/// <summary>Basic frames read in one capture read at most.</summary>
		private const int MaxFramesPerRead = 4096;

		private bool _operatingState = false;
		private int _antennaCarrierID = 0;
		private SampleWidth _sampleWidth = SampleWidth.WIDTH_33;
		private OverSamplingRatio _overSamplingRatio = OverSamplingRatio.OSR_2;
		private FramePackingOption _framePacking = FramePackingOption.Packed;
		private int _wordAddress = 1;
		private int _bitAddress = 0;
		private DestinationTypeEnum _destinationType = DestinationTypeEnum.FILE;
		private string _fileName = "";
		private long _numberOfSamples = 76800;

		private bool _allowBer = true;
		private bool _isProcessing = false;
		private bool _started = false;
		private volatile bool _cmReceiveActive = false;

		private BerController _berController;
		private RamCaptureDestination _ramDestination;
		private GeneratorCopyDestination _generatorCopyDestination;

		private delegate uint[] CaptureReader(int offset, int count);
		private CaptureReader _captureReader;
		private object _captureLock = new object();
		private int _generation = 0;
		private short[] _samples = null;
		private long _bufferSamples = 0;
		private long _storedSamples = 0;
		private int _readPosition = 0;
		private int _captureSampleWidth;
		private int _captureOsr;
		private int _captureFrameWords;
		private int _captureStartBit;

		private volatile bool _saving = false;
		private Thread _saveThread = null;
		private short[] _saveSamples;
		private long _saveCount;
		private string _saveFileName;

		/// <summary>
		/// One capture read: where it starts in the capture memory, and whether it was cancelled.
		/// </summary>
		private class CaptureRead
		{
			public int Offset;
			public int Generation;
			public bool Cancelled = false;

			public CaptureRead(int offset, int generation)
			{
				Offset = offset;
				Generation = generation;
			}
		}

		#endregion

		/// <summary>
		/// Raised when a capture has completed: for the disk file once it is written, for the VSA
		/// once the PC RAM buffer is full.
		/// </summary>
		public event UplinkCaptureCompleteHandler OnULCaptureCompleteEvent;

		/// <summary>
		/// The uplink controller and the BER controller it owns.
		/// </summary>
		public UplinkController() : base("Uplink")
		{
			_berController = new BerController();
			_ramDestination = new RamCaptureDestination(this);
			_generatorCopyDestination = new GeneratorCopyDestination(this);
			_captureReader = new CaptureReader(ReadCapture);
		}

		/// <summary>
		/// The hardware, for the destinations.
		/// </summary>
		internal HgController Hardware
		{
			get { return _hgController; }
		}

		#region settings

		/// <summary>
		/// Whether uplink runs when the run button is pressed. It turns off by itself once a
		/// capture has been written to the disk file.
		/// </summary>
		public bool OperatingState
		{
			get { return _operatingState; }
			set
			{
				_operatingState = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The AxC captured, 0 to floor(word length * 7.5 / (sample width * oversampling ratio)) - 1
		/// at the line rate of the hardware.
		/// </summary>
		public int AntennaCarrierID
		{
			get { return _antennaCarrierID; }
			set
			{
				int max = MaxAntennaCarrierID(_sampleWidth, _overSamplingRatio);
				if(value < 0 || value > max)
				{
					throw new ArgumentOutOfRangeException("AntennaCarrierID", value,
						"The AxC must be 0 to " + max + " at this link rate, sample width and oversampling ratio.");
				}
				_antennaCarrierID = value;
				WriteSettings();
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Bits of an I or a Q sample in the received CPRI data.
		/// </summary>
		public SampleWidth SampleWidth
		{
			get { return _sampleWidth; }
			set
			{
				_sampleWidth = value;
				WriteSettings();
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Samples per chip, 2 or 4.
		/// </summary>
		public OverSamplingRatio OverSamplingRatio
		{
			get { return _overSamplingRatio; }
			set
			{
				_overSamplingRatio = value;
				WriteSettings();
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Packed: the start position follows from the AxC. Flexible: WordAddress and BitAddress
		/// give it.
		/// </summary>
		public FramePackingOption FramePacking
		{
			get { return _framePacking; }
			set
			{
				_framePacking = value;
				WriteSettings();
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The W word address of the AxC container, 1 to 15.
		/// </summary>
		public int WordAddress
		{
			get { return _wordAddress; }
			set
			{
				if(value < 1 || value > FrameBuilder.FrameBuilder.WORDS_PER_BASIC_FRAME - 1)
				{
					throw new ArgumentOutOfRangeException("WordAddress", value, "The word address must be 1 to 15.");
				}
				_wordAddress = value;
				WriteSettings();
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The B bit address of the AxC container; an even number.
		/// </summary>
		public int BitAddress
		{
			get { return _bitAddress; }
			set
			{
				if(value < 0 || value % 2 != 0)
				{
					throw new ArgumentOutOfRangeException("BitAddress", value, "The bit address must be an even number.");
				}
				_bitAddress = value;
				WriteSettings();
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Where captured data goes. BER is refused while BER is not allowed. Changed while a
		/// capture runs, the old destination stops and the new one starts.
		/// </summary>
		public DestinationTypeEnum DestinationType
		{
			get { return _destinationType; }
			set
			{
				if(value == DestinationTypeEnum.BER && !_allowBer)
				{
					throw new InvalidOperationException("BER is not available: there is no license for the BER option (145) on this instrument.");
				}
				IUplinkDestination old = GetCurrentDestination();
				bool switchOver = _isProcessing && _hgController != null && value != _destinationType && _hgController.UplinkCaptureLoading;
				if(switchOver)
				{
					old.IntermediateStop();
				}
				_destinationType = value;
				if(switchOver)
				{
					ResetSwCaptureBuffer();
					GetCurrentDestination().IntermediateStart();
					_hgController.EnableCaptureSource = GetCurrentDestination().ReadyForData;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The disk file a FILE capture is written to.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
			set
			{
				_fileName = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The samples a capture to PC RAM takes, 1 or more.
		/// </summary>
		public long NumberOfSamples
		{
			get { return _numberOfSamples; }
			set
			{
				if(value < 1 || value > int.MaxValue / 2)
				{
					throw new ArgumentOutOfRangeException("NumberOfSamples", value, "The number of samples must be 1 to " + (int.MaxValue / 2) + ".");
				}
				_numberOfSamples = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The licence gate of the BER destination. Disallowed while BER is the destination, the
		/// destination falls back to FILE.
		/// </summary>
		public void AllowBer(bool allow)
		{
			_allowBer = allow;
			if(!allow && _destinationType == DestinationTypeEnum.BER)
			{
				_destinationType = DestinationTypeEnum.FILE;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Set while the processing loop runs.
		/// </summary>
		public bool IsProcessing
		{
			set { _isProcessing = value; }
		}

		#endregion

		#region destinations

		/// <summary>
		/// The BER controller, the BER destination.
		/// </summary>
		public BerController GetBerController()
		{
			return _berController;
		}

		/// <summary>
		/// The destination of DestinationType.
		/// </summary>
		public IUplinkDestination GetCurrentDestination()
		{
			switch(_destinationType)
			{
				case DestinationTypeEnum.BER:
					return _berController;
				case DestinationTypeEnum.GENERATOR_COPY:
					return _generatorCopyDestination;
				default:
					return _ramDestination;
			}
		}

		/// <summary>
		/// True for the destinations whose samples are captured to PC RAM (disk file and VSA).
		/// </summary>
		private bool CapturesToRam
		{
			get { return _destinationType == DestinationTypeEnum.FILE || _destinationType == DestinationTypeEnum.VSA; }
		}

		#endregion

		#region start position

		/// <summary>
		/// CPRI word length in bits at the hardware's line rate: 8, 16 or 32.
		/// </summary>
		private int WordLength
		{
			get { return 8 << (int)_hgController.LineRate; }
		}

		/// <summary>
		/// floor(word length * 7.5 / (sample width * oversampling ratio)) - 1; without hardware
		/// there is no line rate and no upper limit.
		/// </summary>
		private int MaxAntennaCarrierID(SampleWidth width, OverSamplingRatio osr)
		{
			if(_hgController == null)
			{
				return int.MaxValue;
			}
			return (WordLength * 15) / (2 * (int)width * (int)osr) - 1;
		}

		/// <summary>
		/// The bit of the basic frame where the AxC container starts (W * word length + B),
		/// or -1 with the reason when the container does not fit in the IQ data block.
		/// </summary>
		private int StartBit(out int word, out int bit, out string error)
		{
			int wordLength = WordLength;
			int containerBits = 2 * (int)_sampleWidth * (int)_overSamplingRatio;
			error = null;
			if(_framePacking == FramePackingOption.Packed)
			{
				int max = MaxAntennaCarrierID(_sampleWidth, _overSamplingRatio);
				if(_antennaCarrierID > max)
				{
					word = 0;
					bit = 0;
					error = "AxC " + _antennaCarrierID + " does not fit in the basic frame; the largest AxC at this link rate, sample width and oversampling ratio is " + max + ".";
					return -1;
				}
				int position = _antennaCarrierID * containerBits;
				word = 1 + position / wordLength;
				bit = position % wordLength;
			}
			else
			{
				word = _wordAddress;
				bit = _bitAddress;
			}
			int start = word * wordLength + bit;
			if(error == null && start + containerBits > FrameBuilder.FrameBuilder.WORDS_PER_BASIC_FRAME * wordLength)
			{
				error = "The AxC container at W " + word + ", B " + bit + " does not fit in the basic frame at this link rate, sample width and oversampling ratio.";
				return -1;
			}
			return start;
		}

		/// <summary>
		/// Sends the start position of the AxC container to the hardware: computed from the AxC
		/// for Packed, W and B for Flexible. A container that does not fit at the current line rate
		/// is reported and not sent.
		/// </summary>
		public void SendStartPosition()
		{
			if(_hgController == null)
			{
				return;
			}
			int word;
			int bit;
			string error;
			if(StartBit(out word, out bit, out error) < 0)
			{
				PostMessage(error, MessageType.ERROR);
				return;
			}
			_hgController.SetUplinkStartPosition(word, bit);
		}

		private void WriteSettings()
		{
			if(_hgController == null)
			{
				return;
			}
			_hgController.UplinkSampleWidth = (int)_sampleWidth;
			_hgController.UplinkOverSamplingRatio = _overSamplingRatio;
			SendStartPosition();
		}

		#endregion

		#region capture

		/// <summary>
		/// Empties the PC RAM capture buffer, so the next capture starts from the first word
		/// loaded after the capture reset. The buffer takes NumberOfSamples samples at the current
		/// settings.
		/// </summary>
		public void ResetSwCaptureBuffer()
		{
			lock(_captureLock)
			{
				_generation++;
				_readPosition = 0;
				_storedSamples = 0;
				_bufferSamples = _numberOfSamples;
				_samples = new short[2 * _bufferSamples];
				_captureSampleWidth = (int)_sampleWidth;
				_captureOsr = (int)_overSamplingRatio;
				_captureStartBit = -1;
				if(_hgController != null)
				{
					int word;
					int bit;
					string error;
					_captureFrameWords = WordLength / 2;
					_captureStartBit = StartBit(out word, out bit, out error);
					if(_captureStartBit < 0)
					{
						PostMessage(error, MessageType.ERROR);
					}
				}
			}
		}

		/// <summary>
		/// True when the hardware holds a captured basic frame not read yet. False while a C&amp;M
		/// capture runs.
		/// </summary>
		public bool DataAvailable
		{
			get
			{
				if(_hgController == null || _cmReceiveActive)
				{
					return false;
				}
				return _hgController.UplinkCaptureWordCount - _readPosition >= WordLength / 2;
			}
		}

		/// <summary>
		/// Starts reading the captured basic frames not read yet (as many as the buffer still
		/// needs) from the capture memory. Null when no read was started: nothing to read, the
		/// buffer needs nothing, the destination takes no data in PC RAM, or a C&amp;M capture runs.
		/// </summary>
		public IAsyncResult BeginCaptureData()
		{
			lock(_captureLock)
			{
				if(_hgController == null || _samples == null || _captureStartBit < 0 || _cmReceiveActive || !CapturesToRam)
				{
					return null;
				}
				long framesTotal = (_bufferSamples + _captureOsr - 1) / _captureOsr;
				long frames = framesTotal - _readPosition / _captureFrameWords;
				int framesAvailable = (_hgController.UplinkCaptureWordCount - _readPosition) / _captureFrameWords;
				if(frames > framesAvailable)
				{
					frames = framesAvailable;
				}
				if(frames > MaxFramesPerRead)
				{
					frames = MaxFramesPerRead;
				}
				if(frames <= 0)
				{
					return null;
				}
				CaptureRead read = new CaptureRead(_readPosition, _generation);
				_readPosition += (int)frames * _captureFrameWords;
				return _captureReader.BeginInvoke(read.Offset, (int)frames * _captureFrameWords, null, read);
			}
		}

		/// <summary>
		/// Finishes a capture read and puts its samples in the PC RAM buffer. For the VSA,
		/// OnULCaptureCompleteEvent is raised once the buffer is full.
		/// </summary>
		public void EndCaptureData(IAsyncResult asyncResult)
		{
			uint[] words = _captureReader.EndInvoke(asyncResult);
			CaptureRead read = (CaptureRead)asyncResult.AsyncState;
			bool completed = false;
			lock(_captureLock)
			{
				if(read.Cancelled || read.Generation != _generation)
				{
					return;
				}
				bool wasFull = _storedSamples >= _bufferSamples;
				StoreSamples(words, read.Offset / _captureFrameWords);
				completed = !wasFull && _storedSamples >= _bufferSamples;
			}
			if(completed && _destinationType == DestinationTypeEnum.VSA)
			{
				RaiseCaptureComplete();
			}
		}

		/// <summary>
		/// Gives up a capture read that has not completed. Its frames are read again by the next
		/// capture read.
		/// </summary>
		public void CancelCaptureData(IAsyncResult asyncResult)
		{
			CaptureRead read = (CaptureRead)asyncResult.AsyncState;
			lock(_captureLock)
			{
				read.Cancelled = true;
				if(read.Generation == _generation && read.Offset < _readPosition)
				{
					_readPosition = read.Offset;
				}
			}
		}

		/// <summary>
		/// True once the PC RAM buffer holds NumberOfSamples samples.
		/// </summary>
		public bool IsBufferFull
		{
			get
			{
				lock(_captureLock)
				{
					return CapturesToRam && _samples != null && _storedSamples >= _bufferSamples;
				}
			}
		}

		private uint[] ReadCapture(int offset, int count)
		{
			return _hgController.ReadUplinkCapture(offset, count);
		}

		/// <summary>
		/// Takes the AxC samples out of whole basic frames; sample n of the capture is sample
		/// n % OSR of basic frame n / OSR.
		/// </summary>
		private void StoreSamples(uint[] words, int firstFrame)
		{
			int frames = words.Length / _captureFrameWords;
			int width = _captureSampleWidth;
			for(int f = 0; f < frames; f++)
			{
				for(int s = 0; s < _captureOsr; s++)
				{
					long index = (long)(firstFrame + f) * _captureOsr + s;
					if(index >= _bufferSamples)
					{
						return;
					}
					long position = (long)f * _captureFrameWords * 32 + _captureStartBit + 2 * width * s;
					int i = 0;
					int q = 0;
					for(int k = 0; k < width; k++)
					{
						i |= ReadBit(words, position + 2 * k) << k;
						q |= ReadBit(words, position + 2 * k + 1) << k;
					}
					_samples[2 * index] = ToFullScale(i, width);
					_samples[2 * index + 1] = ToFullScale(q, width);
					_storedSamples++;
				}
			}
		}

		/// <summary>
		/// Bit (position mod 32) of memory word position / 32.
		/// </summary>
		private static int ReadBit(uint[] words, long position)
		{
			return (int)((words[position >> 5] >> (int)(position & 31)) & 1u);
		}

		/// <summary>
		/// A two's complement sample of width bits, left shifted to fill 16 bits.
		/// </summary>
		private static short ToFullScale(int value, int width)
		{
			return (short)(value << (16 - width));
		}

		#endregion

		#region file

		/// <summary>
		/// True while SaveDataToFile writes the file.
		/// </summary>
		public bool SavingFileFlag
		{
			get { return _saving; }
		}

		/// <summary>
		/// Writes the captured samples to FileName on a thread of its own: 16-bit big-endian two's
		/// complement, I then Q for each sample. When the file is written, uplink turns off and
		/// OnULCaptureCompleteEvent is raised.
		/// </summary>
		public void SaveDataToFile()
		{
			if(_saving)
			{
				return;
			}
			lock(_captureLock)
			{
				_saveSamples = _samples;
				_saveCount = _storedSamples;
			}
			_saveFileName = _fileName;
			_saving = true;
			_saveThread = new Thread(new ThreadStart(SaveThread));
			_saveThread.Name = "Uplink file save";
			_saveThread.IsBackground = true;
			_saveThread.Start();
		}

		private void SaveThread()
		{
			try
			{
				byte[] bytes = new byte[4 * _saveCount];
				for(long i = 0; i < 2 * _saveCount; i++)
				{
					bytes[2 * i] = (byte)(_saveSamples[i] >> 8);
					bytes[2 * i + 1] = (byte)_saveSamples[i];
				}
				FileStream stream = new FileStream(_saveFileName, FileMode.Create, FileAccess.Write);
				try
				{
					stream.Write(bytes, 0, bytes.Length);
				}
				finally
				{
					stream.Close();
				}
			}
			catch(Exception e)
			{
				PostMessage("Could not save the uplink capture to " + _saveFileName + ": " + e.Message, MessageType.ERROR);
			}
			OperatingState = false;
			_saving = false;
			RaiseCaptureComplete();
		}

		/// <summary>
		/// Raises OnULCaptureCompleteEvent; a handler that belongs to a control whose window lives
		/// on another thread is called on that thread.
		/// </summary>
		private void RaiseCaptureComplete()
		{
			UplinkCaptureCompleteHandler handler = OnULCaptureCompleteEvent;
			if(handler == null)
			{
				return;
			}
			foreach(UplinkCaptureCompleteHandler h in handler.GetInvocationList())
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

		#region run

		/// <summary>
		/// Writes the capture settings to the hardware for a run.
		/// </summary>
		public void Start()
		{
			_started = true;
			WriteSettings();
		}

		/// <summary>
		/// Stops the current destination after a Start; without a Start it does nothing.
		/// </summary>
		public void Stop()
		{
			if(!_started)
			{
				return;
			}
			_started = false;
			GetCurrentDestination().IntermediateStop();
		}

		/// <summary>
		/// Stops, and waits for a file being written.
		/// </summary>
		public void Dispose()
		{
			Stop();
			Thread saveThread = _saveThread;
			if(saveThread != null)
			{
				saveThread.Join();
			}
		}

		/// <summary>
		/// The capture reads pause while a C&amp;M capture runs.
		/// </summary>
		public void OnCAndMReceiveActiveChanged(object sender, CAndMReceiveActiveChangedEventArgs e)
		{
			_cmReceiveActive = e.IsActive();
		}

		#endregion

		#region models, hardware and settings, passed on to the BER controller

		/// <summary>
		/// Where the uplink and the BER controller post their messages.
		/// </summary>
		public override MessageMonitorModel MessageMonitorModel
		{
			get { return base.MessageMonitorModel; }
			set
			{
				base.MessageMonitorModel = value;
				_berController.MessageMonitorModel = value;
			}
		}

		/// <summary>
		/// Where the uplink and the BER controller keep their status items.
		/// </summary>
		public override StatusMonitorModel StatusMonitorModel
		{
			get { return base.StatusMonitorModel; }
			set
			{
				base.StatusMonitorModel = value;
				_berController.StatusMonitorModel = value;
			}
		}

		/// <summary>
		/// Gives the uplink and the BER controller the hardware.
		/// </summary>
		public override void SetHardwareSystem(HgController hgController)
		{
			base.SetHardwareSystem(hgController);
			_berController.SetHardwareSystem(hgController);
		}

		/// <summary>
		/// True when an uplink or a BER setting changed.
		/// </summary>
		public override bool IsDirty()
		{
			return base.IsDirty() || _berController.IsDirty();
		}

		/// <summary>
		/// Writes the uplink and the BER settings to the hardware.
		/// </summary>
		public override void PostLoad()
		{
			WriteSettings();
			_berController.PostLoad();
		}

		protected override void ExportSettings(XmlWriter w)
		{
			w.WriteElementString("OperatingState", XmlConvert.ToString(_operatingState));
			w.WriteElementString("AntennaCarrierID", XmlConvert.ToString(_antennaCarrierID));
			w.WriteElementString("SampleWidth", _sampleWidth.ToString());
			w.WriteElementString("OverSamplingRatio", _overSamplingRatio.ToString());
			w.WriteElementString("FramePacking", _framePacking.ToString());
			w.WriteElementString("WordAddress", XmlConvert.ToString(_wordAddress));
			w.WriteElementString("BitAddress", XmlConvert.ToString(_bitAddress));
			w.WriteElementString("DestinationType", _destinationType.ToString());
			w.WriteElementString("FileName", _fileName);
			w.WriteElementString("NumberOfSamples", XmlConvert.ToString(_numberOfSamples));
			_berController.Export(w);
		}

		/// <summary>
		/// A BER destination read while BER is not allowed becomes FILE.
		/// </summary>
		protected override void ImportSettings(XmlReader r)
		{
			_operatingState = XmlConvert.ToBoolean(r.ReadElementString("OperatingState"));
			_antennaCarrierID = XmlConvert.ToInt32(r.ReadElementString("AntennaCarrierID"));
			_sampleWidth = (SampleWidth)Enum.Parse(typeof(SampleWidth), r.ReadElementString("SampleWidth"));
			_overSamplingRatio = (OverSamplingRatio)Enum.Parse(typeof(OverSamplingRatio), r.ReadElementString("OverSamplingRatio"));
			_framePacking = (FramePackingOption)Enum.Parse(typeof(FramePackingOption), r.ReadElementString("FramePacking"));
			_wordAddress = XmlConvert.ToInt32(r.ReadElementString("WordAddress"));
			_bitAddress = XmlConvert.ToInt32(r.ReadElementString("BitAddress"));
			_destinationType = (DestinationTypeEnum)Enum.Parse(typeof(DestinationTypeEnum), r.ReadElementString("DestinationType"));
			if(_destinationType == DestinationTypeEnum.BER && !_allowBer)
			{
				_destinationType = DestinationTypeEnum.FILE;
			}
			_fileName = r.ReadElementString("FileName");
			_numberOfSamples = XmlConvert.ToInt64(r.ReadElementString("NumberOfSamples"));
			_berController.Import(r);
		}

		protected override void ResetSettings()
		{
			_operatingState = false;
			_antennaCarrierID = 0;
			_sampleWidth = SampleWidth.WIDTH_33;
			_overSamplingRatio = OverSamplingRatio.OSR_2;
			_framePacking = FramePackingOption.Packed;
			_wordAddress = 1;
			_bitAddress = 0;
			_destinationType = DestinationTypeEnum.FILE;
			_fileName = "";
			_numberOfSamples = 76800;
			_berController.Reset();
		}

		#endregion
	}
}
