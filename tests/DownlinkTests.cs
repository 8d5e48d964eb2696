// Tests of the downlink: the playback image, the packed W/B addresses, the carriers allowed,
// the carrier checks and the saved settings.
using System;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;
using Agilent.BasebandStudio.N5103.Downlink;
using Agilent.BasebandStudio.N5103.FrameBuilder;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103.Tests
{
	/// <summary>
	/// The temporary directory is deleted on Dispose; xUnit creates a new instance, and so a new
	/// directory, for every test.
	/// </summary>
	public class DownlinkTests : IDisposable
	{
		private HgSimulated _hg = new HgSimulated(true);
		private DownlinkController _dl = new DownlinkController(null);
		/// <summary>
		/// A unique name per instance keeps tests that write same-named waveform files apart.
		/// </summary>
		private string _dir = Path.Combine(Path.GetTempPath(), "dltest" + Guid.NewGuid().ToString("N"));

		public DownlinkTests()
		{
			Directory.CreateDirectory(_dir);
			// There is no PostLoad here; tests call SetRate to load the settings for a line rate.
			_dl.SetHardwareSystem(_hg);
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		private void SetRate(Rate rate)
		{
			_hg.LineRate = rate;
			// PostLoad makes the controller recompute rate-dependent values such as the packed W/B
			// addresses.
			_dl.PostLoad();
		}

		private string Bin(string name, params short[] iq)
		{
			string path = Path.Combine(_dir, name);
			BinaryWriter w = new BinaryWriter(File.Create(path));
			foreach(short s in iq)
			{
				w.Write(s);
			}
			w.Close();
			return path;
		}

		private string Wfm(string name, string text)
		{
			string path = Path.Combine(_dir, name);
			File.WriteAllText(path, text);
			return path;
		}

		private void Enable(int id, Waveform waveform)
		{
			ACData c = _dl.GetCarrier(id);
			c.WaveformData = waveform;
			c.IsEnabled = true;
		}

		// The container of 2 * width bits at W/B of basic frame n, I and Q bits interleaved from bit 0.
		private static int[] Container(uint[] mem, int wordLength, int n, int w, int b, int width)
		{
			// A basic frame is 16 words of wordLength bits. For example, n = 1, w = 2 and b = 4
			// with 16-bit words give bit 256 + 32 + 4 = 292, which is bit 4 of mem[9].
			long start = (long)n * 16 * wordLength + w * wordLength + b;
			int[] iq = new int[2];
			for(int k = 0; k < 2 * width; k++)
			{
				long bit = start + k;
				if(((mem[bit >> 5] >> (int)(bit & 31)) & 1) != 0)
				{
					iq[k % 2] |= 1 << (k / 2);
				}
			}
			return iq;
		}

		private uint[] Image()
		{
			// Start must have enabled playback; the image is DownlinkPlaybackLength uint words
			// from the start of downlink memory.
			Assert.True(_hg.DownlinkPlaybackEnable);
			return _hg.ReadMemory(HgController.DownlinkMemory, 0, (int)_hg.DownlinkPlaybackLength);
		}

		[Fact]
		public void Start_ImageHoldsEnabledCarriersScaledSamplesAtTheirWB()
		{
			SetRate(Rate.EightX_3_072Mbps);
			_dl.FramePacking = FramePackingOption.Flexible;
			_dl.OperatingState = true;
			// At 8-bit output each 16-bit sample keeps its top byte: 0x1200 → 0x12, −0x3400 →
			// 0xCC, 0x7F00 → 0x7F and −0x8000 → 0x80. The three I/Q pairs repeat every three basic
			// frames.
			Enable(0, new BinWaveform(Bin("a.bin", 0x1200, -0x3400, 0x7F00, -0x8000, 0x0100, 0x0200)));
			_dl.GetCarrier(0).WAddress = 2;
			_dl.GetCarrier(0).BAddress = 4;
			// The blank line is skipped and a comma separates as well as a space, giving two
			// samples; −6.0206 dB halves their amplitude, producing pairs b below.
			Enable(3, new WcdmaWaveform(Wfm("b.wfm", "0.5 -0.25\n\n-1, 1\n")));
			_dl.GetCarrier(3).WAddress = 5;
			_dl.GetCarrier(3).PowerScaling = -6.0206;
			// Carrier 1 gets a waveform but is never enabled, so its slot at W7 stays zero, as
			// does word 0.
			_dl.GetCarrier(1).WaveformData = new BinWaveform(Bin("c.bin", 0x7F00, 0x7F00));
			_dl.GetCarrier(1).WAddress = 7;

			_dl.Start();

			uint[] mem = Image();
			// 38400 basic frames × 16 words × 16 bits / 32 = 307200 uint words.
			Assert.Equal(38400 * 8, mem.Length);
			int[][] a = new int[][] {new int[] {0x12, 0xCC}, new int[] {0x7F, 0x80}, new int[] {0x01, 0x02}};
			int[][] b = new int[][] {new int[] {0x20, 0xF0}, new int[] {0xC0, 0x3F}};
			foreach(int n in new int[] {0, 1, 2, 3, 4, 38399})
			{
				Assert.Equal(a[n % 3], Container(mem, 16, n, 2, 4, 8));
				Assert.Equal(b[n % 2], Container(mem, 16, n, 5, 0, 8));
				Assert.Equal(new int[] {0, 0}, Container(mem, 16, n, 7, 0, 8));
				Assert.Equal(new int[] {0, 0}, Container(mem, 16, n, 0, 0, 8));
			}
		}

		[Fact]
		public void Start_NormalisesThenAlignsLeftOrRightInPackedContainers()
		{
			SetRate(Rate.EightX_3_072Mbps);
			// Normalising scales the peak 0x0400 to full scale 0x7FFF and −0x0100 by the same
			// factor to 0xE000 as 16 bits. In a 20-bit container, left alignment puts these in the
			// top bits (0x7FFF0, 0xE0000) and right alignment in the low bits (0x07FFF, 0x0E000).
			_dl.OutputSampleWidth = 20;
			_dl.Normalize = true;
			_dl.OperatingState = true;
			Enable(0, new BinWaveform(Bin("a.bin", 0x0400, -0x0100)));
			Enable(1, new BinWaveform(Bin("b.bin", 0x0400, -0x0100)));
			_dl.GetCarrier(1).AlignOption = AlignOption.Right;

			_dl.Start();

			uint[] mem = Image();
			Assert.Equal(new int[] {0x7FFF0, 0xE0000}, Container(mem, 16, 0, 1, 0, 20));
			// Packed at 20 bits, each carrier takes 40 bits, so carrier 1 lies 40 bits after
			// carrier 0's W1 B0, at W3 B8.
			Assert.Equal(new int[] {0x07FFF, 0x0E000}, Container(mem, 16, 0, 3, 8, 20));
		}

		[Fact]
		public void PackedFraming_RecalculatesWBOnWidthAndRate_FlexibleKeepsThem()
		{
			int raised = 0;
			_dl.OnWBChanged += delegate { raised++; };
			SetRate(Rate.EightX_3_072Mbps);
			// Loading a rate in packed framing raises OnWBChanged once. At 8-bit width each
			// carrier takes 16 bits, so carrier 3 sits at W4 B0.
			Assert.Equal(1, raised);
			Assert.Equal(4, _dl.GetCarrier(3).WAddress);
			Assert.Equal(0, _dl.GetCarrier(3).BAddress);

			_dl.OutputSampleWidth = 12;
			// At 12 bits each carrier takes 24 bits, putting carrier 1 at W2 B8.
			Assert.Equal(2, raised);
			Assert.Equal(2, _dl.GetCarrier(1).WAddress);
			Assert.Equal(8, _dl.GetCarrier(1).BAddress);

			// At 16X the words are 32 bits wide: carrier 1 sits at W1 B24, and carrier 3 sits 72
			// bits after W1 B0, at W3 B8. Packed addresses cannot be set by hand.
			SetRate(Rate.SixteenX_6_144Mbps);
			Assert.Equal(1, _dl.GetCarrier(1).WAddress);
			Assert.Equal(24, _dl.GetCarrier(1).BAddress);
			Assert.Equal(3, _dl.GetCarrier(3).WAddress);
			Assert.Equal(8, _dl.GetCarrier(3).BAddress);
			Assert.Throws<ArgumentOutOfRangeException>(delegate { _dl.GetCarrier(1).WAddress = 5; });

			// Flexible framing keeps hand-set addresses through a width change and raises no
			// further OnWBChanged.
			_dl.FramePacking = FramePackingOption.Flexible;
			_dl.GetCarrier(1).WAddress = 5;
			_dl.OutputSampleWidth = 8;
			Assert.Equal(5, _dl.GetCarrier(1).WAddress);
			Assert.Equal(3, raised);
		}

		/// <summary>
		/// Each row equals 15 payload words × word length ÷ (2 × width): 15 × 8 ÷ 40 = 3, 15 × 16 ÷
		/// 16 = 15 and 15 × 32 ÷ 40 = 12.
		/// </summary>
		[Theory]
		[InlineData(Rate.FourX_flexCPRI_2_7Mbps, 20, 3)]
		[InlineData(Rate.EightX_3_072Mbps, 8, 15)]
		[InlineData(Rate.SixteenX_6_144Mbps, 20, 12)]
		public void CarriersAllowed_FollowWidthAndRate(Rate rate, int width, int allowed)
		{
			SetRate(rate);
			_dl.OutputSampleWidth = width;
			Assert.Equal(allowed, _dl.NumberOfCarriersAllowed);
		}

		[Fact]
		public void CarrierSetters_RefuseOutOfRangeValuesAndKeepTheOld()
		{
			SetRate(Rate.FourX_flexCPRI_2_7Mbps);
			_dl.FramePacking = FramePackingOption.Flexible;
			ACData c = _dl.GetCarrier(2);
			// At 4X, W of 0 or 16, B of 3 or 8, and power scaling of 1 or −91 dB are all refused.
			// Each refused write leaves the defaults W5, B0 and 0 dB.
			Assert.Throws<ArgumentOutOfRangeException>(delegate { c.WAddress = 0; });
			Assert.Throws<ArgumentOutOfRangeException>(delegate { c.WAddress = 16; });
			Assert.Throws<ArgumentOutOfRangeException>(delegate { c.BAddress = 3; });
			Assert.Throws<ArgumentOutOfRangeException>(delegate { c.BAddress = 8; });
			Assert.Throws<ArgumentOutOfRangeException>(delegate { c.PowerScaling = 1.0; });
			Assert.Throws<ArgumentOutOfRangeException>(delegate { c.PowerScaling = -91.0; });
			Assert.Equal(5, c.WAddress);
			Assert.Equal(0, c.BAddress);
			Assert.Equal(0.0, c.PowerScaling);
			Assert.Throws<ArgumentOutOfRangeException>(delegate { _dl.OutputSampleWidth = 21; });
		}

		[Fact]
		public void Start_RefusesCarrierPastTheFrame_StopsOnDownloadStop_IdleWhenOff()
		{
			// With the operating state off, Start leaves playback disabled, even though carrier 5
			// is past the three carriers that 20-bit 4X allows.
			SetRate(Rate.FourX_flexCPRI_2_7Mbps);
			_dl.OutputSampleWidth = 20;
			Enable(5, new BinWaveform(Bin("a.bin", 1, 1)));
			_dl.Start();
			Assert.False(_hg.DownlinkPlaybackEnable);

			_dl.OperatingState = true;
			Assert.Throws<ApplicationException>(delegate { _dl.Start(); });
			Assert.False(_hg.DownlinkPlaybackEnable);

			_dl.GetCarrier(5).IsEnabled = false;
			Enable(2, new BinWaveform(Bin("b.bin", 1, 1)));
			// After StopDramDownload(true), a Start leaves playback off; after Stop, the next
			// Start plays.
			_dl.StopDramDownload(true);
			_dl.Start();
			Assert.False(_hg.DownlinkPlaybackEnable);
			_dl.Stop();
			_dl.Start();
			Assert.True(_hg.DownlinkPlaybackEnable);
			_dl.Stop();
			Assert.False(_hg.DownlinkPlaybackEnable);
		}

		[Fact]
		public void ExportThenImport_RestoresSettingsAndCarriers()
		{
			_dl.OperatingState = true;
			_dl.OutputSampleWidth = 16;
			_dl.FramePacking = FramePackingOption.Flexible;
			_dl.Normalize = true;
			// The waveform file does not exist, yet export and import keep its path.
			Enable(4, new WcdmaWaveform(Path.Combine(_dir, "gone.wfm")));
			_dl.GetCarrier(4).WAddress = 9;
			_dl.GetCarrier(4).PowerScaling = -3.5;
			_dl.GetCarrier(4).AlignOption = AlignOption.Right;
			// A disabled carrier's waveform is saved and restored too, and the carrier stays
			// disabled; a carrier with no waveform comes back with null.
			_dl.GetCarrier(6).WaveformData = new BinWaveform("x.bin");
			StringBuilder text = new StringBuilder();
			XmlWriter w = XmlWriter.Create(text);
			_dl.Export(w);
			w.Close();

			DownlinkController copy = new DownlinkController(null);
			copy.Import(XmlReader.Create(new StringReader(text.ToString())));

			Assert.True(copy.OperatingState);
			Assert.Equal(16, copy.OutputSampleWidth);
			Assert.Equal(FramePackingOption.Flexible, copy.FramePacking);
			Assert.True(copy.Normalize);
			ACData c = copy.GetCarrier(4);
			Assert.True(c.IsEnabled);
			Assert.IsType<WcdmaWaveform>(c.WaveformData);
			Assert.Equal(Path.Combine(_dir, "gone.wfm"), c.WaveformData.FileName);
			Assert.Equal(9, c.WAddress);
			Assert.Equal(-3.5, c.PowerScaling);
			Assert.Equal(AlignOption.Right, c.AlignOption);
			Assert.IsType<BinWaveform>(copy.GetCarrier(6).WaveformData);
			Assert.False(copy.GetCarrier(6).IsEnabled);
			Assert.Null(copy.GetCarrier(0).WaveformData);
		}
	}
}
