// The downlink's typed hardware members: playback of the IQ image in DownlinkMemory.
using System;

namespace Agilent.BasebandStudio.N5103.Hardware
{
	public abstract partial class HgController
	{
		/// <summary>
		/// The number of 32-bit words of DownlinkMemory the playback repeats.
		/// </summary>
		public uint DownlinkPlaybackLength
		{
			get { return ReadRegister("DownlinkPlaybackLength"); }
			set { WriteRegister("DownlinkPlaybackLength", value); }
		}

		/// <summary>
		/// Plays DownlinkMemory into the IQ data of the CPRI downlink while true.
		/// </summary>
		public bool DownlinkPlaybackEnable
		{
			get { return ReadRegister("DownlinkPlaybackEnable") != 0; }
			set { WriteRegister("DownlinkPlaybackEnable", value ? 1u : 0u); }
		}
	}
}
