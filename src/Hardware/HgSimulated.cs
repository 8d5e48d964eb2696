// The hardware kept in memory, for a simulated system.
using System;
using System.Collections;

namespace Agilent.BasebandStudio.N5103.Hardware
{
	/// <summary>
	/// Keeps the registers and memories in memory: what was written reads back, and what was never
	/// written reads 0, so there is no SFP module, demodulator or trigger input. With loopback the
	/// CPRI link is looped: what is played back (IQ image, C&amp;M) comes back as captured.
	/// </summary>
	public partial class HgSimulated : HgController
	{
		private bool _loopback;
		private Hashtable _registers = new Hashtable();
		private Hashtable _memories = new Hashtable();

		public HgSimulated(bool loopback)
		{
			_loopback = loopback;
		}

		public override uint ReadRegister(string name)
		{
			object value = _registers[name];
			if(value == null)
			{
				return 0;
			}
			return (uint)value;
		}

		public override void WriteRegister(string name, uint value)
		{
			_registers[name] = value;
		}

		public override uint[] ReadMemory(string name, int offset, int count)
		{
			if(_loopback && name == UplinkMemory)
			{
				name = DownlinkMemory;
			}
			else if(_loopback && name == CmCaptureMemory)
			{
				name = CmPlaybackMemory;
			}
			uint[] memory = (uint[])_memories[name];
			uint[] data = new uint[count];
			if(memory != null && offset < memory.Length)
			{
				Array.Copy(memory, offset, data, 0, Math.Min(count, memory.Length - offset));
			}
			return data;
		}

		public override void WriteMemory(string name, int offset, uint[] data)
		{
			uint[] memory = (uint[])_memories[name];
			if(memory == null || memory.Length < offset + data.Length)
			{
				uint[] grown = new uint[offset + data.Length];
				if(memory != null)
				{
					Array.Copy(memory, grown, memory.Length);
				}
				memory = grown;
				_memories[name] = memory;
			}
			Array.Copy(data, 0, memory, offset, data.Length);
		}
	}
}
