// The base of the waveforms a downlink carrier plays: a file of I/Q samples, one per chip.
using System;

namespace Agilent.BasebandStudio.N5103.FrameBuilder
{
	/// <summary>
	/// A waveform file of I/Q samples, one pair per chip (one per basic frame). The file is read
	/// each time the frame builder needs the samples, not when the waveform is chosen, so a
	/// settings file naming a waveform that has since moved still loads.
	/// </summary>
	public abstract class Waveform
	{
		/// <summary>
		/// Full scale of a sample: the largest 16-bit value.
		/// </summary>
		internal const double FullScale = 32767.0;

		private string _fileName;

		protected Waveform(string fileName)
		{
			_fileName = fileName;
		}

		/// <summary>
		/// The file the samples are read from.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
		}

		/// <summary>
		/// Reads the file. The samples are in units of a 16-bit sample (full scale 32767); a file
		/// that holds no sample or is malformed throws an ApplicationException.
		/// </summary>
		internal abstract void ReadSamples(out double[] i, out double[] q);
	}
}
