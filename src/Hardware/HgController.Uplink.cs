// The uplink capture and BER demodulator members of the hardware, over the register and memory primitives.
using System;

namespace Agilent.BasebandStudio.N5103.Hardware
{
	public abstract partial class HgController
	{
		/// <summary>Demodulated DPDCH bits of the BER demodulator, 32 to a word, first bit in bit 0.</summary>
		public const string BerDemodBitMemory = "BerDemodBits";

		#region uplink capture

		/// <summary>
		/// The number of bits of an uplink I or Q sample.
		/// </summary>
		public int UplinkSampleWidth
		{
			get { return (int)ReadRegister("UplinkSampleWidth"); }
			set { WriteRegister("UplinkSampleWidth", (uint)value); }
		}

		/// <summary>
		/// Uplink samples per chip.
		/// </summary>
		public OverSamplingRatio UplinkOverSamplingRatio
		{
			get { return (OverSamplingRatio)ReadRegister("UplinkOverSamplingRatio"); }
			set { WriteRegister("UplinkOverSamplingRatio", (uint)value); }
		}

		/// <summary>
		/// Where in the basic frame the uplink AxC container starts: word (1..15) and bit.
		/// </summary>
		public void SetUplinkStartPosition(int word, int bit)
		{
			WriteRegister("UplinkStartWord", (uint)word);
			WriteRegister("UplinkStartBit", (uint)bit);
		}

		/// <summary>
		/// Hard reset of capture loading: the next basic frame received goes to the start of the
		/// capture memory.
		/// </summary>
		public void ResetUplinkCapture()
		{
			WriteRegister("UplinkCaptureReset", 1);
		}

		/// <summary>
		/// Capture loading: while high, the received basic frames are loaded into the capture
		/// memory, laid out as the downlink playback memory.
		/// </summary>
		public bool UplinkCaptureLoading
		{
			get { return ReadRegister("UplinkCaptureLoading") != 0; }
			set { WriteRegister("UplinkCaptureLoading", value ? 1u : 0u); }
		}

		/// <summary>
		/// The number of 32-bit words loaded into the capture memory since the last reset.
		/// </summary>
		public virtual int UplinkCaptureWordCount
		{
			get { return (int)ReadRegister("UplinkCaptureWordCount"); }
		}

		/// <summary>
		/// Reads 32-bit words of the capture memory.
		/// </summary>
		public uint[] ReadUplinkCapture(int offset, int count)
		{
			return ReadMemory(UplinkMemory, offset, count);
		}

		/// <summary>
		/// Copies the captured uplink data to the generator's playback.
		/// </summary>
		public bool UplinkGeneratorCopy
		{
			set { WriteRegister("UplinkGeneratorCopy", value ? 1u : 0u); }
		}

		#endregion

		#region BER demodulator setup

		/// <summary>The uplink scrambling code number.</summary>
		public uint BerScramblingCode
		{
			set { WriteRegister("BerScramblingCode", value); }
		}

		/// <summary>The DPCCH slot format.</summary>
		public uint BerDpcchSlotFormat
		{
			set { WriteRegister("BerDpcchSlotFormat", value); }
		}

		/// <summary>The DPDCH slot format.</summary>
		public uint BerDpdchSlotFormat
		{
			set { WriteRegister("BerDpdchSlotFormat", value); }
		}

		/// <summary>0 = PN9, 1 = RMC 12.2 kbps.</summary>
		public uint BerDpdchDataType
		{
			set { WriteRegister("BerDpdchDataType", value); }
		}

		/// <summary>0 = DPDCH, 1 = DCH1, 2 = DCH2.</summary>
		public uint BerTargetChannel
		{
			set { WriteRegister("BerTargetChannel", value); }
		}

		/// <summary>0 = bits (BER), 1 = blocks (BLER).</summary>
		public uint BerMeasurementType
		{
			set { WriteRegister("BerMeasurementType", value); }
		}

		/// <summary>0 = Auto, 1 = Manual, 2 = Calibration.</summary>
		public uint BerFrameSyncMode
		{
			set { WriteRegister("BerFrameSyncMode", value); }
		}

		/// <summary>Delay from the external frame trigger to the frame, in chips (Manual).</summary>
		public uint BerFrameTriggerDelay
		{
			set { WriteRegister("BerFrameTriggerDelay", value); }
		}

		/// <summary>The trigger-to-frame delay the demodulator measured in Calibration, in chips.</summary>
		public uint BerMeasuredFrameTriggerDelay
		{
			get { return ReadRegister("BerMeasuredFrameTriggerDelay"); }
		}

		/// <summary>The bits or blocks a measurement counts; the counters stop there.</summary>
		public uint BerTargetCount
		{
			set { WriteRegister("BerTargetCount", value); }
		}

		#endregion

		#region BER demodulator diagnostics

		/// <summary>Turns the demodulator's phase compensation off.</summary>
		public bool BerPhaseCompensationOff
		{
			set { WriteRegister("BerPhaseCompensationOff", value ? 1u : 0u); }
		}

		/// <summary>PN9 sync threshold in thousandths.</summary>
		public uint BerPn9SyncThreshold
		{
			set { WriteRegister("BerPn9SyncThreshold", value); }
		}

		/// <summary>The frame accumulation diagnostic mode of the sync.</summary>
		public bool BerFrameAccumulationDiagMode
		{
			set { WriteRegister("BerFrameAccumulationDiagMode", value ? 1u : 0u); }
		}

		/// <summary>X of the 2^X frames accumulated for sync.</summary>
		public uint BerFrameAccumulationCount
		{
			set { WriteRegister("BerFrameAccumulationCount", value); }
		}

		/// <summary>Retries of the frame accumulation.</summary>
		public uint BerFrameAccumulationRetries
		{
			set { WriteRegister("BerFrameAccumulationRetries", value); }
		}

		/// <summary>
		/// Writes a 64-bit demodulator register as its upper and lower 32 bits.
		/// </summary>
		public void WriteBerDemodRegister(int register, uint high, uint low)
		{
			WriteRegister("BerDemodReg" + register + "H", high);
			WriteRegister("BerDemodReg" + register + "L", low);
		}

		#endregion

		#region BER demodulator run and results

		/// <summary>
		/// Runs the demodulator; it looks for sync once enabled.
		/// </summary>
		public bool BerDemodEnable
		{
			set { WriteRegister("BerDemodEnable", value ? 1u : 0u); }
		}

		/// <summary>
		/// True while the demodulator holds frame (and PN) sync.
		/// </summary>
		public bool BerDemodInSync
		{
			get { return ReadRegister("BerDemodSync") != 0; }
		}

		/// <summary>
		/// Counting: setting true clears the counters and starts counting, false stops it.
		/// </summary>
		public bool BerMeasurementRun
		{
			set { WriteRegister("BerMeasurementRun", value ? 1u : 0u); }
		}

		/// <summary>Bits or blocks counted.</summary>
		public uint BerTotalCount
		{
			get { return ReadRegister("BerTotalCount"); }
		}

		/// <summary>Bits or blocks in error.</summary>
		public uint BerErrorCount
		{
			get { return ReadRegister("BerErrorCount"); }
		}

		/// <summary>Pilot bits counted.</summary>
		public uint BerPilotBitCount
		{
			get { return ReadRegister("BerPilotBitCount"); }
		}

		/// <summary>Pilot bits in error.</summary>
		public uint BerPilotErrorCount
		{
			get { return ReadRegister("BerPilotErrorCount"); }
		}

		#endregion
	}

	public partial class HgSimulated
	{
		/// <summary>
		/// In loopback, while capture loading is high, everything played back has been captured:
		/// the count is the length of the downlink playback memory, unless a count was written.
		/// </summary>
		public override int UplinkCaptureWordCount
		{
			get
			{
				if(_loopback && _registers["UplinkCaptureWordCount"] == null && UplinkCaptureLoading)
				{
					uint[] played = (uint[])_memories[DownlinkMemory];
					if(played != null)
					{
						return played.Length;
					}
				}
				return base.UplinkCaptureWordCount;
			}
		}
	}
}
