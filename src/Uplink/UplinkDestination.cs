// The destinations captured uplink data can go to: PC RAM (for the disk file or the VSA) and the generator copy; BER is the BerController.
using System;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103.Uplink
{
	/// <summary>
	/// A destination of the captured uplink data.
	/// </summary>
	public interface IUplinkDestination
	{
		/// <summary>
		/// Hard reset of capture loading, then loading starts for this destination.
		/// </summary>
		void IntermediateStart();

		/// <summary>
		/// Sets capture loading low.
		/// </summary>
		void IntermediateStop();

		/// <summary>
		/// True while the destination takes data, so the capture source is to be enabled.
		/// </summary>
		bool ReadyForData { get; }
	}

	/// <summary>
	/// The samples go to the PC RAM capture buffer (for the disk file or the VSA). Ready until
	/// the buffer is full.
	/// </summary>
	internal class RamCaptureDestination : IUplinkDestination
	{
		private UplinkController _uplink;
		private bool _loading = false;

		public RamCaptureDestination(UplinkController uplink)
		{
			_uplink = uplink;
		}

		public void IntermediateStart()
		{
			HgController hw = _uplink.Hardware;
			if(hw != null)
			{
				hw.ResetUplinkCapture();
				hw.UplinkCaptureLoading = true;
			}
			_loading = true;
		}

		public void IntermediateStop()
		{
			HgController hw = _uplink.Hardware;
			if(hw != null)
			{
				hw.UplinkCaptureLoading = false;
			}
			_loading = false;
		}

		public bool ReadyForData
		{
			get { return _loading && !_uplink.IsBufferFull; }
		}
	}

	/// <summary>
	/// The hardware copies the captured data to the generator's playback; nothing goes to PC RAM.
	/// </summary>
	internal class GeneratorCopyDestination : IUplinkDestination
	{
		private UplinkController _uplink;
		private bool _loading = false;

		public GeneratorCopyDestination(UplinkController uplink)
		{
			_uplink = uplink;
		}

		public void IntermediateStart()
		{
			HgController hw = _uplink.Hardware;
			if(hw != null)
			{
				hw.ResetUplinkCapture();
				hw.UplinkGeneratorCopy = true;
				hw.UplinkCaptureLoading = true;
			}
			_loading = true;
		}

		public void IntermediateStop()
		{
			HgController hw = _uplink.Hardware;
			if(hw != null)
			{
				hw.UplinkCaptureLoading = false;
				hw.UplinkGeneratorCopy = false;
			}
			_loading = false;
		}

		public bool ReadyForData
		{
			get { return _loading; }
		}
	}
}
