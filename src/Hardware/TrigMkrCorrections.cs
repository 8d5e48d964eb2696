// The built-in trigger and marker correction tables, used when no correction files are applied.
using System;

namespace Agilent.BasebandStudio.N5103.Hardware
{
	/// <summary>
	/// One table per SERDES (1 = PMC, SFP #1; 2 = TLK, SFP #2) and line rate (614.4, 1228.8 and
	/// 2457.6 Mbit/s; the TLK has no 2457.6). The tables hold neutral values: no delay and no
	/// correction, and a marker latency m1 of 1, so the alignment of m1 by minus one gives 0. Each
	/// call returns a fresh array, because the caller changes the marker tables in place.
	/// </summary>
	public class TrigMkrCorrections
	{
		/// <summary>
		/// The number of trigger sources: the trigger correction table is NUM x NUM.
		/// </summary>
		public const int NUM = 11;

		private const int NumCables = 4;
		private const int NumMarkers = 2;
		private const int NumMarkerEvents = 10;

		/// <summary>
		/// [start trigger][stop trigger][d0, d1] in seconds.
		/// </summary>
		private static double[][][] TrigCorr()
		{
			double[][][] table = new double[NUM][][];
			for(int i = 0; i < NUM; i++)
			{
				table[i] = new double[NUM][];
				for(int j = 0; j < NUM; j++)
				{
					table[i][j] = new double[2];
				}
			}
			return table;
		}

		/// <summary>
		/// [N5103_N5101A_CableID][d0, d1] in seconds.
		/// </summary>
		private static double[][] TrigDelay()
		{
			double[][] table = new double[NumCables][];
			for(int i = 0; i < NumCables; i++)
			{
				table[i] = new double[2];
			}
			return table;
		}

		/// <summary>
		/// [marker][m1, d0, d1][MarkerEventType] in Tc/32 counts.
		/// </summary>
		private static uint[][][] MkrCorr()
		{
			uint[][][] table = new uint[NumMarkers][][];
			for(int g = 0; g < NumMarkers; g++)
			{
				table[g] = new uint[3][];
				for(int k = 0; k < 3; k++)
				{
					table[g][k] = new uint[NumMarkerEvents];
				}
				for(int e = 0; e < NumMarkerEvents; e++)
				{
					table[g][0][e] = 1;
				}
			}
			return table;
		}

		public static double[][][] TrigCorrSerdes1Rate6144() { return TrigCorr(); }
		public static double[][][] TrigCorrSerdes1Rate12288() { return TrigCorr(); }
		public static double[][][] TrigCorrSerdes1Rate24576() { return TrigCorr(); }
		public static double[][][] TrigCorrSerdes2Rate6144() { return TrigCorr(); }
		public static double[][][] TrigCorrSerdes2Rate12288() { return TrigCorr(); }

		public static double[][] TrigDelaySerdes1Rate6144() { return TrigDelay(); }
		public static double[][] TrigDelaySerdes1Rate12288() { return TrigDelay(); }
		public static double[][] TrigDelaySerdes1Rate24576() { return TrigDelay(); }
		public static double[][] TrigDelaySerdes2Rate6144() { return TrigDelay(); }
		public static double[][] TrigDelaySerdes2Rate12288() { return TrigDelay(); }

		public static uint[][][] MkrCorrSerdes1Rate6144() { return MkrCorr(); }
		public static uint[][][] MkrCorrSerdes1Rate12288() { return MkrCorr(); }
		public static uint[][][] MkrCorrSerdes1Rate24576() { return MkrCorr(); }
		public static uint[][][] MkrCorrSerdes2Rate6144() { return MkrCorr(); }
		public static uint[][][] MkrCorrSerdes2Rate12288() { return MkrCorr(); }
	}
}
