// Test of the host's window (example/): it joins every view to RETest on a simulated system and
// runs and stops the measurements.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Example;
using Xunit;

namespace Agilent.BasebandStudio.N5103.Tests
{
	public class ExampleTests
	{
		[Fact]
		public void MainFormShowsEveryViewAndRunsAndStopsOnASimulatedSystem()
		{
			MainForm form = new MainForm(null);
			RETest t = (RETest)typeof(MainForm).GetField("_reTest", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			List<string> messages = new List<string>();
			t.GetMessageMonitorModel().OnModelChanged += delegate(object s, EventArgs e) { messages.Add(((MessagePostedEventArgs)e).GetMessage().MessageText); };
			try
			{
				List<Type> views = new List<Type>();
				foreach(TabPage page in ((TabControl)form.Controls[0]).TabPages)
					views.Add(page.Controls[0].GetType());
				Assert.Equal(new Type[] {typeof(LinkSettingsView), typeof(CMView), typeof(DownlinkView), typeof(UplinkView),
					typeof(BerView), typeof(TimingMeasurementView), typeof(MarkersView)}, views);
				form.OnRun(null, EventArgs.Empty);
				Assert.True(t.IsPlaying());
				Assert.Equal(new string[] {"Simulated System"}, messages);
				form.OnStop(null, EventArgs.Empty);
				Assert.False(t.IsPlaying());

				// Link > Disconnect stops the run, and the views leave their running state.
				form.OnRun(null, EventArgs.Empty);
				form.Menu.MenuItems[2].MenuItems[1].PerformClick();
				Assert.False(t.IsPlaying());
				Assert.True(((TabControl)form.Controls[0]).TabPages[2].Controls[0].Controls["_downlinkTable"].Enabled);
			}
			finally
			{
				t.Exit();
				form.Dispose();
			}
		}
	}
}
