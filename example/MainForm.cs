// The host's part: one window that creates RETest, hands it a hardware system and shows the views.
using System;
using System.Windows.Forms;
using System.Xml;
using Agilent.BasebandStudio.N5103.HardwareSystem;

namespace Agilent.BasebandStudio.N5103.Example
{
	/// <summary>
	/// One tab per view, the monitors and the SFP details from the View menu, and the calls the
	/// views and RETest leave to their host: run and stop, connect and disconnect the link, open,
	/// save and reset the settings, and exit.
	/// </summary>
	public class MainForm : Form
	{
		private RETest _reTest;
		private N5101A_N5103A_HwSystem _system;
		private MessageWindowForm _messageWindowForm;
		private StatusMonitorForm _statusMonitorForm;
		private LinkSettingsView _linkSettingsView;
		private CMView _cmView;
		private DownlinkView _downlinkView;
		private UplinkView _uplinkView;
		private BerView _berView;
		private TimingMeasurementView _timingMeasurementView;
		private MarkersView _markersView;
		private TabControl _tabControl;

		/// <param name="barCode">the instrument's bar code; null for a simulated system</param>
		public MainForm(string barCode)
		{
			_reTest = new RETest();
			_system = new N5101A_N5103A_HwSystem(barCode == null, barCode);
			// The message window listens before the system is set, so that the licence check's
			// fallback to simulation is shown.
			_messageWindowForm = new MessageWindowForm(_reTest.GetMessageMonitorModel());
			_reTest.SetHardwareSystem(_system);
			_statusMonitorForm = new StatusMonitorForm(_reTest.GetStatusMonitorModel());
			_reTest.MeasurementsStoppedEvent += new MeasurementsStoppedEventHandler(OnMeasurementsStopped);

			_linkSettingsView = new LinkSettingsView(_reTest);
			_cmView = new CMView(_reTest);
			_downlinkView = new DownlinkView(_reTest);
			_uplinkView = new UplinkView(_reTest);
			_berView = new BerView(_reTest);
			_timingMeasurementView = new TimingMeasurementView(_reTest);
			_markersView = new MarkersView(_reTest);

			_tabControl = new TabControl();
			_tabControl.Dock = DockStyle.Fill;
			AddTab("Link", _linkSettingsView);
			AddTab("C&&M", _cmView);
			AddTab("Downlink", _downlinkView);
			AddTab("Uplink", _uplinkView);
			AddTab("BER", _berView);
			AddTab("Timing Measurement", _timingMeasurementView);
			AddTab("Markers", _markersView);
			Controls.Add(_tabControl);

			MainMenu menu = new MainMenu();
			MenuItem file = menu.MenuItems.Add("&File");
			file.MenuItems.Add("&Open...", new EventHandler(OnOpen));
			file.MenuItems.Add("&Save...", new EventHandler(OnSave));
			file.MenuItems.Add("&Reset", new EventHandler(OnReset));
			file.MenuItems.Add("E&xit", new EventHandler(OnExit));
			MenuItem run = menu.MenuItems.Add("&Run");
			run.MenuItems.Add("&Run", new EventHandler(OnRun));
			run.MenuItems.Add("&Stop", new EventHandler(OnStop));
			MenuItem link = menu.MenuItems.Add("&Link");
			link.MenuItems.Add("&Connect", new EventHandler(OnConnect));
			link.MenuItems.Add("&Disconnect", new EventHandler(OnDisconnect));
			MenuItem view = menu.MenuItems.Add("&View");
			view.MenuItems.Add("&Messages", new EventHandler(OnShowMessages));
			view.MenuItems.Add("S&tatus", new EventHandler(OnShowStatus));
			view.MenuItems.Add("S&FP Details", new EventHandler(OnShowSfpDetails));
			Menu = menu;

			Text = "RE Test";
			Width = 900;
			Height = 700;
			Closing += new System.ComponentModel.CancelEventHandler(OnClosing);
		}

		private void AddTab(string title, Control view)
		{
			TabPage page = new TabPage(title);
			view.Dock = DockStyle.Fill;
			page.Controls.Add(view);
			_tabControl.TabPages.Add(page);
		}

		/// <summary>
		/// Starts the measurements; a refused start is shown and stopped again.
		/// </summary>
		public void OnRun(object sender, EventArgs e)
		{
			try
			{
				_reTest.Start();
				_downlinkView.PlayView();
				_uplinkView.PlayView();
				_berView.PlayView();
				_cmView.EnableSendButtons(true);
			}
			catch(ApplicationException ex)
			{
				_reTest.Stop();
				MessageBox.Show(this, ex.Message, Text);
			}
		}

		public void OnStop(object sender, EventArgs e)
		{
			_reTest.Stop();
			StopViews();
		}

		private void StopViews()
		{
			_downlinkView.StopView();
			_uplinkView.StopView();
			_berView.StopView();
			_cmView.EnableSendButtons(false);
		}

		/// <summary>
		/// The processing thread stopped by itself.
		/// </summary>
		private void OnMeasurementsStopped(object sender, EventArgs e)
		{
			if(InvokeRequired)
			{
				BeginInvoke(new MeasurementsStoppedEventHandler(OnMeasurementsStopped), new object[] {sender, e});
				return;
			}
			_reTest.Stop();
			StopViews();
		}

		private void OnConnect(object sender, EventArgs e)
		{
			_reTest.ConnectLink();
			_linkSettingsView.ParameterBlockingLink(true);
			_cmView.ParameterBlockingLink(true);
		}

		private void OnDisconnect(object sender, EventArgs e)
		{
			_reTest.DisconnectLink();
			StopViews();
			_linkSettingsView.ParameterBlockingLink(false);
			_cmView.ParameterBlockingLink(false);
		}

		private void OnOpen(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Settings (*.xml)|*.xml";
			if(dialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			try
			{
				XmlTextReader r = new XmlTextReader(dialog.FileName);
				try
				{
					_reTest.Import(r);
				}
				finally
				{
					r.Close();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text);
			}
			UpdateViews();
		}

		private void OnSave(object sender, EventArgs e)
		{
			Save();
		}

		private bool Save()
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "Settings (*.xml)|*.xml";
			if(dialog.ShowDialog(this) != DialogResult.OK)
			{
				return false;
			}
			XmlTextWriter w = new XmlTextWriter(dialog.FileName, System.Text.Encoding.UTF8);
			w.Formatting = Formatting.Indented;
			try
			{
				_reTest.Export(w);
			}
			finally
			{
				w.Close();
			}
			return true;
		}

		private void OnReset(object sender, EventArgs e)
		{
			_reTest.Reset();
			UpdateViews();
		}

		private void UpdateViews()
		{
			_linkSettingsView.UpdateDisplay();
			_cmView.UpdateDisplay();
			_downlinkView.UpdateDisplay();
			_uplinkView.UpdateDisplay();
			_timingMeasurementView.UpdateDisplay();
			_markersView.UpdateDisplay();
		}

		private void OnShowMessages(object sender, EventArgs e)
		{
			_messageWindowForm.Show();
		}

		private void OnShowStatus(object sender, EventArgs e)
		{
			_statusMonitorForm.Show();
		}

		private void OnShowSfpDetails(object sender, EventArgs e)
		{
			((N5101A_N5103A_HwSystem_PropertyBag)_system.SystemDetailsAsPropertyBag).SfpForm.Show();
		}

		private void OnExit(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Asks to save changed settings, then exits RETest.
		/// </summary>
		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(_reTest.IsDirty())
			{
				DialogResult answer = MessageBox.Show(this, "Save the changed settings?", Text, MessageBoxButtons.YesNoCancel);
				if(answer == DialogResult.Cancel || (answer == DialogResult.Yes && !Save()))
				{
					e.Cancel = true;
					return;
				}
			}
			_reTest.Exit();
		}

		/// <summary>
		/// Starts on a simulated system, or on the instrument whose bar code is the first argument.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			string barCode = null;
			if(args.Length > 0)
			{
				barCode = args[0];
			}
			Application.Run(new MainForm(barCode));
		}
	}
}
