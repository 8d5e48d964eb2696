/*
 * Wraps the timing measurement grid in a user control, loading the grid's picture from this
 * control's resources and passing the test object through. _reTest is assigned before
 * InitializeComponent because the grid constructor needs it. UpdateDisplay syncs polarity row
 * visibility and then repaints.
 */
namespace Agilent.BasebandStudio.N5103
{
	using System.Windows.Forms;
	using Agilent.BasebandStudio.N5103.CommonUtilities;
	using Agilent.BasebandStudio.N5103.Hardware;
	using Agilent.BasebandStudio.N5103.TimingMeasurement;

	/// <summary>
	/// TimingMeasurementView hosts the timing measurement grid with its graphic.
	/// </summary>
	public class TimingMeasurementView : System.Windows.Forms.UserControl
	{
		private TimingMeasurementGrid timingMeasurementGrid1;
		private RETest _reTest = null;

		public TimingMeasurementView(RETest reTest)
		{
			_reTest = reTest;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources
				= new System.Resources.ResourceManager(typeof(TimingMeasurementView));
			System.Drawing.Image timingMeasurementGraphic = (System.Drawing.Image)resources.GetObject("pictureBox1.Image");
			this.timingMeasurementGrid1 = new Agilent.BasebandStudio.N5103.TimingMeasurementGrid(_reTest, timingMeasurementGraphic);
			this.SuspendLayout();
			// 
			// timingMeasurementGrid1
			// 
			this.timingMeasurementGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.timingMeasurementGrid1.HintVisible = true;
			this.timingMeasurementGrid1.Location = new System.Drawing.Point(0, 0);
			this.timingMeasurementGrid1.Name = "timingMeasurementGrid1";
			this.timingMeasurementGrid1.Size = new System.Drawing.Size(728, 432);
			this.timingMeasurementGrid1.TabIndex = 0;
			// 
			// TimingMeasurementView
			// 
			this.Controls.Add(this.timingMeasurementGrid1);
			this.Name = "TimingMeasurementView";
			this.Size = new System.Drawing.Size(728, 584);
			this.ResumeLayout(false);
		}
		public override void Refresh()
		{
			base.Refresh();
			// Repaints the child grid too, so its rows reread live values.
			this.timingMeasurementGrid1.Refresh();
		}
		public void UpdateDisplay()
		{
			this.timingMeasurementGrid1.UpdateDisplay();
			this.Refresh();
		}
	}
}
