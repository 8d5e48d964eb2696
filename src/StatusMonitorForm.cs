/*
 * Shows a status model in a docked read-only grid inside a window and redraws it whenever the
 * model raises its change event. The constructor hands the model to the grid and subscribes to the
 * event. DisposeMe removes that subscription and releases the form; the Dispose override itself
 * does nothing, so DisposeMe is the path that frees it.
 */
namespace Agilent.BasebandStudio.N5103
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using Agilent.BasebandStudio.N5103.CommonUtilities;

	/// <summary>
	/// StatusMonitorForm displays the status (read-only).
	/// </summary>
	public class StatusMonitorForm : System.Windows.Forms.Form
	{
		StatusMonitorGrid statusMonitorGrid1;
		private StatusMonitorModel _model = null;
		public StatusMonitorForm(StatusMonitorModel m)
		{
			InitializeComponent();
			_model = m;
			statusMonitorGrid1.SetModel(_model);
			_model.OnModelChanged += new ModelChangedHandler(OnStatusModelChanged);
		}

		protected override void Dispose( bool disposing )
		{
		}
	
		private System.ComponentModel.Container components = null;

		public void DisposeMe()
		{
			_model.OnModelChanged -= new ModelChangedHandler(OnStatusModelChanged);
			if (components != null)
			{
				components.Dispose();
			}
			base.Dispose(true);
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StatusMonitorForm));
			this.statusMonitorGrid1 = new Agilent.BasebandStudio.N5103.StatusMonitorGrid();
			this.SuspendLayout();
			// 
			// statusMonitorGrid1
			// 
			this.statusMonitorGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.statusMonitorGrid1.GraphicsVisible = false;
			this.statusMonitorGrid1.HintVisible = true;
			this.statusMonitorGrid1.Location = new System.Drawing.Point(0, 0);
			this.statusMonitorGrid1.Name = "statusMonitorGrid1";
			this.statusMonitorGrid1.Size = new System.Drawing.Size(492, 573);
			this.statusMonitorGrid1.TabIndex = 0;
			// 
			// StatusMonitorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(492, 573);
			this.Controls.Add(this.statusMonitorGrid1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "StatusMonitorForm";
			this.Text = "Status Monitor";
			this.Closing += new CancelEventHandler(StatusMonitorForm_Closing);
			this.ResumeLayout(false);

		}
		#region EVENT_HANDLER


		private void StatusMonitorForm_Closing(object sender, CancelEventArgs e)
		{
			Hide();
		}

		private void OnStatusModelChanged(object sender, EventArgs e)
		{
			this.Refresh();
		}
		#endregion

		/// <summary>
		/// Overridden so that a model change also repaints the child grid, which rereads each row's
		/// value through its own callback.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();
			this.statusMonitorGrid1.Refresh();
		}

	}
}
