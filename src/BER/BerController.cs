// The BER controller: the uplink BER destination, its 3GPP channel and measurement setup, and the results read from the demodulator.
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Uplink;

namespace Agilent.BasebandStudio.N5103.BER
{
	/// <summary>
	/// Measures the bit or block error rate of the uplink DPDCH with the demodulator of the
	/// hardware. As the uplink destination it requests sync when a run starts; while the run
	/// lasts it watches the demodulator: Sync becomes Ready once the demodulator has sync, and a
	/// measurement (Run) ends when the number of bits or blocks is counted. PN9 data is measured
	/// on the DPDCH (BER only); RMC 12.2 kbps data on DCH1 or DCH2 (BER or BLER).
	/// </summary>
	public class BerController : Controller, IUplinkDestination
	{
		#region fields

		/// <summary>How often the demodulator is read during a run, in ms.</summary>
		private const int PollPeriod = 200;

		private int _scramblingCode = 0;
		private int _dpcchSlotFormat = 0;
		private int _dpdchSlotFormat = 2;
		private DPDCHDataType _dpdchDataType = DPDCHDataType.Pn9;
		private TargetChannel _targetChannel = TargetChannel.DPDCH;
		private MeasurementType _measurementType = MeasurementType.BER;
		private int _numberOfBitsOrBlocks = 10000;
		private double _passFailLimit = 0.001;
		private MeasurementMode _measurementMode = MeasurementMode.Single;
		private FrameSynchronizationMode _frameSynchronizationMode = FrameSynchronizationMode.Auto;
		private int _frameTriggerDelay = 0;

		private int _totalBitsBlocks = 0;
		private int _errorBitsBlocks = 0;
		private double _berOrBlerResult = 0.0;
		private double _pilotBerResult = 0.0;
		private PassFail _passFailResult = PassFail.None;

		private BerDiag _diag = new BerDiag();
		private BerStateMachine _stateMachine = new BerStateMachine();
		private volatile bool _loading = false;
		private Timer _pollTimer = null;
		private object _pollLock = new object();

		#endregion

		internal BerController() : base("Ber")
		{
		}

		#region setup

		/// <summary>
		/// The uplink scrambling code number, 0 to 16777215.
		/// </summary>
		public int ScramblingCode
		{
			get { return _scramblingCode; }
			set
			{
				_scramblingCode = value;
				if(_hgController != null)
				{
					_hgController.BerScramblingCode = (uint)value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The DPCCH slot format, 0 to 5.
		/// </summary>
		public int DPCCHSlotFormat
		{
			get { return _dpcchSlotFormat; }
			set
			{
				_dpcchSlotFormat = value;
				if(_hgController != null)
				{
					_hgController.BerDpcchSlotFormat = (uint)value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The DPDCH slot format, 0 to 6.
		/// </summary>
		public int DPDCHSlotFormat
		{
			get { return _dpdchSlotFormat; }
			set
			{
				_dpdchSlotFormat = value;
				if(_hgController != null)
				{
					_hgController.BerDpdchSlotFormat = (uint)value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The DPDCH data. PN9 is measured on the DPDCH; RMC 12.2 kbps (DPCCH slot format 0, DPDCH
		/// slot format 2, 60 kbps) on DCH1 or DCH2, so the target channel follows the data type.
		/// </summary>
		public DPDCHDataType DPDCHDataType
		{
			get { return _dpdchDataType; }
			set
			{
				_dpdchDataType = value;
				if(value == DPDCHDataType.Pn9)
				{
					_targetChannel = TargetChannel.DPDCH;
					_measurementType = MeasurementType.BER;
				}
				else
				{
					_dpcchSlotFormat = 0;
					_dpdchSlotFormat = 2;
					if(_targetChannel == TargetChannel.DPDCH)
					{
						_targetChannel = TargetChannel.DCH1;
					}
				}
				WriteSetup();
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The channel measured. The DPDCH is measured by BER only.
		/// </summary>
		public TargetChannel TargetChannel
		{
			get { return _targetChannel; }
			set
			{
				_targetChannel = value;
				if(value == TargetChannel.DPDCH)
				{
					_measurementType = MeasurementType.BER;
				}
				WriteSetup();
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Bit error rate, or block error rate (DCH1 and DCH2 only).
		/// </summary>
		public MeasurementType MeasurementType
		{
			get { return _measurementType; }
			set
			{
				if(value == MeasurementType.BLER && _targetChannel == TargetChannel.DPDCH)
				{
					throw new ArgumentException("BLER can be measured on DCH1 or DCH2 only.");
				}
				_measurementType = value;
				if(_hgController != null)
				{
					_hgController.BerMeasurementType = (uint)value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The bits (BER) or blocks (BLER) one measurement counts.
		/// </summary>
		public int NumberOfBitsOrBlocks
		{
			get { return _numberOfBitsOrBlocks; }
			set
			{
				_numberOfBitsOrBlocks = value;
				if(_hgController != null)
				{
					_hgController.BerTargetCount = (uint)value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// A result at or below the limit passes.
		/// </summary>
		public double PassFailLimit
		{
			get { return _passFailLimit; }
			set
			{
				_passFailLimit = value;
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Single: a measurement ends when the count is reached. Continuous: a new one then starts.
		/// </summary>
		public MeasurementMode MeasurementMode
		{
			get { return _measurementMode; }
			set
			{
				_measurementMode = value;
				Changed(new BerEventArgs(BerParam.BerMeasurementMode));
			}
		}

		/// <summary>
		/// How the demodulator finds the 3GPP frame.
		/// </summary>
		public FrameSynchronizationMode FrameSynchronizationMode
		{
			get { return _frameSynchronizationMode; }
			set
			{
				_frameSynchronizationMode = value;
				if(_hgController != null)
				{
					_hgController.BerFrameSyncMode = (uint)value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The delay from the external frame trigger to the frame in chips, 0 to 38399; used in
		/// Manual, measured in Calibration.
		/// </summary>
		public int FrameTriggerDelay
		{
			get { return _frameTriggerDelay; }
			set
			{
				_frameTriggerDelay = value;
				if(_hgController != null)
				{
					_hgController.BerFrameTriggerDelay = (uint)value;
				}
				Changed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The diagnostic settings.
		/// </summary>
		public BerDiag Diag
		{
			get { return _diag; }
		}

		#endregion

		#region results

		/// <summary>Bits or blocks counted since the measurement started.</summary>
		public int TotalBitsBlocks
		{
			get { return _totalBitsBlocks; }
		}

		/// <summary>Bits or blocks in error.</summary>
		public int ErrorBitsBlocks
		{
			get { return _errorBitsBlocks; }
		}

		/// <summary>Errors / total.</summary>
		public double BEROrBLERResult
		{
			get { return _berOrBlerResult; }
		}

		/// <summary>Pilot bits in error / pilot bits.</summary>
		public double PilotBERResult
		{
			get { return _pilotBerResult; }
		}

		/// <summary>The result against PassFailLimit; None while nothing is counted.</summary>
		public PassFail PassFailResult
		{
			get { return _passFailResult; }
		}

		/// <summary>
		/// Reads the demodulator's counts and works out the BER or BLER, the pilot BER and
		/// pass/fail.
		/// </summary>
		public void UpdateResult()
		{
			HgController hw = _hgController;
			if(hw == null)
			{
				return;
			}
			uint total = hw.BerTotalCount;
			uint errors = hw.BerErrorCount;
			uint pilotBits = hw.BerPilotBitCount;
			uint pilotErrors = hw.BerPilotErrorCount;
			double result = 0.0;
			PassFail passFail = PassFail.None;
			if(total > 0)
			{
				result = (double)errors / total;
				passFail = result <= _passFailLimit ? PassFail.Pass : PassFail.Fail;
			}
			double pilotResult = 0.0;
			if(pilotBits > 0)
			{
				pilotResult = (double)pilotErrors / pilotBits;
			}
			SetResults((int)Math.Min(total, (uint)int.MaxValue), (int)Math.Min(errors, (uint)int.MaxValue), result, pilotResult, passFail);
		}

		/// <summary>
		/// Stores the results and tells the views about each one that changed; results do not
		/// make the settings dirty.
		/// </summary>
		private void SetResults(int total, int errors, double result, double pilotResult, PassFail passFail)
		{
			bool totalChanged = total != _totalBitsBlocks;
			bool errorsChanged = errors != _errorBitsBlocks;
			bool resultChanged = result != _berOrBlerResult;
			bool pilotChanged = pilotResult != _pilotBerResult;
			bool passFailChanged = passFail != _passFailResult;
			_totalBitsBlocks = total;
			_errorBitsBlocks = errors;
			_berOrBlerResult = result;
			_pilotBerResult = pilotResult;
			_passFailResult = passFail;
			if(totalChanged)
			{
				ControllerModel.FireModelChanged(this, new BerEventArgs(BerParam.BerTotalBitsBlocks));
			}
			if(errorsChanged)
			{
				ControllerModel.FireModelChanged(this, new BerEventArgs(BerParam.BerErrorBitsBlocks));
			}
			if(resultChanged)
			{
				ControllerModel.FireModelChanged(this, new BerEventArgs(BerParam.BerBerOrBlerResult));
			}
			if(pilotChanged)
			{
				ControllerModel.FireModelChanged(this, new BerEventArgs(BerParam.BerPilotBerResult));
			}
			if(passFailChanged)
			{
				ControllerModel.FireModelChanged(this, new BerEventArgs(BerParam.BerPassFailResult));
			}
		}

		#endregion

		#region measurement

		/// <summary>
		/// The state machine of the BER run.
		/// </summary>
		public BerStateMachine GetBerStateMachine()
		{
			return _stateMachine;
		}

		/// <summary>
		/// In Ready: clears the results and the demodulator's counters and starts counting
		/// NumberOfBitsOrBlocks bits or blocks (Run).
		/// </summary>
		public void StartBerMeasurement()
		{
			lock(_pollLock)
			{
				if(_hgController == null || _stateMachine.GetState() != BerInternalState.Ready)
				{
					return;
				}
				_hgController.BerTargetCount = (uint)_numberOfBitsOrBlocks;
				_hgController.BerMeasurementRun = true;
				SetResults(0, 0, 0.0, 0.0, PassFail.None);
				_stateMachine.SetState(BerInternalState.Run);
			}
		}

		/// <summary>
		/// In Run: stops counting and keeps the result (Ready).
		/// </summary>
		public void StopBerMeasurement()
		{
			lock(_pollLock)
			{
				if(_hgController == null || _stateMachine.GetState() != BerInternalState.Run)
				{
					return;
				}
				_hgController.BerMeasurementRun = false;
				UpdateResult();
				_stateMachine.SetState(BerInternalState.Ready);
			}
		}

		/// <summary>
		/// Reads the demodulator during a run: sync gained (Sync to Ready, measuring the trigger
		/// delay in Calibration), sync lost (back to Sync), and the count reached (Run to Ready,
		/// or a new measurement in Continuous).
		/// </summary>
		private void Poll(object state)
		{
			if(!Monitor.TryEnter(_pollLock))
			{
				return;
			}
			try
			{
				HgController hw = _hgController;
				if(hw == null || !_loading)
				{
					return;
				}
				BerInternalState current = _stateMachine.GetState();
				if(!hw.BerDemodInSync)
				{
					if(current == BerInternalState.Run)
					{
						hw.BerMeasurementRun = false;
						UpdateResult();
					}
					if(current == BerInternalState.Ready || current == BerInternalState.Run)
					{
						_stateMachine.SetState(BerInternalState.Sync);
					}
					return;
				}
				if(current == BerInternalState.Sync)
				{
					if(_frameSynchronizationMode == FrameSynchronizationMode.Calibration)
					{
						FrameTriggerDelay = (int)hw.BerMeasuredFrameTriggerDelay;
					}
					_stateMachine.SetState(BerInternalState.Ready);
				}
				else if(current == BerInternalState.Run)
				{
					// In Continuous a complete result stays on show until the next one completes.
					if(_measurementMode == MeasurementMode.Continuous && _totalBitsBlocks >= _numberOfBitsOrBlocks
						&& hw.BerTotalCount < _numberOfBitsOrBlocks)
					{
						return;
					}
					UpdateResult();
					if(_totalBitsBlocks >= _numberOfBitsOrBlocks)
					{
						DumpDemodBits();
						if(_measurementMode == MeasurementMode.Continuous)
						{
							hw.BerMeasurementRun = true;
						}
						else
						{
							hw.BerMeasurementRun = false;
							_stateMachine.SetState(BerInternalState.Ready);
						}
					}
				}
			}
			catch(Exception e)
			{
				PostMessage(e.Message, MessageType.ERROR);
			}
			finally
			{
				Monitor.Exit(_pollLock);
			}
		}

		/// <summary>
		/// In diagnostic mode, dumps the demodulated DPDCH bits of a BER measurement to the diag
		/// file: bin as the demodulator's words, txt as one '0' or '1' a bit.
		/// </summary>
		private void DumpDemodBits()
		{
			if(!_diag.MasterSwitch || _diag.DiagSwDemodBitCapture == BerDiagDemodCapture.Disabled ||
				_diag.FileName == null || _diag.FileName.Length == 0 || _measurementType != MeasurementType.BER)
			{
				return;
			}
			int bits = _totalBitsBlocks;
			uint[] words = _hgController.ReadMemory(HgController.BerDemodBitMemory, 0, (bits + 31) / 32);
			FileStream stream = new FileStream(_diag.FileName, FileMode.Create, FileAccess.Write);
			try
			{
				if(_diag.DiagSwDemodBitCapture == BerDiagDemodCapture.Bin)
				{
					BinaryWriter writer = new BinaryWriter(stream);
					for(int i = 0; i < words.Length; i++)
					{
						writer.Write(words[i]);
					}
					writer.Flush();
				}
				else
				{
					StringBuilder text = new StringBuilder(bits);
					for(int i = 0; i < bits; i++)
					{
						text.Append(((words[i / 32] >> (i % 32)) & 1u) != 0 ? '1' : '0');
					}
					byte[] bytes = Encoding.ASCII.GetBytes(text.ToString());
					stream.Write(bytes, 0, bytes.Length);
				}
			}
			finally
			{
				stream.Close();
			}
		}

		#endregion

		#region uplink destination

		/// <summary>
		/// Starts a BER run: sets the demodulator up, resets capture loading and starts it, and
		/// requests sync (Sync).
		/// </summary>
		public void IntermediateStart()
		{
			lock(_pollLock)
			{
				HgController hw = _hgController;
				if(hw != null)
				{
					WriteSetup();
					WriteDiag();
					hw.ResetUplinkCapture();
					hw.UplinkCaptureLoading = true;
					hw.BerDemodEnable = true;
				}
				_loading = true;
				_stateMachine.RequestSync();
				if(_pollTimer == null)
				{
					_pollTimer = new Timer(new TimerCallback(Poll), null, PollPeriod, PollPeriod);
				}
			}
		}

		/// <summary>
		/// Ends the BER run: capture loading low, the demodulator stopped (OutOfSync).
		/// </summary>
		public void IntermediateStop()
		{
			lock(_pollLock)
			{
				if(_pollTimer != null)
				{
					_pollTimer.Dispose();
					_pollTimer = null;
				}
				HgController hw = _hgController;
				if(hw != null && _loading)
				{
					if(_stateMachine.GetState() == BerInternalState.Run)
					{
						hw.BerMeasurementRun = false;
					}
					hw.UplinkCaptureLoading = false;
					hw.BerDemodEnable = false;
				}
				_loading = false;
				_stateMachine.Release();
			}
		}

		/// <summary>
		/// True during a BER run: the capture source feeds the demodulator.
		/// </summary>
		public bool ReadyForData
		{
			get { return _loading; }
		}

		#endregion

		#region hardware and settings

		private void WriteSetup()
		{
			HgController hw = _hgController;
			if(hw == null)
			{
				return;
			}
			hw.BerScramblingCode = (uint)_scramblingCode;
			hw.BerDpcchSlotFormat = (uint)_dpcchSlotFormat;
			hw.BerDpdchSlotFormat = (uint)_dpdchSlotFormat;
			hw.BerDpdchDataType = (uint)_dpdchDataType;
			hw.BerTargetChannel = (uint)_targetChannel;
			hw.BerMeasurementType = (uint)_measurementType;
			hw.BerTargetCount = (uint)_numberOfBitsOrBlocks;
			hw.BerFrameSyncMode = (uint)_frameSynchronizationMode;
			hw.BerFrameTriggerDelay = (uint)_frameTriggerDelay;
		}

		/// <summary>
		/// In diagnostic mode, the diagnostic settings go to the demodulator before it starts.
		/// </summary>
		private void WriteDiag()
		{
			if(!_diag.MasterSwitch)
			{
				return;
			}
			HgController hw = _hgController;
			hw.BerDpdchSlotFormat = (uint)_diag.DiagDpcchSlotFormat;
			hw.BerPhaseCompensationOff = _diag.DiagSwDemodPhaseCompenOff;
			hw.BerPn9SyncThreshold = (uint)Math.Round(_diag.DiagPn9SyncThresh * 1000.0);
			hw.BerFrameAccumulationDiagMode = _diag.DiagSwFrameAccumulationDiagMode;
			hw.BerFrameAccumulationCount = (uint)_diag.DiagSwFrameAccumulationNumOfAcc;
			hw.BerFrameAccumulationRetries = (uint)_diag.DiagSwFrameAccumulationNumOfRetry;
			if(_diag.DiagSwRegSetManual)
			{
				for(int i = 0; i < 3; i++)
				{
					hw.WriteBerDemodRegister(103 + i, _diag.RegisterValue(2 * i), _diag.RegisterValue(2 * i + 1));
				}
			}
		}

		/// <summary>
		/// Writes the channel and measurement setup to the demodulator.
		/// </summary>
		public override void PostLoad()
		{
			WriteSetup();
		}

		protected override void ExportSettings(XmlWriter w)
		{
			w.WriteElementString("ScramblingCode", XmlConvert.ToString(_scramblingCode));
			w.WriteElementString("DPCCHSlotFormat", XmlConvert.ToString(_dpcchSlotFormat));
			w.WriteElementString("DPDCHSlotFormat", XmlConvert.ToString(_dpdchSlotFormat));
			w.WriteElementString("DPDCHDataType", _dpdchDataType.ToString());
			w.WriteElementString("TargetChannel", _targetChannel.ToString());
			w.WriteElementString("MeasurementType", _measurementType.ToString());
			w.WriteElementString("NumberOfBitsOrBlocks", XmlConvert.ToString(_numberOfBitsOrBlocks));
			w.WriteElementString("PassFailLimit", XmlConvert.ToString(_passFailLimit));
			w.WriteElementString("MeasurementMode", _measurementMode.ToString());
			w.WriteElementString("FrameSynchronizationMode", _frameSynchronizationMode.ToString());
			w.WriteElementString("FrameTriggerDelay", XmlConvert.ToString(_frameTriggerDelay));
		}

		protected override void ImportSettings(XmlReader r)
		{
			_scramblingCode = XmlConvert.ToInt32(r.ReadElementString("ScramblingCode"));
			_dpcchSlotFormat = XmlConvert.ToInt32(r.ReadElementString("DPCCHSlotFormat"));
			_dpdchSlotFormat = XmlConvert.ToInt32(r.ReadElementString("DPDCHSlotFormat"));
			_dpdchDataType = (DPDCHDataType)Enum.Parse(typeof(DPDCHDataType), r.ReadElementString("DPDCHDataType"));
			_targetChannel = (TargetChannel)Enum.Parse(typeof(TargetChannel), r.ReadElementString("TargetChannel"));
			_measurementType = (MeasurementType)Enum.Parse(typeof(MeasurementType), r.ReadElementString("MeasurementType"));
			_numberOfBitsOrBlocks = XmlConvert.ToInt32(r.ReadElementString("NumberOfBitsOrBlocks"));
			_passFailLimit = XmlConvert.ToDouble(r.ReadElementString("PassFailLimit"));
			_measurementMode = (MeasurementMode)Enum.Parse(typeof(MeasurementMode), r.ReadElementString("MeasurementMode"));
			_frameSynchronizationMode = (FrameSynchronizationMode)Enum.Parse(typeof(FrameSynchronizationMode), r.ReadElementString("FrameSynchronizationMode"));
			_frameTriggerDelay = XmlConvert.ToInt32(r.ReadElementString("FrameTriggerDelay"));
		}

		protected override void ResetSettings()
		{
			_scramblingCode = 0;
			_dpcchSlotFormat = 0;
			_dpdchSlotFormat = 2;
			_dpdchDataType = DPDCHDataType.Pn9;
			_targetChannel = TargetChannel.DPDCH;
			_measurementType = MeasurementType.BER;
			_numberOfBitsOrBlocks = 10000;
			_passFailLimit = 0.001;
			_measurementMode = MeasurementMode.Single;
			_frameSynchronizationMode = FrameSynchronizationMode.Auto;
			_frameTriggerDelay = 0;
		}

		#endregion
	}
}
