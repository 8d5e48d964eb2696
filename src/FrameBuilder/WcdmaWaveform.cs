// A .wfm waveform: a text file of one I/Q pair per chip.
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace Agilent.BasebandStudio.N5103.FrameBuilder
{
	/// <summary>
	/// A .wfm WCDMA waveform file. Nothing fixes its layout, so it is the plainest one: a text
	/// file with one chip per line, I then Q as decimal numbers (invariant culture) separated by
	/// spaces, tabs or a comma, full scale being 1.0; blank lines are skipped.
	/// </summary>
	public class WcdmaWaveform : Waveform
	{
		private static readonly char[] Separators = new char[] {' ', '\t', ','};

		/// <summary>
		/// A waveform read from fileName when the downlink image is built.
		/// </summary>
		public WcdmaWaveform(string fileName) : base(fileName)
		{
		}

		internal override void ReadSamples(out double[] i, out double[] q)
		{
			ArrayList iList = new ArrayList();
			ArrayList qList = new ArrayList();
			StreamReader reader = File.OpenText(FileName);
			try
			{
				int lineNumber = 0;
				string line;
				while((line = reader.ReadLine()) != null)
				{
					lineNumber++;
					string[] fields = line.Split(Separators);
					ArrayList values = new ArrayList();
					foreach(string field in fields)
					{
						if(field.Length > 0)
						{
							values.Add(field);
						}
					}
					if(values.Count == 0)
					{
						continue;
					}
					double iValue;
					double qValue;
					if(values.Count != 2 ||
						!Double.TryParse((string)values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out iValue) ||
						!Double.TryParse((string)values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out qValue))
					{
						throw new ApplicationException("Line " + lineNumber + " of the WCDMA waveform " + FileName +
							" is not an I and a Q value.");
					}
					iList.Add(iValue * FullScale);
					qList.Add(qValue * FullScale);
				}
			}
			finally
			{
				reader.Close();
			}
			if(iList.Count == 0)
			{
				throw new ApplicationException("The WCDMA waveform " + FileName + " holds no sample.");
			}
			i = (double[])iList.ToArray(typeof(double));
			q = (double[])qList.ToArray(typeof(double));
		}
	}
}
