// Tests of the uplink capture and the BER measurement, through the controllers with a simulated loopback.
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Agilent.BasebandStudio.N5103.BER;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Downlink;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Uplink;
using Xunit;

namespace Agilent.BasebandStudio.N5103.Tests
{
	/// <summary>
	/// Drives an UplinkController and its BerController against an HgSimulated system. Each test
	/// either writes a frame image into the simulated downlink memory or sets BER count registers,
	/// then steps the controller through its calls and checks what reaches the file, the registers,
	/// the BER state machine or the saved XML. NewUplink builds every controller the same way.
	/// Capture and WaitFor poll in bounded loops, so a controller that never fills its buffer or
	/// never reaches a state fails an assertion instead of hanging the run.
	/// </summary>
	public class UplinkBerTests
	{
		private static UplinkController NewUplink(HgSimulated hw)
		{
			UplinkController uplink = new UplinkController();
			// The monitor model is attached here because tests subscribe to its OnModelChanged to
			// count posted errors.
			uplink.MessageMonitorModel = new MessageMonitorModel();
			uplink.SetHardwareSystem(hw);
			return uplink;
		}

		// Writes value's count bits from bit address bit of the 32-bit memory image.
		private static void PutBits(uint[] image, int bit, int value, int count)
		{
			// Bit address bit lands in element bit / 32 at position bit % 32, so bit 48 sets bit
			// 16 of image[1]. Bits are only ever set, never cleared, so the image must start
			// zeroed, and bits of value above count are ignored.
			for(int k = 0; k < count; k++, bit++)
			{
				if(((value >> k) & 1) != 0)
				{
					image[bit / 32] |= 1u << (bit % 32);
				}
			}
		}

		// I and Q bits interleaved from the least significant.
		private static void PutSample(uint[] image, int bit, int i, int q, int width)
		{
			for(int k = 0; k < width; k++)
			{
				PutBits(image, bit + 2 * k, (i >> k) & 1, 1);
				PutBits(image, bit + 2 * k + 1, (q >> k) & 1, 1);
			}
		}

		// What the loop of RETest does for one capture to PC RAM.
		private static void Capture(UplinkController uplink)
		{
			// The buffer is reset and the destination started before any pass, so each call begins
			// with an empty buffer.
			uplink.ResetSwCaptureBuffer();
			uplink.GetCurrentDestination().IntermediateStart();
			// At most 100 passes; the loop ends as soon as the buffer reports full.
			for(int pass = 0; pass < 100 && !uplink.IsBufferFull; pass++)
			{
				Assert.True(uplink.GetCurrentDestination().ReadyForData);
				Assert.True(uplink.DataAvailable);
				IAsyncResult ar = uplink.BeginCaptureData();
				// EndCaptureData is called only when BeginCaptureData returned a result.
				if(ar != null)
				{
					uplink.EndCaptureData(ar);
				}
			}
			// Once full, the destination must stop accepting data.
			Assert.True(uplink.IsBufferFull);
			Assert.False(uplink.GetCurrentDestination().ReadyForData);
		}

		[Theory]
		[InlineData(FramePackingOption.Packed, 1, 1, 0)]
		[InlineData(FramePackingOption.Flexible, 0, 3, 0)]
		public void CaptureOfOneAxCFromLoopbackIsWrittenToFile(FramePackingOption packing, int axc, int w, int b)
		{
			// 1228.8 Mbit/s: 16-bit words, a basic frame is 8 memory words. 8-bit samples, OSR 2:
			// a container is 32 bits, AxC 1 packed starts at W 3, B 0 (bit 48 of the frame).
			HgSimulated hw = new HgSimulated(true);
			hw.LineRate = Rate.EightX_3_072Mbps;
			int frames = 10;
			// Each frame takes 256 bits of the image, 8 uint elements, so 10 frames need 80.
			uint[] image = new uint[frames * 8];
			for(int f = 0; f < frames; f++)
			{
				// Two samples per frame for OSR 2: filler 0x55 pairs at bit 16, and at bit 48 the
				// AxC samples with I = 2f + s and Q as its 8-bit negation; f = 3, s = 1 gives I =
				// 7, Q = 0xF9.
				for(int s = 0; s < 2; s++)
				{
					PutSample(image, f * 256 + 16 + 16 * s, 0x55, 0x55, 8);
					PutSample(image, f * 256 + 48 + 16 * s, f * 2 + s, -(f * 2 + s) & 0xFF, 8);
				}
			}
			// The uplink captures this image through the simulated loopback.
			hw.WriteMemory(HgController.DownlinkMemory, 0, image);

			UplinkController uplink = NewUplink(hw);
			uplink.SampleWidth = SampleWidth.WIDTH_33;
			uplink.OverSamplingRatio = OverSamplingRatio.OSR_2;
			// Both data rows point at the same container: AxC 1 when packed, W 3, B 0 when
			// flexible, so both expect the same file.
			uplink.FramePacking = packing;
			uplink.WordAddress = w;
			uplink.BitAddress = b;
			uplink.AntennaCarrierID = axc;
			uplink.DestinationType = DestinationTypeEnum.FILE;
			string file = Path.GetTempFileName();
			uplink.FileName = file;
			// Only 7 of the 20 written samples are kept, 4 bytes each, giving the 28-byte file
			// checked below.
			uplink.NumberOfSamples = 7;
			uplink.OperatingState = true;
			int completed = 0;
			uplink.OnULCaptureCompleteEvent += delegate(object sender, EventArgs e) { completed++; };
			uplink.Start();

			Capture(uplink);
			uplink.SaveDataToFile();
			// Saving runs in the background; wait up to 500 × 10 ms while SavingFileFlag is set.
			for(int i = 0; i < 500 && uplink.SavingFileFlag; i++)
			{
				Thread.Sleep(10);
			}
			uplink.Stop();

			byte[] bytes = File.ReadAllBytes(file);
			File.Delete(file);
			Assert.Equal(7 * 4, bytes.Length);
			for(int n = 0; n < 7; n++)
			{
				// 16-bit big-endian, I then Q, the 8-bit sample left shifted to fill 16 bits.
				Assert.Equal((short)(n << 8), (short)((bytes[4 * n] << 8) | bytes[4 * n + 1]));
				// Sample n carries I = n and Q = -n; n = 3 is written as bytes 0x03 0x00 and 0xFD
				// 0x00.
				Assert.Equal((short)(-n << 8), (short)((bytes[4 * n + 2] << 8) | bytes[4 * n + 3]));
			}
			// A completed capture clears the operating state and raises the completion event
			// exactly once.
			Assert.False(uplink.OperatingState);
			Assert.Equal(1, completed);
		}

		[Fact]
		public void StartPositionFollowsTheAxCAndTheRateDependentLimit()
		{
			// 614.4 Mbit/s, 8-bit samples, OSR 2: floor(8 * 7.5 / 16) - 1 = 2 is the largest AxC.
			HgSimulated hw = new HgSimulated(true);
			UplinkController uplink = NewUplink(hw);
			uplink.SampleWidth = SampleWidth.WIDTH_33;
			uplink.OverSamplingRatio = OverSamplingRatio.OSR_2;
			uplink.AntennaCarrierID = 2;
			uplink.SendStartPosition();
			// With AxC 2 the start position is expected at word 9, bit 0.
			Assert.Equal(9u, hw.ReadRegister("UplinkStartWord"));
			Assert.Equal(0u, hw.ReadRegister("UplinkStartBit"));
			// 3 is above the largest AxC of 2, so the setter throws instead of storing it.
			Assert.Throws<ArgumentOutOfRangeException>(delegate { uplink.AntennaCarrierID = 3; });

			// At 2457.6 Mbit/s AxC 5 fits; back at 614.4 it no longer does and is not sent.
			hw.LineRate = Rate.SixteenX_6_144Mbps;
			uplink.AntennaCarrierID = 5;
			// Lowering the rate leaves a stored AxC of 5 that exceeds the limit at 614.4 Mbit/s.
			hw.LineRate = Rate.FourX_flexCPRI_2_7Mbps;
			// Zeroing the register shows below whether SendStartPosition wrote anything.
			hw.WriteRegister("UplinkStartWord", 0);
			int errors = 0;
			uplink.MessageMonitorModel.OnModelChanged += delegate(object sender, EventArgs e) { errors++; };
			uplink.SendStartPosition();
			// The refused send posts exactly one message and leaves the register at 0.
			Assert.Equal(1, errors);
			Assert.Equal(0u, hw.ReadRegister("UplinkStartWord"));
		}

		[Fact]
		public void BerIsRefusedAsDestinationWhileNotAllowed()
		{
			UplinkController uplink = NewUplink(new HgSimulated(true));
			uplink.AllowBer(false);
			Assert.Throws<InvalidOperationException>(delegate { uplink.DestinationType = DestinationTypeEnum.BER; });
			// The refused setter leaves the destination at FILE.
			Assert.Equal(DestinationTypeEnum.FILE, uplink.DestinationType);

			uplink.AllowBer(true);
			uplink.DestinationType = DestinationTypeEnum.BER;
			// The BER destination is the BerController instance itself.
			Assert.Same(uplink.GetBerController(), (BerController)uplink.GetCurrentDestination());

			uplink.AllowBer(false);
			// Withdrawing permission moves a BER destination back to FILE.
			Assert.Equal(DestinationTypeEnum.FILE, uplink.DestinationType);
		}

		[Theory]
		[InlineData(10000u, 5u, 0.0005, PassFail.Pass)]
		[InlineData(10000u, 10u, 0.001, PassFail.Pass)]
		[InlineData(10000u, 20u, 0.002, PassFail.Fail)]
		[InlineData(0u, 0u, 0.0, PassFail.None)]
		public void BerResultAndPassFailComeFromTheHardwareCounts(uint total, uint errors, double ber, PassFail passFail)
		{
			HgSimulated hw = new HgSimulated(true);
			BerController berController = NewUplink(hw).GetBerController();
			// BER is errors / total: 5 / 10000 = 0.0005 passes, 10 / 10000 = 0.001 passes at the
			// limit, 20 / 10000 = 0.002 fails, and a zero total gives 0 with no verdict.
			berController.PassFailLimit = 0.001;
			hw.WriteRegister("BerTotalCount", total);
			hw.WriteRegister("BerErrorCount", errors);
			hw.WriteRegister("BerPilotBitCount", 400);
			// Pilot BER 4 / 400 = 0.01.
			hw.WriteRegister("BerPilotErrorCount", 4);
			// The counts are read from the registers only when UpdateResult is called.
			berController.UpdateResult();
			Assert.Equal((int)total, berController.TotalBitsBlocks);
			Assert.Equal((int)errors, berController.ErrorBitsBlocks);
			Assert.Equal(ber, berController.BEROrBLERResult, 12);
			Assert.Equal(0.01, berController.PilotBERResult, 12);
			Assert.Equal(passFail, berController.PassFailResult);
		}

		private static void WaitFor(BerStateMachine machine, BerInternalState state)
		{
			// Polls up to 300 × 10 ms before asserting the state.
			for(int i = 0; i < 300 && machine.GetState() != state; i++)
			{
				Thread.Sleep(10);
			}
			Assert.Equal(state, machine.GetState());
		}

		[Fact]
		public void BerRunGoesFromSyncToReadyToRunAndEndsAtTheCount()
		{
			HgSimulated hw = new HgSimulated(true);
			UplinkController uplink = NewUplink(hw);
			uplink.DestinationType = DestinationTypeEnum.BER;
			BerController berController = uplink.GetBerController();
			BerStateMachine machine = berController.GetBerStateMachine();
			berController.NumberOfBitsOrBlocks = 1000;

			uplink.GetCurrentDestination().IntermediateStart();
			// Starting the BER destination enters Sync with a sync request raised.
			Assert.Equal(BerInternalState.Sync, machine.GetState());
			Assert.True(machine.SyncRequest);
			Assert.True(uplink.GetCurrentDestination().ReadyForData);

			// The machine sees the demodulator sync on its own thread and moves to Ready.
			hw.WriteRegister("BerDemodSync", 1);
			WaitFor(machine, BerInternalState.Ready);
			berController.StartBerMeasurement();
			// Run is entered at once, and the run register is set to 1.
			Assert.Equal(BerInternalState.Run, machine.GetState());
			Assert.Equal(1u, hw.ReadRegister("BerMeasurementRun"));

			hw.WriteRegister("BerTotalCount", 1000);
			hw.WriteRegister("BerErrorCount", 3);
			// Reaching NumberOfBitsOrBlocks returns the machine to Ready and clears the run
			// register.
			WaitFor(machine, BerInternalState.Ready);
			Assert.Equal(0u, hw.ReadRegister("BerMeasurementRun"));
			Assert.Equal(1000, berController.TotalBitsBlocks);
			// 3 errors in 1000 bits gives a Fail verdict.
			Assert.Equal(PassFail.Fail, berController.PassFailResult);

			uplink.GetCurrentDestination().IntermediateStop();
			// Stopping drops the sync request and leaves the machine OutOfSync.
			Assert.Equal(BerInternalState.OutOfSync, machine.GetState());
			Assert.False(machine.SyncRequest);
		}

		[Fact]
		public void ContinuousBerKeepsTheLastCompleteResultUntilTheNextCompletes()
		{
			HgSimulated hw = new HgSimulated(true);
			UplinkController uplink = NewUplink(hw);
			uplink.DestinationType = DestinationTypeEnum.BER;
			BerController berController = uplink.GetBerController();
			berController.NumberOfBitsOrBlocks = 500;
			berController.MeasurementMode = MeasurementMode.Continuous;
			uplink.GetCurrentDestination().IntermediateStart();
			hw.WriteRegister("BerDemodSync", 1);
			WaitFor(berController.GetBerStateMachine(), BerInternalState.Ready);
			berController.StartBerMeasurement();

			// The error count is written before the total, so the measurement seen at 500 already
			// holds its 9 errors.
			hw.WriteRegister("BerErrorCount", 9);
			hw.WriteRegister("BerTotalCount", 500);
			for(int i = 0; i < 300 && berController.TotalBitsBlocks != 500; i++)
			{
				Thread.Sleep(10);
			}
			// The next measurement has counted 200 of 500: the shown result stays 500/9.
			hw.WriteRegister("BerTotalCount", 200);
			hw.WriteRegister("BerErrorCount", 0);
			// Gives the machine time to poll the partial count.
			Thread.Sleep(500);
			Assert.Equal(500, berController.TotalBitsBlocks);
			Assert.Equal(9, berController.ErrorBitsBlocks);
			// In Continuous mode the machine stays in Run between measurements.
			Assert.Equal(BerInternalState.Run, berController.GetBerStateMachine().GetState());

			// Completing again with 0 errors replaces the shown result: 0 / 500 passes.
			hw.WriteRegister("BerTotalCount", 500);
			for(int i = 0; i < 300 && berController.ErrorBitsBlocks != 0; i++)
			{
				Thread.Sleep(10);
			}
			Assert.Equal(PassFail.Pass, berController.PassFailResult);
			uplink.GetCurrentDestination().IntermediateStop();
		}

		[Fact]
		public void BerSettingsAreSavedAndDirtyWithTheUplink()
		{
			UplinkController uplink = NewUplink(new HgSimulated(true));
			Assert.False(uplink.IsDirty());
			uplink.GetBerController().DPDCHDataType = DPDCHDataType.RMC_12_2kbps;
			uplink.GetBerController().MeasurementType = MeasurementType.BLER;
			// Changes to BER settings mark the uplink dirty.
			Assert.True(uplink.IsDirty());

			StringBuilder text = new StringBuilder();
			XmlWriter w = XmlWriter.Create(text);
			uplink.Export(w);
			w.Close();
			// Export clears the dirty state.
			Assert.False(uplink.IsDirty());

			UplinkController loaded = NewUplink(new HgSimulated(true));
			XmlReader r = XmlReader.Create(new StringReader(text.ToString()));
			// Import starts at the root element, so the reader is moved onto it first.
			r.MoveToContent();
			loaded.Import(r);
			Assert.Equal(TargetChannel.DCH1, loaded.GetBerController().TargetChannel);
			Assert.Equal(MeasurementType.BLER, loaded.GetBerController().MeasurementType);

			loaded.Reset();
			// Reset puts DPDCHDataType back to Pn9.
			Assert.Equal(DPDCHDataType.Pn9, loaded.GetBerController().DPDCHDataType);
		}
	}
}
