/*
 * Hosts a single SFPGrid docked to fill the window, exposes it through Grid, and repaints it
 * alongside the form on Refresh.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace Agilent.BasebandStudio.N5103  {
	public class SFPForm : System.Windows.Forms.Form
	{
        private SFPGrid sfpGrid1;

        public SFPForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        public SFPGrid Grid
        {
            get 
            {
                return sfpGrid1;
            }
        }
        public override void Refresh()
        {
            base.Refresh();
            sfpGrid1.Refresh();
        }

		/// <summary>
		/// Left empty, so ordinary Dispose calls release nothing; DisposeMe is what hands disposal
		/// to the base form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
		}
		public void  DisposeMe()
		{
            base.Dispose(true);
		}

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.sfpGrid1 = new SFPGrid();
            this.SuspendLayout();
            // 
            // sfpGrid1
            // 
            this.sfpGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sfpGrid1.GraphicsVisible = false;
            this.sfpGrid1.HintVisible = true;
            this.sfpGrid1.Location = new System.Drawing.Point(0, 0);
            this.sfpGrid1.Name = "sfpGrid1";
            this.sfpGrid1.Size = new System.Drawing.Size(616, 543);
            this.sfpGrid1.TabIndex = 0;
            // 
            // SFPForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(616, 543);
            this.Controls.Add(this.sfpGrid1);
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SFPForm));
            this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
            this.Name = "SFPForm";
            this.Text = "SFPForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SFPForm_Closing);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Hides the window when the form starts closing.
        /// </summary>
        private void SFPForm_Closing(object sender, CancelEventArgs e)
        {
            this.Hide();
        }

    }
}
