// Builds the CPRI downlink playback image: each carrier's AxC container at its W/B address.
using System;
using System.Collections;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103.FrameBuilder
{
	/// <summary>
	/// Builds the image the playback memory holds: one basic frame per chip, each of
	/// WORDS_PER_BASIC_FRAME words of the line rate's word length (8, 16 or 32 bits at 614.4,
	/// 1228.8 or 2457.6 Mbit/s), word 0 being the control word (left zero). Bit address
	/// W * word length + B of a basic frame is bit (address mod 32) of 32-bit memory word
	/// (address / 32) from the frame's start, so the bytes of a basic frame are in the order of
	/// RETest's DRAM image generators. An AxC container is the I and Q sample bits interleaved
	/// from the least significant: I0 Q0 I1 Q1 ... The image is a whole number of 10 ms radio
	/// frames long, enough for the longest waveform; a shorter waveform repeats from its start.
	/// </summary>
	public class FrameBuilder
	{
		/// <summary>
		/// The number of antenna carriers the downlink has.
		/// </summary>
		public const int MAX_NUM_CARRIERS = 15;

		/// <summary>
		/// Words in a basic frame: the control word then 15 words of IQ data.
		/// </summary>
		public const int WORDS_PER_BASIC_FRAME = 16;

		/// <summary>
		/// Basic frames (chips) in a 10 ms radio frame: 150 hyperframes of 256.
		/// </summary>
		public const int BASIC_FRAMES_PER_RADIO_FRAME = 38400;

		private Rate _rate;
		private int _sampleWidth;
		private int _wordLength;
		private int _chips = 0;
		private ArrayList _starts = new ArrayList();
		private ArrayList _containers = new ArrayList();

		/// <summary>
		/// A builder of frames at the line rate with I and Q samples of sampleWidth bits.
		/// </summary>
		public FrameBuilder(Rate rate, int sampleWidth)
		{
			_rate = rate;
			_sampleWidth = sampleWidth;
			_wordLength = GetWordLength(rate);
		}

		#region Frame geometry

		/// <summary>
		/// The word length in bits at the line rate: 8, 16 or 32.
		/// </summary>
		public static int GetWordLength(Rate rate)
		{
			return 8 << (int)rate;
		}

		/// <summary>
		/// How many AxC containers of 2 * sampleWidth bits the 15 IQ words of a basic frame hold,
		/// at most MAX_NUM_CARRIERS.
		/// </summary>
		public static int GetNumberOfCarriersAllowed(Rate rate, int sampleWidth)
		{
			int fit = (WORDS_PER_BASIC_FRAME - 1) * GetWordLength(rate) / (2 * sampleWidth);
			return Math.Min(fit, MAX_NUM_CARRIERS);
		}

		/// <summary>
		/// The W/B address of a carrier's container with packed framing: the containers follow
		/// each other from word 1, bit 0, in ascending AxC order.
		/// </summary>
		public static void GetPackedAddress(Rate rate, int sampleWidth, int carrierID, out int wAddress, out int bAddress)
		{
			int wordLength = GetWordLength(rate);
			int offset = carrierID * 2 * sampleWidth;
			wAddress = 1 + offset / wordLength;
			bAddress = offset % wordLength;
		}

		#endregion

		#region Building

		/// <summary>
		/// Reads the carrier's waveform and adds its container at W/B. Each sample is normalised
		/// to full scale when asked, scaled by powerScaling dB, rounded and limited to 16 bits,
		/// then fitted to the sample width as align says. A container that does not lie within
		/// the IQ data of the basic frame throws an ApplicationException.
		/// </summary>
		public void AddCarrier(int carrierID, Waveform waveform, int wAddress, int bAddress,
			double powerScaling, bool normalize, AlignOption align)
		{
			int start = wAddress * _wordLength + bAddress;
			int end = start + 2 * _sampleWidth;
			if(wAddress < 1 || bAddress < 0 || bAddress >= _wordLength || end > WORDS_PER_BASIC_FRAME * _wordLength)
			{
				throw new ApplicationException("AxC " + carrierID + " does not fit in the basic frame: its " +
					(2 * _sampleWidth) + "-bit container at W " + wAddress + ", B " + bAddress +
					" runs past the IQ data of " + (WORDS_PER_BASIC_FRAME - 1) + " words of " + _wordLength +
					" bits (" + GetNumberOfCarriersAllowed(_rate, _sampleWidth) + " carriers fit at this sample width and line rate).");
			}
			if(waveform == null)
			{
				throw new ApplicationException("AxC " + carrierID + " is enabled but has no waveform file.");
			}

			double[] i;
			double[] q;
			waveform.ReadSamples(out i, out q);
			double factor = Math.Pow(10.0, powerScaling / 20.0);
			if(normalize)
			{
				double peak = 0.0;
				for(int n = 0; n < i.Length; n++)
				{
					peak = Math.Max(peak, Math.Max(Math.Abs(i[n]), Math.Abs(q[n])));
				}
				if(peak > 0.0)
				{
					factor *= Waveform.FullScale / peak;
				}
			}

			ulong[] containers = new ulong[i.Length];
			for(int n = 0; n < i.Length; n++)
			{
				uint iBits = Fit(ToSample(i[n] * factor), align);
				uint qBits = Fit(ToSample(q[n] * factor), align);
				ulong container = 0;
				for(int k = 0; k < _sampleWidth; k++)
				{
					container |= (ulong)((iBits >> k) & 1u) << (2 * k);
					container |= (ulong)((qBits >> k) & 1u) << (2 * k + 1);
				}
				containers[n] = container;
			}
			_starts.Add(start);
			_containers.Add(containers);
			_chips = Math.Max(_chips, containers.Length);
		}

		/// <summary>
		/// The number of basic frames the image holds: the longest waveform's chips rounded up to
		/// whole radio frames, at least one radio frame.
		/// </summary>
		public int BasicFrameCount
		{
			get
			{
				int radioFrames = Math.Max(1, (_chips + BASIC_FRAMES_PER_RADIO_FRAME - 1) / BASIC_FRAMES_PER_RADIO_FRAME);
				return radioFrames * BASIC_FRAMES_PER_RADIO_FRAME;
			}
		}

		/// <summary>
		/// The image of BasicFrameCount basic frames, as 32-bit memory words.
		/// </summary>
		public uint[] BuildImage()
		{
			long frameBits = WORDS_PER_BASIC_FRAME * _wordLength;
			int frames = BasicFrameCount;
			uint[] image = new uint[frames * frameBits / 32];
			int containerBits = 2 * _sampleWidth;
			for(int c = 0; c < _containers.Count; c++)
			{
				int start = (int)_starts[c];
				ulong[] containers = (ulong[])_containers[c];
				for(int frame = 0; frame < frames; frame++)
				{
					WriteBits(image, frame * frameBits + start, containers[frame % containers.Length], containerBits);
				}
			}
			return image;
		}

		#endregion

		#region Samples

		/// <summary>
		/// Rounds to the nearest 16-bit value, limited to the 16-bit range.
		/// </summary>
		private static int ToSample(double value)
		{
			double rounded = Math.Round(value);
			if(rounded > Int16.MaxValue)
			{
				return Int16.MaxValue;
			}
			if(rounded < Int16.MinValue)
			{
				return Int16.MinValue;
			}
			return (int)rounded;
		}

		/// <summary>
		/// The sampleWidth bits of a 16-bit sample: Left shifts it so the top bits line up,
		/// Right keeps it in the bottom bits with zeros above.
		/// </summary>
		private uint Fit(int sample, AlignOption align)
		{
			uint mask = (uint)((1L << _sampleWidth) - 1);
			if(align == AlignOption.Left)
			{
				if(_sampleWidth <= 16)
				{
					return (uint)(sample >> (16 - _sampleWidth)) & mask;
				}
				return (uint)(sample << (_sampleWidth - 16)) & mask;
			}
			return (uint)(ushort)sample & mask;
		}

		/// <summary>
		/// Writes the low count bits of value from bit address bit of the image.
		/// </summary>
		private static void WriteBits(uint[] image, long bit, ulong value, int count)
		{
			while(count > 0)
			{
				int index = (int)(bit >> 5);
				int shift = (int)(bit & 31);
				int n = Math.Min(count, 32 - shift);
				uint mask = (uint)(((1UL << n) - 1) << shift);
				image[index] = (image[index] & ~mask) | ((uint)(value << shift) & mask);
				value >>= n;
				bit += n;
				count -= n;
			}
		}

		#endregion
	}
}
