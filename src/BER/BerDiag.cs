// The BER demodulator's diagnostic settings, offered when diagnostic.txt is beside the program.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Agilent.BasebandStudio.N5103.BER
{
	/// <summary>
	/// Diagnostic settings of the demodulator. They are applied when the demodulator starts and
	/// are not saved with the settings.
	/// </summary>
	public class BerDiag
	{
		private bool _masterSwitch;
		private BerDiagDemodCapture _demodBitCapture = BerDiagDemodCapture.Disabled;
		private string _fileName = "";
		private bool _phaseCompenOff = false;
		private int _dpdchSlotFormat = 2;
		private double _pn9SyncThresh = 0.5;
		private bool _frameAccumulationDiagMode = false;
		private int _frameAccumulationNumOfAcc = 0;
		private int _frameAccumulationNumOfRetry = 0;
		private bool _regSetManual = false;
		private string[] _regs = new string[] {"0", "0", "0", "0", "0", "0"};

		internal BerDiag()
		{
			string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			_masterSwitch = File.Exists(Path.Combine(folder, "diagnostic.txt"));
		}

		/// <summary>
		/// True in diagnostic mode (diagnostic.txt beside the program): the diagnostic settings
		/// are offered and applied.
		/// </summary>
		public bool MasterSwitch
		{
			get { return _masterSwitch; }
		}

		/// <summary>
		/// Dump of the demodulated DPDCH bits of a BER measurement to FileName, as bin or txt.
		/// </summary>
		public BerDiagDemodCapture DiagSwDemodBitCapture
		{
			get { return _demodBitCapture; }
			set { _demodBitCapture = value; }
		}

		/// <summary>
		/// The file the demodulated bits are dumped to.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		/// <summary>
		/// Turns the demodulator's phase compensation off.
		/// </summary>
		public bool DiagSwDemodPhaseCompenOff
		{
			get { return _phaseCompenOff; }
			set { _phaseCompenOff = value; }
		}

		/// <summary>
		/// The DPDCH slot format [0...6] the demodulator uses in diagnostic mode.
		/// </summary>
		public int DiagDpcchSlotFormat
		{
			get { return _dpdchSlotFormat; }
			set
			{
				if(value < 0 || value > 6)
				{
					throw new ArgumentOutOfRangeException("DiagDpcchSlotFormat", value, "The slot format must be 0 to 6.");
				}
				_dpdchSlotFormat = value;
			}
		}

		/// <summary>
		/// PN9 sync threshold, 0 to 1.
		/// </summary>
		public double DiagPn9SyncThresh
		{
			get { return _pn9SyncThresh; }
			set
			{
				if(value < 0.0 || value > 1.0)
				{
					throw new ArgumentOutOfRangeException("DiagPn9SyncThresh", value, "The PN9 sync threshold must be 0 to 1.");
				}
				_pn9SyncThresh = value;
			}
		}

		/// <summary>
		/// The frame accumulation diagnostic mode of the sync.
		/// </summary>
		public bool DiagSwFrameAccumulationDiagMode
		{
			get { return _frameAccumulationDiagMode; }
			set { _frameAccumulationDiagMode = value; }
		}

		/// <summary>
		/// X of the 2^X frames accumulated for sync, 0 to 8.
		/// </summary>
		public int DiagSwFrameAccumulationNumOfAcc
		{
			get { return _frameAccumulationNumOfAcc; }
			set
			{
				if(value < 0 || value > 8)
				{
					throw new ArgumentOutOfRangeException("DiagSwFrameAccumulationNumOfAcc", value, "The accumulation number must be 0 to 8.");
				}
				_frameAccumulationNumOfAcc = value;
			}
		}

		/// <summary>
		/// Retries of the frame accumulation, 0 or more.
		/// </summary>
		public int DiagSwFrameAccumulationNumOfRetry
		{
			get { return _frameAccumulationNumOfRetry; }
			set
			{
				if(value < 0)
				{
					throw new ArgumentOutOfRangeException("DiagSwFrameAccumulationNumOfRetry", value, "The retry number must be 0 or more.");
				}
				_frameAccumulationNumOfRetry = value;
			}
		}

		/// <summary>
		/// Writes the demodulator registers 103 to 105 from the values below before the
		/// demodulator starts.
		/// </summary>
		public bool DiagSwRegSetManual
		{
			get { return _regSetManual; }
			set { _regSetManual = value; }
		}

		/// <summary>Upper 32 bits of register 103, in hex.</summary>
		public string DiagReg103H
		{
			get { return _regs[0]; }
			set { _regs[0] = CheckHex(value); }
		}

		/// <summary>Lower 32 bits of register 103, in hex.</summary>
		public string DiagReg103L
		{
			get { return _regs[1]; }
			set { _regs[1] = CheckHex(value); }
		}

		/// <summary>Upper 32 bits of register 104, in hex.</summary>
		public string DiagReg104H
		{
			get { return _regs[2]; }
			set { _regs[2] = CheckHex(value); }
		}

		/// <summary>Lower 32 bits of register 104, in hex.</summary>
		public string DiagReg104L
		{
			get { return _regs[3]; }
			set { _regs[3] = CheckHex(value); }
		}

		/// <summary>Upper 32 bits of register 105, in hex.</summary>
		public string DiagReg105H
		{
			get { return _regs[4]; }
			set { _regs[4] = CheckHex(value); }
		}

		/// <summary>Lower 32 bits of register 105, in hex.</summary>
		public string DiagReg105L
		{
			get { return _regs[5]; }
			set { _regs[5] = CheckHex(value); }
		}

		/// <summary>
		/// Register 103 + index / 2, upper half for an even index.
		/// </summary>
		internal uint RegisterValue(int index)
		{
			return uint.Parse(_regs[index], NumberStyles.HexNumber);
		}

		private static string CheckHex(string value)
		{
			uint.Parse(value, NumberStyles.HexNumber);
			return value;
		}
	}
}
