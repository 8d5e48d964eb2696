// Tests of RETest's own jobs over a simulated two-card system: saved settings, the licence
// check, start and stop, reset, the link, the correction files, diagnostic mode, the generators,
// the reload on a new line rate, the C&M capture file and the uplink/timing exclusion.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.HardwareSystem;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.Marker;
using Xunit;

// RETest reads ApplyCorrection.txt, diagnostic.txt and the CSV files beside N5103.dll, and
// GenDramImage writes to the current directory: no test may run beside these.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.BasebandStudio.N5103.Tests
{
	/// <summary>
	/// Instances are made through NewTest so that Dispose can Exit every one of them.
	/// </summary>
	public class RETestTests : IDisposable
	{
		/// <summary>
		/// The folder of the RETest assembly, where RETest looks for its correction and diagnostic
		/// files.
		/// </summary>
		private static readonly string Dir = Path.GetDirectoryName(typeof(RETest).Assembly.Location);
		private ArrayList _tests = new ArrayList();
		private ArrayList _messages = new ArrayList();

		private RETest NewTest(bool isApi)
		{
			RETest t = new RETest(isApi);
			_tests.Add(t);
			// Records every message posted, treating each model change as carrying
			// MessagePostedEventArgs.
			t.GetMessageMonitorModel().OnModelChanged += delegate(object s, EventArgs e) { _messages.Add(((MessagePostedEventArgs)e).GetMessage()); };
			return t;
		}

		private RETest Simulated()
		{
			RETest t = NewTest(false);
			// Created with true and no serial, the system is simulated.
			t.SetHardwareSystem(new N5101A_N5103A_HwSystem(true, null));
			return t;
		}

		private static HgController Hg(RETest t)
		{
			return t.GetHardwareSystem().HgController;
		}

		private Message LastMessage()
		{
			return (Message)_messages[_messages.Count - 1];
		}

		private static byte[] Slice(byte[] data, int offset, int count)
		{
			byte[] part = new byte[count];
			Array.Copy(data, offset, part, 0, count);
			return part;
		}

		private static void Write(string name, string text)
		{
			File.WriteAllText(Path.Combine(Dir, name), text);
		}

		private static void Delete(params string[] names)
		{
			foreach(string name in names)
			{
				File.Delete(Path.Combine(Dir, name));
			}
		}

		/// <summary>
		/// Exit ends playback, so no instance keeps running after its test.
		/// </summary>
		public void Dispose()
		{
			foreach(RETest t in _tests)
			{
				t.Exit();
			}
		}

		[Fact]
		public void SettingsSavedAsXmlLoadBackAndIsDirtyFollows()
		{
			RETest t = Simulated();
			// A fresh instance is clean, and a change in any of the four controllers makes it
			// dirty.
			Assert.False(t.IsDirty());
			t.GetLinkController().LinkType = LinkType.Passive;
			t.GetCAndMController().CaptureNumberUmtsFrames = 3;
			t.GetTMController().StartTriggerDelay = 100;
			t.GetMarkerController().Marker1Offset = 5;
			Assert.True(t.IsDirty());

			StringWriter text = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(text);
			t.Export(w);
			w.Flush();
			// The export opens with the RETest element and the link settings first, and Export
			// clears the dirty flag.
			Assert.StartsWith("<RETest><Link>", text.ToString());
			Assert.False(t.IsDirty());

			// Import must overwrite all these later changes, write the marker offset back to
			// hardware and leave the instance clean.
			t.GetMarkerController().Marker1Offset = 9;
			Assert.True(t.IsDirty());
			t.GetLinkController().LinkType = LinkType.Active;
			t.GetCAndMController().CaptureNumberUmtsFrames = 2;
			t.GetTMController().StartTriggerDelay = 7;
			t.Import(new XmlTextReader(new StringReader(text.ToString())));

			Assert.Equal(LinkType.Passive, t.GetLinkController().LinkType);
			Assert.Equal(3, t.GetCAndMController().CaptureNumberUmtsFrames);
			Assert.Equal(100u, t.GetTMController().StartTriggerDelay);
			Assert.Equal(5u, t.GetMarkerController().Marker1Offset);
			Assert.Equal(5u, Hg(t).ReadRegister("Marker1Offset"));
			Assert.False(t.IsDirty());

			// Any other root element fails with a plain Exception whose message starts with the
			// fixed prefix.
			Exception e = Assert.Throws<Exception>(delegate { t.Import(new XmlTextReader(new StringReader("<Other/>"))); });
			Assert.StartsWith("RETest Failed to import. ", e.Message);
		}

		[Fact]
		public void UnlicensedInstrumentFallsBackToSimulationOrThrowsInApiMode()
		{
			// A non-simulated system whose serial number is not licensed.
			N5101A_N5103A_HwSystem real = new N5101A_N5103A_HwSystem(false, "US12345678");
			RETest t = NewTest(false);
			// Outside API mode, the system falls back to the simulated controller and posts a
			// single warning naming the serial.
			t.SetHardwareSystem(real);

			Assert.True(t.IsSimulated());
			Assert.IsType<HgSimulated>(real.HgController);
			Assert.Single(_messages);
			Assert.Equal(MessageType.WARNING, LastMessage().MessageType);
			Assert.Contains("US12345678. Reverting to simulated mode.", LastMessage().MessageText);

			RETest api = NewTest(true);
			N5101A_N5103A_HwSystem refused = new N5101A_N5103A_HwSystem(false, "US12345678");
			// In API mode the same case throws InvalidLicenseException, yet the system has already
			// fallen back to simulation.
			Assert.Throws<InvalidLicenseException>(delegate { api.SetHardwareSystem(refused); });
			Assert.True(api.IsSimulated());
			Assert.IsType<HgSimulated>(refused.HgController);
		}

		[Fact]
		public void StartOnASimulatedSystemWarnsAndPlaysUntilStopOrExit()
		{
			RETest t = Simulated();
			// The first Start on a simulated system warns once, and a second Start while playing
			// posts nothing more.
			t.Start();
			Assert.True(t.IsPlaying());
			Assert.Equal("Simulated System", LastMessage().MessageText);
			Assert.Equal(MessageType.WARNING, LastMessage().MessageType);
			t.Start();
			Assert.Single(_messages);

			// Stop and Exit both end playback, and Start after Stop plays again.
			t.Stop();
			Assert.False(t.IsPlaying());
			t.Start();
			Assert.True(t.IsPlaying());
			t.Exit();
			Assert.False(t.IsPlaying());
		}

		[Fact]
		public void ResetRestoresTheDefaultsAndWritesThem()
		{
			// A fresh instance without hardware supplies the default values to compare against.
			RETest defaults = NewTest(false);
			RETest t = Simulated();
			t.GetLinkController().SfpModule = SfpModuleOption.Sfp2;
			t.GetLinkController().LinkType = LinkType.Passive;
			t.GetTMController().StartTriggerDelay = 100;
			t.GetMarkerController().Marker1Offset = 5;

			// Reset restores the defaults in the controllers, writes them to hardware (the SFP
			// selection and the marker register) and leaves the instance clean.
			t.Reset();

			Assert.Equal(defaults.GetLinkController().SfpModule, t.GetLinkController().SfpModule);
			Assert.Equal(defaults.GetLinkController().LinkType, t.GetLinkController().LinkType);
			Assert.Equal(defaults.GetTMController().StartTriggerDelay, t.GetTMController().StartTriggerDelay);
			Assert.Equal(defaults.GetMarkerController().Marker1Offset, t.GetMarkerController().Marker1Offset);
			Assert.Equal(defaults.GetLinkController().SfpModule, Hg(t).SfpSelect);
			Assert.Equal(defaults.GetMarkerController().Marker1Offset, Hg(t).ReadRegister("Marker1Offset"));
			Assert.False(t.IsDirty());
		}

		[Fact]
		public void ConnectAndDisconnectPostTheLinkStateAndDisconnectStopsPlaying()
		{
			RETest t = Simulated();
			// Connecting over the simulated loopback posts an INFO message naming both states.
			t.ConnectLink();
			Assert.True(t.IsLinkConnected());
			Assert.Equal("Link state changed from " + LinkSetupState.Reset + " to " + LinkSetupState.ActiveMode, LastMessage().MessageText);
			Assert.Equal(MessageType.INFO, LastMessage().MessageType);

			t.Start();
			// Disconnecting while playing stops playback and posts the change back to Reset.
			t.DisconnectLink();
			Assert.False(t.IsLinkConnected());
			Assert.False(t.IsPlaying());
			Assert.Equal("Link state changed from " + LinkSetupState.ActiveMode + " to " + LinkSetupState.Reset, LastMessage().MessageText);
		}

		[Fact]
		public void WithApplyCorrectionTheTablesComeFromTheCsvFilesAndAMissingOneThrows()
		{
			// ApplyCorrection.txt beside the assembly makes RETest read its tables from CSV files.
			// Every file written is recorded so that finally removes them even on failure.
			string[] rates = { "6144", "12288", "24576" };
			ArrayList files = new ArrayList();
			files.Add("ApplyCorrection.txt");
			try
			{
				Write("ApplyCorrection.txt", "");
				for(int serdes = 1; serdes <= 2; serdes++)
				{
					// SERDES 1 gets all three rates and SERDES 2 only the first two, since rate <
					// 3 − serdes + 1. SERDES 2 at 12288 is the pair used by SFP 2 at 8X.
					for(int rate = 0; rate < 3 - serdes + 1; rate++)
					{
						// Only the chosen pair carries non-zero values, so each check below shows
						// which file was read.
						bool chosen = (serdes == 2 && rate == 1);
						// Marker: two header lines, ten rows per marker; m1, d0, d1 in columns 2 to 4.
						// Marker 2's DL_NODEB row (event 3): m1 = 51, d0 = 2, d1 = 9.
						StringBuilder marker = new StringBuilder("h\nh\n");
						for(int row = 0; row < 20; row++)
						{
							marker.Append(chosen && row == 13 ? "r,e,51,2,9\n" : "r,e,1,0,0\n");
						}
						// Trigger: header, four delay lines, one skipped line, 11 x 11 rows of d0, d1
						// in ns in columns 3 and 4. ExtTrig2 -> RfPulse (row 1 * 11 + 2): 10 to 30 ns.
						StringBuilder trigger = new StringBuilder("h\n");
						// Five lines follow the header, the four delay lines and the skipped one,
						// so the pair rows begin at row 5.
						for(int row = 0; row < 5 + 121; row++)
						{
							trigger.Append(chosen && row == 5 + 13 ? "a,b,c,10,30\n" : "a,b,c,0,0\n");
						}
						string name = "_SERDES" + serdes + "_" + rates[rate] + ".csv";
						Write("Marker" + name, marker.ToString());
						Write("Trigger" + name, trigger.ToString());
						files.Add("Marker" + name);
						files.Add("Trigger" + name);
					}
				}

				// Constructing RETest reads the CSV files, and selecting SFP 2 at the default rate
				// picks the chosen pair.
				RETest t = Simulated();
				t.GetLinkController().SfpModule = SfpModuleOption.Sfp2;
				Assert.Equal(Rate.EightX_3_072Mbps, Hg(t).LineRate);
				MarkerController markers = t.GetMarkerController();
				markers.Marker2Event = MarkerEventType.DL_NODEB;
				markers.Marker2Offset = 5;
				// The uncertainty is d1 − d0 = 9 − 2 = 7, and an offset of 5 is written to the
				// register as 55.
				Assert.Equal(7, markers.GetOffsetUncertainty(1));
				Assert.Equal(5u + 50u, Hg(t).ReadRegister("Marker2Offset"));

				t.GetTMController().StartTriggerSource = TriggerSource.ExtTrig2;
				t.GetTMController().StopTriggerSource = TriggerSource.RfPulse;
				// ExtTrig2 to ExtTrig1 has a zero row, so the difference is half the 10 to 30 ns
				// range: (30 − 10) / 2 = 10 ns.
				double withCorrection = t.GetTMController().GetMeasurementUncertainty();
				t.GetTMController().StopTriggerSource = TriggerSource.ExtTrig1;
				Assert.Equal(10e-9, withCorrection - t.GetTMController().GetMeasurementUncertainty(), 15);

				// With ApplyCorrection.txt still present, a missing CSV makes the constructor
				// throw with a message naming the file.
				Delete("Trigger_SERDES2_12288.csv");
				ApplicationException e = Assert.Throws<ApplicationException>(delegate { new RETest(); });
				Assert.EndsWith("Trigger_SERDES2_12288.csv not found", e.Message);
			}
			finally
			{
				Delete((string[])files.ToArray(typeof(string)));
			}
		}

		[Fact]
		public void DiagnosticTxtSetsTheCAndMProtocolVersionUnlessItIsNotANumber()
		{
			try
			{
				// The first line of diagnostic.txt sets the protocol version both in the
				// controller and on the hardware.
				Write("diagnostic.txt", "7\n");
				RETest t = Simulated();
				Assert.Equal("7", t.GetCAndMController().ProtocolVersion);
				Assert.Equal(7, Hg(t).CmProtocolVersion);

				// Text that is not a number leaves the controller at "1" and the hardware at 0,
				// and an empty file also leaves "1".
				Write("diagnostic.txt", "seven\n");
				t = Simulated();
				Assert.Equal("1", t.GetCAndMController().ProtocolVersion);
				Assert.Equal(0, Hg(t).CmProtocolVersion);

				Write("diagnostic.txt", "");
				Assert.Equal("1", Simulated().GetCAndMController().ProtocolVersion);
			}
			finally
			{
				Delete("diagnostic.txt");
			}
		}

		[Fact]
		public void GenDramImageWritesItsSlotPatternAndPrbsGeneratorsNeedPrbs7Txt()
		{
			// GenDramImage writes to the current directory, so the test switches to a new
			// temporary folder and restores the old one in finally.
			string previous = Environment.CurrentDirectory;
			string dir = Path.Combine(Path.GetTempPath(), "RETestTests" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			try
			{
				Environment.CurrentDirectory = dir;
				RETest t = NewTest(false);
				t.GenDramImage(Rate.SixteenX_6_144Mbps, 1);
				// The file name carries the rate and the UMTS frame count, and the image is
				// 2457600 bytes.
				byte[] image = File.ReadAllBytes("DramImage" + Rate.SixteenX_6_144Mbps + "_1UMTS.bin");
				Assert.Equal(2457600, image.Length);
				// Bytes 0 to 7 and 60 to 64 check the slot pattern near the start of the image.
				Assert.Equal(new byte[] { 0, 0, 0, 0, 1, 1, 1, 1 }, Slice(image, 0, 8));
				Assert.Equal(new byte[] { 15, 15, 15, 15, 0 }, Slice(image, 60, 5));

				// Without Prbs7.txt these two write nothing, so the folder keeps only the DRAM
				// image.
				t.GenPrbsDramImage();
				t.GenPrbs7BinWaveforms();
				Assert.Single(Directory.GetFiles(dir));
			}
			finally
			{
				Environment.CurrentDirectory = previous;
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void ALineRateOrSfpChangeReloadsAndResendsTheMarkerOffsets()
		{
			RETest t = Simulated();
			t.GetMarkerController().Marker1Offset = 5;
			t.GetMarkerController().Marker2Offset = 6;
			// Writing 99 to each register shows which ones the reload rewrites.
			Hg(t).WriteRegister("Marker1Offset", 99);
			Hg(t).WriteRegister("Marker2Offset", 99);
			Hg(t).WriteRegister("UplinkStartWord", 99);
			Hg(t).WriteRegister("TmStartDelay", 99);
			int before = _messages.Count;

			((PmcSerdesController)t.GetLinkController().GetSfp(SfpModuleOption.Sfp1).GetSerdes()).BitRate = PmcBitRate.Mbps2457_6;

			// A new rate on the selected SFP's SERDES makes the line rate 16X. The reload then
			// resends both marker offsets, rewrites the uplink start word, clears the timing start
			// delay and posts no message.
			Assert.Equal(Rate.SixteenX_6_144Mbps, Hg(t).LineRate);
			Assert.Equal(5u, Hg(t).ReadRegister("Marker1Offset"));
			Assert.Equal(6u, Hg(t).ReadRegister("Marker2Offset"));
			Assert.NotEqual(99u, Hg(t).ReadRegister("UplinkStartWord"));
			Assert.Equal(0u, Hg(t).ReadRegister("TmStartDelay"));
			Assert.Equal(before, _messages.Count);

			// Both SERDES at 1228.8 Mbit/s: the SFP change alone resends them.
			((PmcSerdesController)t.GetLinkController().GetSfp(SfpModuleOption.Sfp1).GetSerdes()).BitRate = PmcBitRate.Mbps1228_8;
			// Overwritten after the rate change, so only the SFP selection below can restore it.
			Hg(t).WriteRegister("Marker1Offset", 99);
			t.GetLinkController().SfpModule = SfpModuleOption.Sfp2;
			Assert.Equal(Rate.EightX_3_072Mbps, Hg(t).LineRate);
			Assert.Equal(5u, Hg(t).ReadRegister("Marker1Offset"));
		}

		[Fact]
		public void AReceivedCAndMCaptureIsSavedToTheCaptureFile()
		{
			RETest t = Simulated();
			string sent = Path.GetTempFileName();
			string saved = Path.GetTempFileName();
			try
			{
				// Two frames of seeded random data.
				byte[] data = new byte[2 * 38400 * 2];
				new Random(3).NextBytes(data);
				File.WriteAllBytes(sent, data);
				CAndM.CAndMController c = t.GetCAndMController();
				c.CAndMFile = sent;
				// The received capture is written to CaptureFilename.
				c.CaptureFilename = saved;
				c.CaptureNumberUmtsFrames = 2;
				// Sends are refused unless IsProcessing is true; the test drives the playback
				// itself below.
				c.IsProcessing = true;
				Assert.True(c.SendCAndMFile());

				// What the processing loop does with a queued send.
				IAsyncResult r = c.BeginPlaybackCM();
				r.AsyncWaitHandle.WaitOne();
				c.EndPlaybackCM(r);
				c.CaptureCAndM();

				// The loopback capture saved to CaptureFilename matches the sent file byte for
				// byte.
				Assert.Equal(data, File.ReadAllBytes(saved));
			}
			finally
			{
				File.Delete(sent);
				File.Delete(saved);
			}
		}

		[Fact]
		public void UplinkAndTimingMeasurementCannotBothBeOn()
		{
			RETest t = Simulated();
			// Whichever state is turned on first wins, and the other is then refused with a
			// warning and stays false.
			t.TimingMeasurementOpState = true;
			t.UplinkOpState = true;
			Assert.False(t.UplinkOpState);
			Assert.StartsWith("Cannot turn uplink's operating state on.", LastMessage().MessageText);

			// Once timing measurement is off, the uplink can turn on, and timing measurement is
			// then refused in the same way.
			t.TimingMeasurementOpState = false;
			t.UplinkOpState = true;
			Assert.True(t.UplinkOpState);
			t.TimingMeasurementOpState = true;
			Assert.False(t.TimingMeasurementOpState);
			Assert.StartsWith("Cannot turn timing measurement's operating state on.", LastMessage().MessageText);
			Assert.Equal(MessageType.WARNING, LastMessage().MessageType);
		}
	}
}
