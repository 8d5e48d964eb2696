/*
 * Turns each status entry of a model into a read-only string row in a property grid and reads row
 * values live from those entries. SetModel must run before the grid is shown. It walks the model's
 * enumerator, creates one spec per status and records each spec-to-status pair in a hashtable.
 * GetValueProcessing then uses that table to return the status's current Text.
 */
namespace Agilent.BasebandStudio.N5103
{
	using System.Collections;
	using System.ComponentModel;
	using Agilent.BasebandStudio.PropertyGridLibrary;
	using Agilent.BasebandStudio.N5103.CommonUtilities;

	/// <summary>
	/// StatusMonitorGrid lists the entries of a status model as read-only properties.
	/// </summary>

	public class StatusMonitorGrid : PropertyGridPanel
	{
		private System.ComponentModel.Container components = null;
		private StatusMonitorModel _model = null;
		private Hashtable _propertyToStatus = null;

		public StatusMonitorGrid()
			: base("Status Monitor")
		{
			InitializeComponent();
			_propertyToStatus = new Hashtable();
		}

		private void createLayout()
		{
			IEnumerator enumerator = _model.StatusEnumerator();
			// A model that returns no enumerator leaves the grid with no rows.
			if (enumerator == null)
				return;
			while (enumerator.MoveNext())
			{
				Status status = (Status)enumerator.Current;
				PropertySpec spec = new PropertySpec(status.Name, typeof(string),
					status.Category, status.Description, status.Text);
				_propertyToStatus.Add(spec, status);
				Add(spec);
				spec.State = DisplayState.ReadOnly;
			}
		}

		internal void SetModel(StatusMonitorModel m)
		{
			_model = m;
			createLayout();
		}

		protected override void GetValueProcessing(object sender, PropertySpecEventArgs e)
		{
			// Reading Text here means each refresh shows the status's current text, not the value
			// the spec was created with.
			e.Value = ((Status)_propertyToStatus[e.Property]).Text;
		}
		/// <summary>
		/// Dispose Components
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}		
}
