// Tests of the C&M and timing measurement controllers over a simulated loopback.
using System;
using System.Collections;
using System.IO;
using Agilent.BasebandStudio.N5103.CAndM;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.TimingMeasurement;
using Xunit;

namespace Agilent.BasebandStudio.N5103.Tests
{
	/// <summary>
	/// Each test builds its own controller over a simulated hardware system created with true,
	/// which these tests use as a loopback, so whatever is sent comes back as received data.
	/// </summary>
	public class CAndMTimingTests
	{
		/// <summary>
		/// Number of 16-bit words in one frame, so a C&amp;M file or capture of N frames is 2 ×
		/// 38400 × N bytes.
		/// </summary>
		private const int WordsPerFrame = 38400;
		/// <summary>
		/// Seconds per count of the timing-measurement counter, 1/122,880,000 s; 122880 counts
		/// therefore make exactly 1 ms.
		/// </summary>
		private const double CountPeriod = 1.0 / 122880000.0;

		/// <summary>
		/// Names of the controller events in the order they were raised, so a test can assert the
		/// exact sequence.
		/// </summary>
		private ArrayList _events = new ArrayList();

		/// <summary>
		/// The line rate is set before PostLoad so that the controller loads its rate-dependent
		/// settings from it. IsProcessing must be true, or sends are refused.
		/// </summary>
		private CAndMController NewCAndM(HgSimulated hg, Rate rate)
		{
			hg.LineRate = rate;
			CAndMController c = new CAndMController(null, null, null);
			c.MessageMonitorModel = new MessageMonitorModel();
			c.SetHardwareSystem(hg);
			c.PostLoad();
			c.IsProcessing = true;
			c.OnCAndMSendCompleted += delegate(object s, EventArgs e) { _events.Add("sent"); };
			c.OnCAndMReceiveCompleted += delegate(object s, EventArgs e) { _events.Add("received"); };
			c.CAndMReceiveActiveChanged += delegate(object s, CAndMReceiveActiveChangedEventArgs e) { _events.Add(e.IsActive() ? "active" : "inactive"); };
			// A model change with arguments other than EventArgs.Empty is logged as "other", so
			// only the plain data update counts as "model".
			c.GetCAndMReceivedModel().OnModelChanged += delegate(object s, EventArgs e) { _events.Add(e == EventArgs.Empty ? "model" : "other"); };
			return c;
		}

		/// <summary>What RETest's processing loop does with a queued send.</summary>
		private static void PlayQueued(CAndMController c)
		{
			// A queued send gives a non-null result, and the wait must finish before EndPlaybackCM
			// and CaptureCAndM read back what came over the loopback.
			IAsyncResult r = c.BeginPlaybackCM();
			Assert.NotNull(r);
			r.AsyncWaitHandle.WaitOne();
			c.EndPlaybackCM(r);
			c.CaptureCAndM();
			// One playback must empty the queue, so a second Begin returns null.
			Assert.Null(c.BeginPlaybackCM());
		}

		private static string TempFile(byte[] data)
		{
			string name = Path.GetTempFileName();
			File.WriteAllBytes(name, data);
			return name;
		}

		[Fact]
		public void CAndMFileSentComesBackOverLoopbackAndSavesAsTheSameCmbin()
		{
			CAndMController c = NewCAndM(new HgSimulated(true), Rate.EightX_3_072Mbps);
			// Two frames of random bytes with a fixed seed, so that a failure repeats.
			byte[] file = new byte[2 * WordsPerFrame * 2];
			new Random(5).NextBytes(file);
			c.CAndMFile = TempFile(file);
			c.CaptureNumberUmtsFrames = 2;

			Assert.True(c.SendCAndMFile());
			PlayQueued(c);

			// The send completes before capture starts, and the received model is updated before
			// the receive-completed event and before capture goes inactive.
			Assert.Equal(new string[] { "sent", "active", "model", "received", "inactive" }, (string[])_events.ToArray(typeof(string)));
			string saved = Path.GetTempFileName();
			c.SaveBinDataToFile(saved);
			Assert.Equal(file, File.ReadAllBytes(saved));
			string[] lines = c.GetCAndMReceivedModel().ReceivedData;
			// Sixteen words per text line: 2 × 38400 / 16 = 4800 lines.
			Assert.Equal(2 * WordsPerFrame / 16, lines.Length);
			// The prefix "Frame 0 HFN 000 CW 000: " is 24 characters, and the first two words as
			// "XXXX XXXX" add 9, giving the 33 compared.
			Assert.Equal(String.Format("Frame 0 HFN 000 CW 000: {0:X2}{1:X2} {2:X2}{3:X2}", file[0], file[1], file[2], file[3]), lines[0].Substring(0, 33));
			c.SaveTxtDataToFile(saved);
			Assert.Equal(lines, File.ReadAllLines(saved));
		}

		[Fact]
		public void HdlcCommandAndVendorDataGoToTheirSubchannelsOfTheStartingHyperframe()
		{
			CAndMController c = NewCAndM(new HgSimulated(true), Rate.FourX_flexCPRI_2_7Mbps);
			c.HdlcCommand = "12345678";
			c.VendorSpecificData = "12345678 9abcdef0";
			c.StartingHfn = 3;

			Assert.True(c.SendHdlcCommand());
			PlayQueued(c);

			// The capture holds 2 × 38400 bytes, one frame of words, all zero except the
			// subchannel bytes set below.
			byte[] expected = new byte[2 * WordsPerFrame];
			// Starting HFN 3 puts the data 3 × 256 = 768 bytes in, and each of the four command
			// bytes lies 64 bytes further on, at offsets 1 and 16. The second vendor word goes at
			// offset 17; the first vendor word equals the command, so offset 16 matches either.
			int h = 3 * 256;
			byte[] command = { 0x12, 0x34, 0x56, 0x78 };
			byte[] vendor2 = { 0x9a, 0xbc, 0xde, 0xf0 };
			for(int xs = 0; xs < 4; xs++)
			{
				expected[h + 64 * xs + 1] = command[xs];
				expected[h + 64 * xs + 16] = command[xs];
				expected[h + 64 * xs + 17] = vendor2[xs];
			}
			string saved = Path.GetTempFileName();
			c.SaveBinDataToFile(saved);
			Assert.Equal(expected, File.ReadAllBytes(saved));
		}

		[Fact]
		public void BadSendsAreRefusedOrThrowAndQueueNothing()
		{
			CAndMController c = NewCAndM(new HgSimulated(true), Rate.EightX_3_072Mbps);
			// Here, at 8X with no vendor data, twelve digits, eight digits and sixteen characters
			// with one non-hex are all refused, while the 4X test above accepts eight digits with
			// vendor data set.
			c.HdlcCommand = "123456789abc";
			Assert.Throws<ArgumentException>(delegate { c.SendHdlcCommand(); });
			c.HdlcCommand = "12345678";
			Assert.Throws<ArgumentException>(delegate { c.SendHdlcCommand(); });
			c.HdlcCommand = "123456789abcdefg";
			Assert.Throws<ArgumentException>(delegate { c.SendHdlcCommand(); });
			c.HdlcCommand = "123456789abcdef0";
			// A valid sixteen-digit command is still refused when the vendor data has only four
			// hex digits.
			c.VendorSpecificData = "1234";
			Assert.Throws<ArgumentException>(delegate { c.SendHdlcCommand(); });

			// With no C&M file set, the send returns false instead of throwing.
			Assert.False(c.SendCAndMFile());
			// One word short of a frame, and nine frames, are both outside the accepted file size.
			c.CAndMFile = TempFile(new byte[2 * WordsPerFrame - 2]);
			Assert.Throws<ApplicationException>(delegate { c.SendCAndMFile(); });
			c.CAndMFile = TempFile(new byte[2 * WordsPerFrame * 9]);
			Assert.Throws<ApplicationException>(delegate { c.SendCAndMFile(); });
			// Adding a suffix to an existing temporary name gives a path that does not exist.
			c.CAndMFile = c.CAndMFile + ".missing";
			Assert.Throws<FileNotFoundException>(delegate { c.SendCAndMFile(); });

			c.VendorSpecificData = "";
			// With processing off, a valid send returns false and nothing is queued for playback.
			c.IsProcessing = false;
			Assert.False(c.SendHdlcCommand());
			Assert.Null(c.BeginPlaybackCM());
		}

		[Fact]
		public void BitRateAndFramesFollowTheLineRate()
		{
			HgSimulated hg = new HgSimulated(true);
			CAndMController c = NewCAndM(hg, Rate.FourX_flexCPRI_2_7Mbps);
			// 960000 is refused at 4X, while 240000 is accepted.
			Assert.Throws<ArgumentException>(delegate { c.BitRate = 960000; });
			c.BitRate = 240000;

			// In Manual, the chosen rate survives a line-rate change to 8X.
			c.BitRateAdjustment = BitRateAdjustment.Manual;
			hg.LineRate = Rate.EightX_3_072Mbps;
			c.PostLoad();
			Assert.Equal(240000.0, c.BitRate);

			// In Auto, a change to 16X picks 1920000, writes the matching HDLC rate to hardware
			// and lowers the capture length to 7 frames; a later write of 8 is clamped to 7 as
			// well.
			c.BitRateAdjustment = BitRateAdjustment.Auto;
			c.CaptureNumberUmtsFrames = 8;
			hg.LineRate = Rate.SixteenX_6_144Mbps;
			c.PostLoad();
			Assert.Equal(1920000.0, c.BitRate);
			Assert.Equal(HdlcRate._1920k, hg.CmHdlcRate);
			Assert.Equal((ushort)7, c.CaptureNumberUmtsFrames);
			c.CaptureNumberUmtsFrames = 8;
			Assert.Equal((ushort)7, c.CaptureNumberUmtsFrames);

			// Manual does not keep 1920000 at 4X; after reload the test expects 480000.
			c.BitRateAdjustment = BitRateAdjustment.Manual;
			hg.LineRate = Rate.FourX_flexCPRI_2_7Mbps;
			c.PostLoad();
			Assert.Equal(480000.0, c.BitRate);

			// Collects each Achieved change; two status updates with nothing changed between them
			// must report it only once.
			ArrayList achieved = new ArrayList();
			c.ControllerModel.OnModelChanged += delegate(object s, EventArgs e)
			{
				CAndMEventArgs a = e as CAndMEventArgs;
				if(a != null && a.ParamChanged == CAndMParam.Achieved)
				{
					achieved.Add(c.HdlcBitRateAchieved);
				}
			};
			c.HWStatusUpdate();
			c.HWStatusUpdate();
			Assert.Equal(new object[] { 480000.0 }, achieved.ToArray());
		}

		[Fact]
		public void PatternTriggeredCaptureWaitsForThePatternOrTimesOut()
		{
			CAndMController c = NewCAndM(new HgSimulated(true), Rate.EightX_3_072Mbps);
			// The trigger pattern is written in binary digits, so "7E7E" is refused;
			// 0001001000110100 is 0x1234.
			Assert.Throws<ArgumentException>(delegate { c.CaptureTriggerPattern = "7E7E"; });
			c.CaptureTriggerMode = CmUplinkTriggerModeOption.PatternBased;
			c.CaptureTriggerPattern = "0001001000110100";
			c.CaptureTimeout = 20;
			c.CaptureOnly = true;

			// With nothing sent, the capture goes active, waits CaptureTimeout, goes inactive and
			// keeps no data.
			c.ReceiveCAndM();
			Assert.Equal(new string[] { "active", "inactive" }, (string[])_events.ToArray(typeof(string)));
			Assert.Empty(c.GetCAndMReceivedModel().ReceivedData);

			// The command holds the word 1234, which matches the pattern and triggers the capture;
			// afterwards capture-only is cleared.
			c.HdlcCommand = "0000 1234 0000 0000";
			Assert.True(c.SendHdlcCommand());
			_events.Clear();
			PlayQueued(c);
			Assert.True(_events.Contains("received"));
			Assert.False(c.CaptureOnly);
		}

		/// <summary>
		/// Tables are indexed [sfp][rate][start][stop], each entry being {d0, d1} in seconds. SFP 2
		/// at the third rate has no table, and SFP 1 at the second rate gets a 2 ns to 10 ns entry
		/// for DlBasicFrame to UlBasicFrame.
		/// </summary>
		private static double[][][][][] CorrectionTables()
		{
			double[][][][][] tables = new double[2][][][][];
			for(int sfp = 0; sfp < 2; sfp++)
			{
				tables[sfp] = new double[3][][][];
				for(int rate = 0; rate < 3; rate++)
				{
					tables[sfp][rate] = TrigMkrCorrections.TrigCorrSerdes1Rate12288();
				}
			}
			tables[1][2] = null;
			tables[0][1][(int)TriggerSource.DlBasicFrame][(int)TriggerSource.UlBasicFrame] = new double[] { 2e-9, 10e-9 };
			return tables;
		}

		[Fact]
		public void UncertaintyComesFromTheTriggerPairAtTheSfpAndRate()
		{
			HgSimulated hg = new HgSimulated(true);
			TMController tm = new TMController(null, null, CorrectionTables(), null);
			tm.SetHardwareSystem(hg);
			tm.StartTriggerSource = TriggerSource.DlBasicFrame;
			tm.StopTriggerSource = TriggerSource.UlBasicFrame;
			hg.SfpSelect = SfpModuleOption.Sfp1;
			hg.LineRate = Rate.EightX_3_072Mbps;
			// SFP 1 at 8X selects tables[0][1], so the uncertainty is one count plus half the
			// correction range, (10 − 2) / 2 = 4 ns.
			Assert.Equal(CountPeriod + 4e-9, tm.GetMeasurementUncertainty(), 15);

			hg.LineRate = Rate.FourX_flexCPRI_2_7Mbps;
			// At 4X this pair's entry adds nothing, and SFP 2 at 16X has no table, so only the
			// count period remains.
			Assert.Equal(CountPeriod, tm.GetMeasurementUncertainty(), 15);
			hg.SfpSelect = SfpModuleOption.Sfp2;
			hg.LineRate = Rate.SixteenX_6_144Mbps;
			Assert.Equal(CountPeriod, tm.GetMeasurementUncertainty(), 15);
		}

		[Fact]
		public void StartArmsOnlyWhenOnAndReportsTheCorrectedTimeOnce()
		{
			HgSimulated hg = new HgSimulated(true);
			hg.LineRate = Rate.EightX_3_072Mbps;
			TMController tm = new TMController(null, null, CorrectionTables(), null);
			tm.SetHardwareSystem(hg);
			tm.StartTriggerSource = TriggerSource.DlBasicFrame;
			tm.StopTriggerSource = TriggerSource.UlBasicFrame;
			int completed = 0;
			tm.OnTMCompleted += delegate(object s, TMCompletedEventArgs e) { completed++; };

			// With the operating state off, Start does not arm.
			tm.Start();
			Assert.Equal(0u, hg.ReadRegister("TmArm"));
			tm.OperatingState = true;
			// While a C&M receive is active, Start must not arm either. Once it is inactive Start
			// arms, and a repeated Start leaves the arm bit at 1 without completing.
			tm.OnCAndMReceiveActiveChanged(this, new CAndMReceiveActiveChangedEventArgs(true));
			tm.Start();
			Assert.Equal(0u, hg.ReadRegister("TmArm"));
			tm.OnCAndMReceiveActiveChanged(this, new CAndMReceiveActiveChangedEventArgs(false));
			tm.Start();
			tm.Start();
			Assert.Equal(1u, hg.ReadRegister("TmArm"));
			Assert.Equal(0, completed);

			// 122880 counts × CountPeriod = 1 ms, plus the 6 ns midpoint of the 2 ns to 10 ns
			// correction, gives 1e-3 + 6e-9.
			hg.WriteRegister("TmCount", 122880);
			hg.WriteRegister("TmComplete", 1);
			tm.Start();
			Assert.Equal(1, completed);
			Assert.Equal(1e-3 + 6e-9, tm.MeasuredTime, 15);
			// A finished measurement is reported only once, and Stop clears the arm bit.
			tm.Start();
			Assert.Equal(1, completed);
			tm.Stop();
			Assert.Equal(0u, hg.ReadRegister("TmArm"));
		}
	}
}
