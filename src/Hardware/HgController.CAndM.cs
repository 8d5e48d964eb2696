// The C&M playback/capture and timing-measurement members of the hardware, and their simulation.
using System;

namespace Agilent.BasebandStudio.N5103.Hardware
{
	public abstract partial class HgController
	{
		#region C&M

		/// <summary>
		/// The maximum HDLC bit rate offered to the RE.
		/// </summary>
		public HdlcRate CmHdlcRate
		{
			get { return (HdlcRate)ReadRegister("CmHdlcRate"); }
			set { WriteRegister("CmHdlcRate", (uint)value); }
		}

		/// <summary>
		/// The HDLC bit rate negotiated with the RE.
		/// </summary>
		public virtual HdlcRate CmHdlcRateAchieved
		{
			get { return (HdlcRate)ReadRegister("CmHdlcRateAchieved"); }
		}

		/// <summary>
		/// The number of control words, one a word of CmPlaybackMemory, the next playback sends.
		/// </summary>
		public int CmPlaybackLength
		{
			get { return (int)ReadRegister("CmPlaybackLength"); }
			set { WriteRegister("CmPlaybackLength", (uint)value); }
		}

		/// <summary>
		/// Sends CmPlaybackLength control words of CmPlaybackMemory once, from the next UMTS frame on.
		/// </summary>
		public void CmPlaybackStart()
		{
			WriteRegister("CmPlaybackStart", 1);
		}

		/// <summary>
		/// True while a playback is being sent.
		/// </summary>
		public bool CmPlaybackBusy
		{
			get { return ReadRegister("CmPlaybackBusy") != 0; }
		}

		/// <summary>
		/// The number of received control words, one a word of CmCaptureMemory, a capture takes.
		/// </summary>
		public int CmCaptureLength
		{
			get { return (int)ReadRegister("CmCaptureLength"); }
			set { WriteRegister("CmCaptureLength", (uint)value); }
		}

		/// <summary>
		/// True: a capture starts on CmCaptureTriggerPattern; false: at once.
		/// </summary>
		public bool CmCapturePatternTrigger
		{
			get { return ReadRegister("CmCapturePatternTrigger") != 0; }
			set { WriteRegister("CmCapturePatternTrigger", value ? 1u : 0u); }
		}

		/// <summary>
		/// The 16 bits of the received C&amp;M stream that start a pattern-triggered capture.
		/// </summary>
		public ushort CmCaptureTriggerPattern
		{
			get { return (ushort)ReadRegister("CmCaptureTriggerPattern"); }
			set { WriteRegister("CmCaptureTriggerPattern", value); }
		}

		/// <summary>
		/// Arms a capture of CmCaptureLength control words.
		/// </summary>
		public void CmCaptureStart()
		{
			WriteRegister("CmCaptureStart", 1);
		}

		/// <summary>
		/// Cancels an armed capture.
		/// </summary>
		public void CmCaptureAbort()
		{
			WriteRegister("CmCaptureStart", 0);
		}

		/// <summary>
		/// True while an armed capture waits for its trigger.
		/// </summary>
		public virtual bool CmCaptureWaitingForTrigger
		{
			get { return ReadRegister("CmCaptureWaiting") != 0; }
		}

		/// <summary>
		/// True while a triggered capture is filling CmCaptureMemory.
		/// </summary>
		public bool CmCaptureBusy
		{
			get { return ReadRegister("CmCaptureBusy") != 0; }
		}

		#endregion

		#region Timing measurement

		/// <summary>
		/// The trigger that starts the time counter.
		/// </summary>
		public TriggerSource TmStartSource
		{
			set { WriteRegister("TmStartSource", (uint)value); }
		}

		/// <summary>
		/// The start trigger's delay, in Tc/32 counts.
		/// </summary>
		public uint TmStartDelay
		{
			set { WriteRegister("TmStartDelay", value); }
		}

		/// <summary>
		/// The active edge of an external start trigger.
		/// </summary>
		public PolarityType TmStartPolarity
		{
			set { WriteRegister("TmStartPolarity", (uint)value); }
		}

		/// <summary>
		/// The trigger that stops the time counter.
		/// </summary>
		public TriggerSource TmStopSource
		{
			set { WriteRegister("TmStopSource", (uint)value); }
		}

		/// <summary>
		/// The stop trigger's delay, in Tc/32 counts.
		/// </summary>
		public uint TmStopDelay
		{
			set { WriteRegister("TmStopDelay", value); }
		}

		/// <summary>
		/// The active edge of an external stop trigger.
		/// </summary>
		public PolarityType TmStopPolarity
		{
			set { WriteRegister("TmStopPolarity", (uint)value); }
		}

		/// <summary>
		/// true arms a new measurement (the counter waits for the start trigger); false disarms.
		/// </summary>
		public bool TmArmed
		{
			set { WriteRegister("TmArm", value ? 1u : 0u); }
		}

		/// <summary>
		/// True when the armed measurement has seen its stop trigger.
		/// </summary>
		public bool TmComplete
		{
			get { return ReadRegister("TmComplete") != 0; }
		}

		/// <summary>
		/// The counts of Tc/32 (1/122.88 MHz) from start trigger to stop trigger.
		/// </summary>
		public uint TmCount
		{
			get { return ReadRegister("TmCount"); }
		}

		#endregion
	}

	public partial class HgSimulated
	{
		/// <summary>
		/// Looped back, the RE is the instrument itself, so the bit rate negotiated is the one offered.
		/// </summary>
		public override HdlcRate CmHdlcRateAchieved
		{
			get
			{
				if(_loopback)
				{
					return CmHdlcRate;
				}
				return base.CmHdlcRateAchieved;
			}
		}

		/// <summary>
		/// An immediate capture never waits. A pattern-triggered one waits unless the looped-back
		/// C&amp;M stream (the playback memory's control words, first byte first) holds the pattern.
		/// </summary>
		public override bool CmCaptureWaitingForTrigger
		{
			get
			{
				if(!CmCapturePatternTrigger)
				{
					return false;
				}
				if(!_loopback)
				{
					return true;
				}
				int wordSize = 1 << (int)LineRate;
				uint[] words = (uint[])_memories[CmPlaybackMemory];
				if(words == null)
				{
					return true;
				}
				uint pattern = CmCaptureTriggerPattern;
				uint last16 = 0;
				int bytesSeen = 0;
				for(int i = 0; i < words.Length; i++)
				{
					for(int b = wordSize - 1; b >= 0; b--)
					{
						last16 = ((last16 << 8) | ((words[i] >> (8 * b)) & 0xFF)) & 0xFFFF;
						bytesSeen++;
						if(bytesSeen >= 2 && last16 == pattern)
						{
							return false;
						}
					}
				}
				return true;
			}
		}
	}
}
