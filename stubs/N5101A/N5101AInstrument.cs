// Stand-in for the host program's instrument session, which can't be had (nor the
// instrument). It keeps named registers and memory blocks in memory: what is written reads back,
// and what was never written reads as zero.
namespace Agilent.BasebandStudio.N5101A
{
	using System;
	using System.Collections;

	/// <summary>
	/// A session on the instrument with the given bar code, with named registers and memory blocks.
	/// After Release the session is closed and every access throws.
	/// </summary>
	public class N5101AInstrument
	{
		private string _barCode;
		private bool _isReleased = false;
		private Hashtable _registers = new Hashtable();
		private Hashtable _memories = new Hashtable();
		private object _lock = new object();

		/// <summary>
		/// Opens a session on the instrument with the given bar code.
		/// </summary>
		public N5101AInstrument(string barCode)
		{
			_barCode = barCode;
		}

		/// <summary>
		/// The instrument's bar code.
		/// </summary>
		public string BarCode
		{
			get { return _barCode; }
		}

		/// <summary>
		/// True once Release has closed the session.
		/// </summary>
		public bool IsReleased
		{
			get { lock (_lock) { return _isReleased; } }
		}

		/// <summary>
		/// Closes the session. Calling it again does nothing.
		/// </summary>
		public void Release()
		{
			lock (_lock)
			{
				_isReleased = true;
				_registers.Clear();
				_memories.Clear();
			}
		}

		/// <summary>
		/// This instrument has no licence for a custom FPGA image.
		/// </summary>
		public bool HasCustomImageLicense()
		{
			lock (_lock)
			{
				CheckOpen();
			}
			return false;
		}

		/// <summary>
		/// The value last written to the named register, or 0 if none was.
		/// </summary>
		public uint ReadRegister(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			lock (_lock)
			{
				CheckOpen();
				object value = _registers[name];
				return (value == null) ? 0u : (uint)value;
			}
		}

		/// <summary>
		/// Writes the named register.
		/// </summary>
		public void WriteRegister(string name, uint value)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			lock (_lock)
			{
				CheckOpen();
				_registers[name] = value;
			}
		}

		/// <summary>
		/// Reads count words of the named memory from offset; words never written read 0.
		/// </summary>
		public uint[] ReadMemory(string name, int offset, int count)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset");
			if (count < 0)
				throw new ArgumentOutOfRangeException("count");
			uint[] result = new uint[count];
			lock (_lock)
			{
				CheckOpen();
				uint[] memory = (uint[])_memories[name];
				if (memory != null && offset < memory.Length)
					Array.Copy(memory, offset, result, 0, Math.Min(count, memory.Length - offset));
			}
			return result;
		}

		/// <summary>
		/// Writes data to the named memory from offset; the memory grows as needed.
		/// </summary>
		public void WriteMemory(string name, int offset, uint[] data)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (data == null)
				throw new ArgumentNullException("data");
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset");
			lock (_lock)
			{
				CheckOpen();
				uint[] memory = (uint[])_memories[name];
				int needed = offset + data.Length;
				if (memory == null || memory.Length < needed)
				{
					uint[] grown = new uint[needed];
					if (memory != null)
						Array.Copy(memory, grown, memory.Length);
					memory = grown;
					_memories[name] = memory;
				}
				Array.Copy(data, 0, memory, offset, data.Length);
			}
		}

		private void CheckOpen()
		{
			if (_isReleased)
				throw new InvalidOperationException("The session on N5101A " + _barCode + " has been released.");
		}
	}
}
