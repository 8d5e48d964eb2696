// Tests of the link (state on connect, alarms, SFP modules, line rate and SFP selection, saved
// settings) and of the markers (offset limit, uncertainty, offsets sent, outputs while running).
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Xunit;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.Marker;

namespace Agilent.BasebandStudio.N5103.Tests
{
	public class LinkTests
	{
		private HgSimulated _hg = new HgSimulated(true);
		private LinkController _link = new LinkController(null);
		/// <summary>
		/// Each link state change, stored as "previous&gt;current".
		/// </summary>
		private ArrayList _states = new ArrayList();
		/// <summary>
		/// The LinkParam of every LinkEventArgs model change, in the order raised.
		/// </summary>
		private ArrayList _params = new ArrayList();
		private int _rateChanges = 0;
		private int _sfpChanges = 0;

		public LinkTests()
		{
			_link.SetHardwareSystem(_hg);
			_link.PostLoad();
			// Handlers are attached after PostLoad, so nothing PostLoad raises is recorded.
			_link.OnLinkStateChanged += new LinkStateChangedHandler(OnState);
			_link.OnLinkRateChanged += new LinkRateChangedHandler(OnRate);
			_link.SfpSelectionChanged += new SfpSelectionChangedEventHandler(OnSfp);
			_link.ControllerModel.OnModelChanged += new ModelChangedHandler(OnModel);
		}

		private void OnState(object sender, LinkStateEventArgs e)
		{
			_states.Add(e.GetPrevState() + ">" + e.GetCurState());
		}

		private void OnRate(object sender, LinkRateEventArgs e)
		{
			_rateChanges++;
		}

		private void OnSfp(object sender, SfpSelectionChangedEventArgs e)
		{
			_sfpChanges++;
		}

		private void OnModel(object sender, EventArgs e)
		{
			if(e is LinkEventArgs)
			{
				_params.Add(((LinkEventArgs)e).ParamChanged);
			}
		}

		[Theory]
		[InlineData(LinkType.Active, LinkSetupState.ActiveMode)]
		[InlineData(LinkType.Passive, LinkSetupState.PassiveMode)]
		public void ConnectInLoopbackReachesTheOperatingStateOfTheLinkType(LinkType type, LinkSetupState expected)
		{
			// In loopback, ConnectLink goes from Reset to the link type's operating state in a
			// single change, and both the state and the link-enable flag report changes.
			_link.LinkType = type;
			_link.ConnectLink();

			Assert.True(_link.IsLinkConnected());
			Assert.Equal(expected, _link.CurrentState);
			Assert.True(_link.CurrentState >= LinkSetupState.Acquire);
			Assert.Equal(new object[] {LinkSetupState.Reset + ">" + expected}, _states.ToArray());
			Assert.True(_params.Contains(LinkParam.CurrentState));
			Assert.True(_params.Contains(LinkParam.LinkEnableFlag));

			// Disconnecting returns to Reset, and the reverse change is recorded second.
			_link.DisconnectLink();
			Assert.Equal(LinkSetupState.Reset, _link.CurrentState);
			Assert.Equal(expected + ">" + LinkSetupState.Reset, _states[1]);
		}

		[Fact]
		public void WithoutLoopbackOrWhileCAndMCaptureRunsNoStateIsRead()
		{
			LinkController link = new LinkController(null);
			// Created with false, there is no loopback, so connecting leaves the state at Reset.
			link.SetHardwareSystem(new HgSimulated(false));
			link.ConnectLink();
			Assert.Equal(LinkSetupState.Reset, link.CurrentState);

			// While a C&M receive is active, ConnectLink reads no state. Once the receive is
			// inactive, the next status update reads ActiveMode.
			_link.OnCAndMReceiveActiveChanged(this, new CAndMReceiveActiveChangedEventArgs(true));
			_link.ConnectLink();
			Assert.Equal(LinkSetupState.Reset, _link.CurrentState);
			_link.OnCAndMReceiveActiveChanged(this, new CAndMReceiveActiveChangedEventArgs(false));
			_link.HWStatusUpdate();
			Assert.Equal(LinkSetupState.ActiveMode, _link.CurrentState);
		}

		[Fact]
		public void ReceivedL1BitsAreReadWithAnEventPerChange()
		{
			// The first update finds all alarms clear and reports nothing. After two bits are set,
			// only those two are reported, LOS then RAI, and LOF stays clear.
			_link.HWStatusUpdate();
			Assert.Equal(SetClearBit.Clear, _link.LosAlarm);
			_hg.WriteRegister("L1RxLos", 1);
			_hg.WriteRegister("L1RxRai", 1);
			_link.RefreshCurrentStatus();

			Assert.Equal(SetClearBit.Set, _link.LosAlarm);
			Assert.Equal(SetClearBit.Set, _link.RaiAlarm);
			Assert.Equal(SetClearBit.Clear, _link.LofAlarm);
			Assert.Equal(new object[] {LinkParam.LosAlarm, LinkParam.RaiAlarm}, _params.ToArray());
		}

		[Fact]
		public void SfpModuleIsAbsentUntilOneIsPresent()
		{
			int optionChanges = 0;
			SfpController sfp = _link.GetSfp(SfpModuleOption.Sfp1);
			// With no module present, the SFP reads as disconnected with no supported options.
			_link.HWStatusUpdate();
			Assert.False(sfp.Connected);
			Assert.False(sfp.SupportRXLos);

			sfp.ControllerModel.OnModelChanged += delegate(object s, EventArgs e) { optionChanges++; };
			// Presence plus the option byte at EEPROM offset 65 give the support flags checked
			// below, and the SFP model changes only once for that update.
			_hg.WriteRegister("Sfp1Present", 1);
			_hg.WriteMemory("Sfp1Eeprom", 65, new uint[] {0x1A});
			_hg.WriteRegister("Sfp1RxLos", 1);
			_link.HWStatusUpdate();

			Assert.True(sfp.Connected);
			Assert.True(sfp.RXLos);
			Assert.True(sfp.SupportRXLos && sfp.SupportTXFault && sfp.SupportTransmitDisabled);
			Assert.False(sfp.SupportRateSelect);
			Assert.Equal(1, optionChanges);
		}

		[Fact]
		public void TheSelectedSerdesBitRateIsTheLineRate()
		{
			// SFP 1 carries a PmcSerdesController and SFP 2 a TlkSerdesController; the default
			// line rate is 8X.
			PmcSerdesController pmc = (PmcSerdesController)_link.GetSfp(SfpModuleOption.Sfp1).GetSerdes();
			TlkSerdesController tlk = (TlkSerdesController)_link.GetSfp(SfpModuleOption.Sfp2).GetSerdes();
			Assert.Equal(Rate.EightX_3_072Mbps, _hg.LineRate);

			// Changing the SERDES of the unselected SFP leaves the line rate alone. On the
			// selected SFP, 2457.6 Mbit/s gives 16X with one rate event.
			tlk.BitRate = TlkBitRate.Mbps614_4;
			Assert.Equal(0, _rateChanges);
			pmc.BitRate = PmcBitRate.Mbps2457_6;
			Assert.Equal(Rate.SixteenX_6_144Mbps, _hg.LineRate);
			Assert.Equal(1, _rateChanges);

			// Selecting SFP 2 writes the choice to hardware and applies its 614.4 Mbit/s SERDES
			// rate as 4X, raising one rate event and one selection event.
			_link.SfpModule = SfpModuleOption.Sfp2;
			Assert.Equal(SfpModuleOption.Sfp2, _hg.SfpSelect);
			Assert.Equal(Rate.FourX_flexCPRI_2_7Mbps, _hg.LineRate);
			Assert.Equal(2, _rateChanges);
			Assert.Equal(1, _sfpChanges);
			Assert.True(_params.Contains(LinkParam.SfpModule));

			// Selecting the SFP already selected raises nothing.
			_link.SfpModule = SfpModuleOption.Sfp2;
			Assert.Equal(1, _sfpChanges);
		}

		[Fact]
		public void SettingsAreSavedAndLoadedWithTheSfpAndSerdes()
		{
			_link.LinkType = LinkType.Passive;
			_link.SfpModule = SfpModuleOption.Sfp2;
			((TlkSerdesController)_link.GetSfp(SfpModuleOption.Sfp2).GetSerdes()).BitRate = TlkBitRate.Mbps614_4;
			_link.GetSfp(SfpModuleOption.Sfp1).Rate = RateOption.Reduced;
			// Changes to the link, SFP and SERDES settings mark the link dirty, and Export clears
			// the flag.
			Assert.True(_link.IsDirty());

			StringWriter text = new StringWriter();
			XmlWriter w = new XmlTextWriter(text);
			_link.Export(w);
			w.Flush();
			Assert.False(_link.IsDirty());

			// Reset returns to 8X. The counter is zeroed so that only Import counts, and Import
			// must raise one rate change, to 4X from SFP 2's saved SERDES rate.
			_link.Reset();
			Assert.Equal(Rate.EightX_3_072Mbps, _hg.LineRate);
			_rateChanges = 0;
			_link.Import(new XmlTextReader(new StringReader(text.ToString())));

			Assert.Equal(LinkType.Passive, _link.LinkType);
			Assert.Equal(SfpModuleOption.Sfp2, _link.SfpModule);
			Assert.Equal(RateOption.Reduced, _link.GetSfp(SfpModuleOption.Sfp1).Rate);
			Assert.Equal(Rate.FourX_flexCPRI_2_7Mbps, _hg.LineRate);
			Assert.Equal(1, _rateChanges);
			Assert.False(_link.IsDirty());
		}
	}

	public class MarkerTests
	{
		private HgSimulated _hg = new HgSimulated(true);
		private MarkerController _marker;

		public MarkerTests()
		{
			// [sfp][rate][marker][m1, d0, d1][event]; m1 = 100 * sfp + 10 * rate + marker, d0 = 2,
			// d1 = 2 + m1. SFP #2 has no 2457.6 entry.
			uint[][][][][] table = new uint[2][][][][];
			for(int sfp = 0; sfp < 2; sfp++)
			{
				table[sfp] = new uint[3][][][];
				for(int rate = 0; rate < 3; rate++)
				{
					// Leaves table[1][2] null.
					if(sfp == 1 && rate == 2)
					{
						continue;
					}
					table[sfp][rate] = new uint[2][][];
					for(int marker = 0; marker < 2; marker++)
					{
						// Since d1 − d0 = m1, the uncertainty read back also equals m1, so each
						// assertion shows which entry was used.
						uint m1 = (uint)(100 * sfp + 10 * rate + marker);
						table[sfp][rate][marker] = new uint[3][];
						table[sfp][rate][marker][0] = Fill(m1);
						table[sfp][rate][marker][1] = Fill(2);
						table[sfp][rate][marker][2] = Fill(2 + m1);
					}
				}
			}
			_marker = new MarkerController(null, table);
			_marker.SetHardwareSystem(_hg);
		}

		private static uint[] Fill(uint value)
		{
			// The same value for all ten events.
			uint[] row = new uint[10];
			for(int i = 0; i < 10; i++)
			{
				row[i] = value;
			}
			return row;
		}

		/// <summary>
		/// Index 1 is Marker 2. The limit is the event's range less m1, and the uncertainty is m1.
		/// For example, SFP 1 at 16X gives m1 = 21, turning DL_BASIC's 31 into 10. SFP 2 at 16X has
		/// no entry and keeps the full 8191 with 0 uncertainty, and TimingMeasureClock gives 0 and
		/// 0.
		/// </summary>
		[Theory]
		[InlineData(SfpModuleOption.Sfp1, Rate.SixteenX_6_144Mbps, MarkerEventType.DL_BASIC, 31 - 21, 21)]
		[InlineData(SfpModuleOption.Sfp2, Rate.FourX_flexCPRI_2_7Mbps, MarkerEventType.UL_HYPER, 8191 - 101, 101)]
		[InlineData(SfpModuleOption.Sfp2, Rate.EightX_3_072Mbps, MarkerEventType.DL_NODEB, 1228799 - 111, 111)]
		[InlineData(SfpModuleOption.Sfp2, Rate.SixteenX_6_144Mbps, MarkerEventType.DL_HYPER, 8191, 0)]
		[InlineData(SfpModuleOption.Sfp1, Rate.EightX_3_072Mbps, MarkerEventType.TimingMeasureClock, 0, 0)]
		public void LimitAndUncertaintyComeFromTheTableAtTheCurrentSfpAndRate(SfpModuleOption sfp, Rate rate,
			MarkerEventType markerEvent, int maxOffset, int uncertainty)
		{
			_hg.SfpSelect = sfp;
			_hg.LineRate = rate;
			_marker.Marker2Event = markerEvent;

			Assert.Equal((uint)maxOffset, _marker.GetMaxLimitOffset(1));
			Assert.Equal(uncertainty, _marker.GetOffsetUncertainty(1));
		}

		[Fact]
		public void OffsetIsSentWithTheLatencyOfTheCurrentSfpAndRate()
		{
			_hg.SfpSelect = SfpModuleOption.Sfp2;
			_hg.LineRate = Rate.EightX_3_072Mbps;
			// Setting the offset writes it at once with the current entry's m1 added: SFP 2, 8X,
			// marker 1 → 110.
			_marker.Marker1Offset = 5;
			Assert.Equal(5u + 110u, _hg.ReadRegister("Marker1Offset"));

			// After a rate change, SendMarker1Offset writes 5 plus the 4X entry's 100.
			_hg.LineRate = Rate.FourX_flexCPRI_2_7Mbps;
			_marker.SendMarker1Offset();
			Assert.Equal(5u + 100u, _hg.ReadRegister("Marker1Offset"));
		}

		[Fact]
		public void OutputsAreOnOnlyWhileRunning()
		{
			// The mode is only stored until Start writes it. Marker 2 keeps its default Off, and
			// Stop writes Off again.
			_marker.Marker1Mode = MarkerModeType.On;
			Assert.Equal((uint)MarkerModeType.Off, _hg.ReadRegister("Marker1Mode"));
			_marker.Start();
			Assert.Equal((uint)MarkerModeType.On, _hg.ReadRegister("Marker1Mode"));
			Assert.Equal((uint)MarkerModeType.Off, _hg.ReadRegister("Marker2Mode"));
			_marker.Stop();
			Assert.Equal((uint)MarkerModeType.Off, _hg.ReadRegister("Marker1Mode"));
		}
	}
}
