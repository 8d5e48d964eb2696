// The hardware reached through the instrument.
using System;

namespace Agilent.BasebandStudio.N5103.Hardware
{
	/// <summary>
	/// Reads and writes the registers and memories of the current instrument.
	/// </summary>
	public partial class HgRealHw : HgController
	{
		/// <summary>
		/// The marker offset and trigger correction tables are applied by the marker and timing
		/// measurement controllers, which get the same tables.
		/// </summary>
		public HgRealHw(uint[][][][][] markerOffsetLookup, double[][][][][] triggerCorrectionLookup)
		{
		}

		/// <summary>
		/// True when the instrument holds the licence for this custom image.
		/// </summary>
		public bool HasCustomLicense()
		{
			return CurrentN5101A.HasCustomImageLicense();
		}

		public override uint ReadRegister(string name)
		{
			return CurrentN5101A.ReadRegister(name);
		}

		public override void WriteRegister(string name, uint value)
		{
			CurrentN5101A.WriteRegister(name, value);
		}

		public override uint[] ReadMemory(string name, int offset, int count)
		{
			return CurrentN5101A.ReadMemory(name, offset, count);
		}

		public override void WriteMemory(string name, int offset, uint[] data)
		{
			CurrentN5101A.WriteMemory(name, offset, data);
		}
	}
}
