// A .bin waveform: 16-bit I then 16-bit Q per chip, as RETest's test generators write them.
using System;
using System.IO;

namespace Agilent.BasebandStudio.N5103.FrameBuilder
{
	/// <summary>
	/// A .bin waveform file: per chip a signed 16-bit I then a signed 16-bit Q, each little-endian
	/// (as BinaryWriter writes a short). An 8-bit sample written as a zero byte then the sample
	/// byte, as RETest's generators do, is thus the sample in the top byte.
	/// </summary>
	public class BinWaveform : Waveform
	{
		/// <summary>
		/// A waveform read from fileName when the downlink image is built.
		/// </summary>
		public BinWaveform(string fileName) : base(fileName)
		{
		}

		internal override void ReadSamples(out double[] i, out double[] q)
		{
			FileStream stream = File.OpenRead(FileName);
			try
			{
				if(stream.Length == 0 || stream.Length % 4 != 0)
				{
					throw new ApplicationException("The BIN waveform " + FileName +
						" must hold 4 bytes (16-bit I, 16-bit Q) per chip; it has " + stream.Length + " bytes.");
				}
				int count = (int)(stream.Length / 4);
				i = new double[count];
				q = new double[count];
				BinaryReader reader = new BinaryReader(stream);
				for(int n = 0; n < count; n++)
				{
					i[n] = reader.ReadInt16();
					q[n] = reader.ReadInt16();
				}
			}
			finally
			{
				stream.Close();
			}
		}
	}
}
