// The only way to the instrument: typed members written over named registers and memory blocks.
using System;
using Agilent.BasebandStudio.N5101A;

namespace Agilent.BasebandStudio.N5103.Hardware
{
	/// <summary>
	/// Owns the two-card instrument's image. Every typed member is written over two primitives: named
	/// register read/write, and block read/write of the playback and capture memories. The
	/// members each controller needs are in the HgController.*.cs file of that controller.
	/// </summary>
	public abstract partial class HgController
	{
		/// <summary>Playback memory of the downlink IQ image.</summary>
		public const string DownlinkMemory = "DownlinkPlayback";
		/// <summary>Capture memory of the uplink IQ data.</summary>
		public const string UplinkMemory = "UplinkCapture";
		/// <summary>Playback memory of the C&amp;M data.</summary>
		public const string CmPlaybackMemory = "CmPlayback";
		/// <summary>Capture memory of the received C&amp;M data.</summary>
		public const string CmCaptureMemory = "CmCapture";

		private N5101AInstrument _currentN5101A = null;
		private uint _sfp1Address = 0;
		private uint _sfp2Address = 0;

		#region primitives

		public abstract uint ReadRegister(string name);

		public abstract void WriteRegister(string name, uint value);

		public abstract uint[] ReadMemory(string name, int offset, int count);

		public abstract void WriteMemory(string name, int offset, uint[] data);

		#endregion

		/// <summary>
		/// The instrument in use; null when there is none.
		/// </summary>
		public virtual N5101AInstrument CurrentN5101A
		{
			get { return _currentN5101A; }
			set { _currentN5101A = value; }
		}

		/// <summary>
		/// The bar code of the instrument, or null when there is none.
		/// </summary>
		public string GetHgBarCode()
		{
			if(_currentN5101A == null)
			{
				return null;
			}
			return _currentN5101A.BarCode;
		}

		/// <summary>
		/// Drops the instrument. The host owns and releases it.
		/// </summary>
		public virtual void Dispose()
		{
			_currentN5101A = null;
		}

		/// <summary>
		/// The line rate the image runs at.
		/// </summary>
		public Rate LineRate
		{
			get { return (Rate)ReadRegister("LineRate"); }
			set { WriteRegister("LineRate", (uint)value); }
		}

		/// <summary>
		/// The SFP cage the link uses.
		/// </summary>
		public SfpModuleOption SfpSelect
		{
			get { return (SfpModuleOption)ReadRegister("SfpSelect"); }
			set { WriteRegister("SfpSelect", (uint)value); }
		}

		/// <summary>
		/// Enables the uplink capture. Every set is written, so false then true gives an edge.
		/// </summary>
		public bool EnableCaptureSource
		{
			get { return ReadRegister("CaptureSourceEnable") != 0; }
			set { WriteRegister("CaptureSourceEnable", value ? 1u : 0u); }
		}

		/// <summary>
		/// The sticky capture overflow flag; setting false clears it.
		/// </summary>
		public bool OverflowError
		{
			get { return ReadRegister("OverflowError") != 0; }
			set { WriteRegister("OverflowError", value ? 1u : 0u); }
		}

		/// <summary>
		/// The C&amp;M protocol version the hardware holds.
		/// </summary>
		public ushort CmProtocolVersion
		{
			get { return (ushort)ReadRegister("CmProtocolVersion"); }
			set { WriteRegister("CmProtocolVersion", value); }
		}

		#region SFP serial ID (SFF-8472): the byte offset is written, then the data read

		public bool Sfp1Present
		{
			get { return ReadRegister("Sfp1Present") != 0; }
		}

		public bool Sfp2Present
		{
			get { return ReadRegister("Sfp2Present") != 0; }
		}

		public uint Sfp1Address
		{
			set { _sfp1Address = value; }
		}

		public uint Sfp2Address
		{
			set { _sfp2Address = value; }
		}

		public byte Sfp1Data
		{
			get { return (byte)ReadMemory("Sfp1Eeprom", (int)_sfp1Address, 1)[0]; }
		}

		public byte Sfp2Data
		{
			get { return (byte)ReadMemory("Sfp2Eeprom", (int)_sfp2Address, 1)[0]; }
		}

		#endregion
	}
}
