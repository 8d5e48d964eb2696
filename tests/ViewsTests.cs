// Tests of the views and dialogs as the host joins them to RETest on a simulated system (under
// Xvfb): each grid's edits reach its controller through the grid's PropertyGrid rows, the
// message log, the status monitor, the received C&M and the downlink table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Agilent.BasebandStudio.N5103.BER;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Downlink;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.HardwareSystem;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.Uplink;
using Xunit;

namespace Agilent.BasebandStudio.N5103.Tests
{
	/// <summary>
	/// Builds each view or form over one RETest on a simulated N5101A_N5103A_HwSystem and edits it
	/// as a user would, through the TypeDescriptor rows of the PropertyGrids it contains, then
	/// checks both the controller value and the row value. Row finds a row by the end of its
	/// descriptor name across all grids of a view, and Set turns the test value into what the grid
	/// itself would pass on. Every posted message is collected in _messages so tests can assert
	/// refusals. xUnit creates a new instance for each test, and Dispose closes the form and calls
	/// Exit on the RETest.
	/// </summary>
	public class ViewsTests : IDisposable
	{
		private RETest _t = new RETest();
		private Form _form = new Form();
		/// <summary>
		/// Filled in posting order, so the last entry is the newest message.
		/// </summary>
		private List<string> _messages = new List<string>();

		public ViewsTests()
		{
			_t.SetHardwareSystem(new N5101A_N5103A_HwSystem(true, null));
			// Every event argument is cast to MessagePostedEventArgs, so this model must raise
			// only that type.
			_t.GetMessageMonitorModel().OnModelChanged += delegate(object s, EventArgs e) { _messages.Add(((MessagePostedEventArgs)e).GetMessage().MessageText); };
		}

		public void Dispose()
		{
			_form.Dispose();
			_t.Exit();
		}

		/// <summary>Shows the view in a window, as the host does; its grids build their rows.</summary>
		private Control Show(Control view)
		{
			view.Dock = DockStyle.Fill;
			_form.Controls.Add(view);
			_form.Show();
			// Pumps the message queue once so the form is laid out before rows are queried.
			Application.DoEvents();
			return view;
		}

		/// <summary>
		/// Depth first, the control itself before its children in Controls order, so element 0 is
		/// the first match in that order; the list passed in is filled and returned.
		/// </summary>
		private static ArrayList Find(Control c, Type type, ArrayList found)
		{
			if(type.IsInstanceOfType(c))
				found.Add(c);
			foreach(Control child in c.Controls)
				Find(child, type, found);
			return found;
		}

		/// <summary>The row the PropertyGrid shows for a spec, and the grid's selected object.</summary>
		private static PropertyDescriptor Row(Control view, string name, out object bag)
		{
			// Every grid of the view is searched, and the first match wins.
			foreach(PropertyGrid g in Find(view, typeof(PropertyGrid), new ArrayList()))
			{
				foreach(PropertyDescriptor d in TypeDescriptor.GetProperties(g.SelectedObject))
				{
					// Matching on "/" + name lets a name that holds a slash work: "Pass/Fail
					// Limit" matches a descriptor ending in "/Pass/Fail Limit".
					if(d.Name.EndsWith("/" + name))
					{
						bag = g.SelectedObject;
						return d;
					}
				}
			}
			// Tests rely on this exception to show that a row is hidden.
			throw new ArgumentException("no row " + name);
		}

		/// <summary>
		/// An edit of a row as the PropertyGrid makes it: a choice from the row's list, or typed
		/// text its converter parses.
		/// </summary>
		private static void Set(Control view, string name, object value)
		{
			object bag;
			PropertyDescriptor d = Row(view, name, out bag);
			TypeConverter c = d.Converter;
			// For an exclusive list the value must equal one of its entries, and that entry
			// instance is what gets set; Set(v, "Operating State", true) takes this branch because
			// a bool row offers exclusive true and false.
			if(c.GetStandardValuesSupported() && c.GetStandardValuesExclusive())
			{
				object choice = null;
				foreach(object v in c.GetStandardValues())
					if(v.Equals(value))
						choice = v;
				Assert.True(choice != null, name + " offers no " + value);
				value = choice;
			}
			else if(d.PropertyType != typeof(string))
			{
				// Any other non-string row gets typed text that its converter parses, such as
				// "200" for a number, so value must be a string here.
				value = c.ConvertFromString((string)value);
			}
			// Writing through the descriptor reaches the controller the same way a grid edit does.
			d.SetValue(bag, value);
		}

		/// <summary>Whether the row as the PropertyGrid shows it now is read-only.</summary>
		private static bool ShownReadOnly(Control view, string name)
		{
			// Only the first grid is used; climbing from its selected item to the root checks the
			// tree the grid shows, not a new TypeDescriptor query as Row makes.
			GridItem item = ((PropertyGrid)Find(view, typeof(PropertyGrid), new ArrayList())[0]).SelectedGridItem;
			while(item.Parent != null)
				item = item.Parent;
			// A row that is not shown makes FindShown return null, so this line throws.
			return FindShown(item, name).PropertyDescriptor.IsReadOnly;
		}

		/// <summary>
		/// Depth-first search of the shown tree; returns null when no item's descriptor name ends
		/// with "/" + name.
		/// </summary>
		private static GridItem FindShown(GridItem item, string name)
		{
			if(item.PropertyDescriptor != null && item.PropertyDescriptor.Name.EndsWith("/" + name))
				return item;
			foreach(GridItem child in item.GridItems)
			{
				GridItem found = FindShown(child, name);
				if(found != null)
					return found;
			}
			return null;
		}

		private static object Get(Control view, string name)
		{
			object bag;
			return Row(view, name, out bag).GetValue(bag);
		}

		[Fact]
		public void LinkGridWritesTheLinkAndMapsAmplitudeLevels()
		{
			Control v = Show(new LinkSettingsView(_t));
			Set(v, "Link Type", LinkType.Passive);
			Set(v, "Amplitude Control", HighCurrent.Maximum);
			Assert.Equal(LinkType.Passive, _t.GetLinkController().LinkType);
			Assert.Equal(LinkType.Passive, Get(v, "Link Type"));
			// Maximum is stored as amplitude 3.
			Assert.Equal(3, ((PmcSerdesController)_t.GetLinkController().GetSfp(SfpModuleOption.Sfp1).GetSerdes()).AmplitudeControl);
		}

		[Fact]
		public void LinkGridShowsTheExternalReferenceFrequencyAndTheRxLosAsTheirHelpSays()
		{
			Control v = Show(new LinkSettingsView(_t));
			object bag;
			Set(v, "Reference Frequency Source", InternalExternalType.External);
			// The external frequency row is editable only while the source is External; with
			// Internal it is not offered at all.
			Assert.False(Row(v, "External Reference Frequency", out bag).IsReadOnly);
			Set(v, "Reference Frequency Source", InternalExternalType.Internal);
			Assert.Throws<ArgumentException>(delegate { Row(v, "External Reference Frequency", out bag); });

			HgController hw = _t.GetHardwareSystem().HgController;
			// Marks SFP 1 as present with an EEPROM entry and a lost receive signal;
			// HWStatusUpdate then copies the simulated status into the link controller.
			hw.WriteRegister("Sfp1Present", 1);
			hw.WriteMemory("Sfp1Eeprom", 65, new uint[] {0x1A});
			hw.WriteRegister("Sfp1RxLos", 1);
			_t.GetLinkController().HWStatusUpdate();
			PropertyDescriptor rxLos = Row(v, "RX LOS", out bag);
			// The row's converter turns the status into the help text.
			Assert.Equal("RX Signal Lost", rxLos.Converter.ConvertToString(rxLos.GetValue(bag)));
		}

		[Fact]
		public void LinkGridKeepsTheBlockedBitRateReadOnlyWhenTheDisplayIsUpdated()
		{
			LinkSettingsView v = (LinkSettingsView)Show(new LinkSettingsView(_t));
			v.ParameterBlockingLink(true);
			// UpdateDisplay rebuilds the rows, and the block must survive that rebuild.
			v.UpdateDisplay();
			object bag;
			Assert.True(Row(v, "Line Bit Rate", out bag).IsReadOnly);
			v.ParameterBlockingLink(false);
			Assert.False(Row(v, "Line Bit Rate", out bag).IsReadOnly);
		}

		[Fact]
		public void CMGridClampsTheHyperframeAndPostsARefusedPattern()
		{
			Control v = Show(new CMView(_t));
			// 200 is clamped to 149.
			Set(v, "Starting Hyperframe Number (0-149)", "200");
			// "12" is refused, so the previous pattern stays and a message is posted.
			Set(v, "Trigger Pattern", "12");
			Assert.Equal(149, _t.GetCAndMController().StartingHfn);
			Assert.Equal(149, Get(v, "Starting Hyperframe Number (0-149)"));
			Assert.Equal("0111111001111110", _t.GetCAndMController().CaptureTriggerPattern);
			Assert.Contains("The trigger pattern must be 16 binary digits (0 or 1).", _messages);
		}

		[Fact]
		public void DownlinkGridClampsTheSampleWidth()
		{
			Control v = Show(new DownlinkView(_t));
			// 24 is clamped to 20.
			Set(v, "IQ Sample Width", "24");
			Set(v, "Operating State", true);
			Assert.Equal(20, _t.GetDownlinkController().OutputSampleWidth);
			Assert.Equal(20, Get(v, "IQ Sample Width"));
			Assert.True(_t.DownlinkOpState);
		}

		[Fact]
		public void UplinkViewClampsAndRoundsAddressesAndPostsARefusedAxC()
		{
			Control v = Show(new UplinkView(_t));
			// 99 is refused: the AxC stays 0 and exactly one message is posted.
			Set(v, "AxC", "99");
			Assert.Equal(0, _t.GetUplinkController().AntennaCarrierID);
			Assert.Single(_messages);
			Set(v, "AxC", "3");
			Set(v, "Frame Packing Option", FramePackingOption.Flexible);
			// Word 20 is clamped to 15, and bit 5 is stored as 6.
			Set(v, "Word Address", "20");
			Set(v, "Bit Address", "5");
			Assert.Equal(3, _t.GetUplinkController().AntennaCarrierID);
			Assert.Equal(15, _t.GetUplinkController().WordAddress);
			Assert.Equal(6, _t.GetUplinkController().BitAddress);
			Assert.Equal(6, Get(v, "Bit Address"));
		}

		[Fact]
		public void UplinkViewLocksTheDestinationWhileRunningAndShowsItAtOnce()
		{
			UplinkView v = (UplinkView)Show(new UplinkView(_t));
			v.PlayView();
			// Events are pumped so the grid shows the new read-only state before it is checked.
			Application.DoEvents();
			Assert.True(ShownReadOnly(v, "Destination"));
			v.StopView();
			Application.DoEvents();
			Assert.False(ShownReadOnly(v, "Destination"));
		}

		[Fact]
		public void BerGridClampsAndParsesAndOffersBerAloneOnTheDpdch()
		{
			Control v = Show(new BerView(_t));
			BerController ber = _t.GetUplinkController().GetBerController();
			// 99999999 is clamped to 16777215, and the limit is rounded to 4 decimals and shown as
			// "0.5679".
			Set(v, "Scrambling Code", "99999999");
			Set(v, "Pass/Fail Limit", "0.56789");
			// "abc" does not parse, so the count stays at 10000.
			Set(v, "Number of Bits or Blocks", "abc");
			Assert.Equal(16777215, ber.ScramblingCode);
			Assert.Equal(0.5679, ber.PassFailLimit);
			Assert.Equal("0.5679", Get(v, "Pass/Fail Limit"));
			Assert.Equal(10000, ber.NumberOfBitsOrBlocks);
			// On the DPDCH the list offers BER alone, so BLER cannot be chosen.
			object bag;
			Assert.Equal(1, Row(v, "Measurement Type", out bag).Converter.GetStandardValues().Count);
		}

		[Fact]
		public void BerGridKeepsTheManualTriggerDelayLockedWhileReady()
		{
			Control v = Show(new BerView(_t));
			// Manual frame synchronization makes the trigger delay editable.
			Set(v, "Frame Synchronization Mode", FrameSynchronizationMode.Manual);
			Assert.False(ShownReadOnly(v, "Frame Trigger Delay"));
			UplinkController uplink = _t.GetUplinkController();
			uplink.DestinationType = DestinationTypeEnum.BER;
			uplink.GetCurrentDestination().IntermediateStart();
			_t.GetHardwareSystem().HgController.WriteRegister("BerDemodSync", 1);
			BerStateMachine machine = uplink.GetBerController().GetBerStateMachine();
			// Pumping events while polling lets the view handle each state change as the machine
			// reaches Ready.
			for(int i = 0; i < 300 && machine.GetState() != BerInternalState.Ready; i++)
			{
				System.Threading.Thread.Sleep(10);
				Application.DoEvents();
			}
			Application.DoEvents();
			Assert.Equal(BerInternalState.Ready, machine.GetState());
			// The limit stays editable in Ready; its change must not unlock the delay.
			Set(v, "Pass/Fail Limit", "0.01");
			Application.DoEvents();
			Assert.True(ShownReadOnly(v, "Frame Trigger Delay"));
			uplink.GetCurrentDestination().IntermediateStop();
		}

		[Fact]
		public void TimingGridClampsTheTriggerDelay()
		{
			Control v = Show(new TimingMeasurementView(_t));
			// 20000000 is clamped to 16000000.
			Set(v, "Start Trigger Delay (TC/32)", "20000000");
			Assert.Equal(16000000u, _t.GetTMController().StartTriggerDelay);
			Assert.Equal(16000000u, Get(v, "Start Trigger Delay (TC/32)"));
		}

		[Fact]
		public void MarkersViewTurnsTheOutputOnAndLimitsTheOffset()
		{
			Control v = Show(new MarkersView(_t));
			object bag;
			// A bool row would be toggled as a bool by the grid; it holds a MarkerModeType.
			Assert.Equal(typeof(MarkerModeType), Row(v, "Output Mode", out bag).PropertyType);
			Set(v, "Output Mode", MarkerModeType.On);
			// -1 is refused with one message; the largest int is then clamped to the marker's
			// maximum offset.
			Set(v, "Timing Offset (TC/32)", "-1");
			Assert.Single(_messages);
			Set(v, "Timing Offset (TC/32)", "2147483647");
			Assert.Equal(MarkerModeType.On, _t.GetMarkerController().Marker1Mode);
			Assert.Equal(MarkerModeType.On, Get(v, "Output Mode"));
			Assert.Equal(_t.GetMarkerController().GetMaxLimitOffset(0), _t.GetMarkerController().Marker1Offset);
		}

		[Fact]
		public void MessageWindowShowsEachPostedMessageUntilCleared()
		{
			MessageWindowForm f = new MessageWindowForm(_t.GetMessageMonitorModel());
			try
			{
				DataGrid grid = (DataGrid)Find(f, typeof(DataGrid), new ArrayList())[0];
				DataTable table = (DataTable)grid.DataSource;
				f.Show();
				_t.Start();
				// The message row is added at once, before any event pumping; the grid shows it
				// only after DoEvents.
				Assert.Equal(1, table.Rows.Count);
				Assert.Equal("Simulated System", table.Rows[0]["Message"]);
				Assert.Equal(MessageType.WARNING.ToString(), table.Rows[0]["Type"]);
				Application.DoEvents();
				Assert.Equal(1, grid.VisibleRowCount);
				((Button)Find(f, typeof(Button), new ArrayList())[0]).PerformClick();
				Assert.Equal(0, table.Rows.Count);
			}
			finally
			{
				// DisposeMe is called in finally so a failed assertion still releases the form.
				f.DisposeMe();
			}
		}

		[Fact]
		public void StatusMonitorShowsTheCurrentTextOfEachItem()
		{
			StatusMonitorForm f = new StatusMonitorForm(_t.GetStatusMonitorModel());
			try
			{
				f.Show();
				Application.DoEvents();
				_t.ConnectLink();
				// Get searches the form's PropertyGrids too, so the "Link State" row shows
				// CurrentState as text.
				Assert.Equal(_t.GetLinkController().CurrentState.ToString(), Get(f, "Link State"));
				Assert.NotEqual(LinkSetupState.Reset, _t.GetLinkController().CurrentState);
			}
			finally
			{
				f.DisposeMe();
			}
		}

		[Fact]
		public void CMFormShowsTheReceivedCAndM()
		{
			CMForm f = new CMForm(_t.GetCAndMController());
			try
			{
				// The received C&M lines fill the form's text box one for one.
				_t.GetCAndMController().ReceiveCAndM();
				string[] received = _t.GetCAndMController().GetCAndMReceivedModel().ReceivedData;
				TextBoxBase box = (TextBoxBase)Find(f, typeof(TextBoxBase), new ArrayList())[0];
				Assert.NotEmpty(received);
				Assert.Equal(received, box.Lines);
			}
			finally
			{
				f.DisposeMe();
			}
		}

		[Fact]
		public void WaveformChooserOkWithNoFileLeavesTheCarrierWithoutAWaveform()
		{
			DownlinkWaveformChooser f = new DownlinkWaveformChooser(_t.GetDownlinkController(), 1);
			try
			{
				f.Show();
				Application.DoEvents();
				// Only the button labelled OK is clicked, with no waveform file chosen.
				foreach(Button b in Find(f, typeof(Button), new ArrayList()))
					if(b.Text == "OK")
						b.PerformClick();
				Assert.Null(_t.GetDownlinkController().GetCarrier(1).WaveformData);
			}
			finally
			{
				f.DisposeMe();
			}
		}

		[Fact]
		public void DownlinkTableReportsAndRevertsAnOutOfRangeWordAddress()
		{
			Control v = Show(new DownlinkView(_t));
			_t.GetDownlinkController().FramePacking = FramePackingOption.Flexible;
			DataGrid grid = (DataGrid)Find(v, typeof(DataGrid), new ArrayList())[0];
			DataRow row = ((DataTable)grid.DataSource).Rows[2];
			int before = _t.GetDownlinkController().GetCarrier(2).WAddress;
			// An out-of-range edit is reverted both in the row and in the carrier, and the newest
			// message names the valid range.
			row["W Address"] = 99;
			Assert.Equal(before, row["W Address"]);
			Assert.Equal(before, _t.GetDownlinkController().GetCarrier(2).WAddress);
			Assert.Contains("The word address must be 1 to 15.", _messages[_messages.Count - 1]);
		}
	}
}
