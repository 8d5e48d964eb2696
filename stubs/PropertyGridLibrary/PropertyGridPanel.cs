// Stand-in for the maker's property-grid library, which can't be had: a panel that shows a list
// of PropertySpec rows in a System.Windows.Forms.PropertyGrid and hands every read and every edit
// to its subclass.
namespace Agilent.BasebandStudio.PropertyGridLibrary
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A PropertyGrid over a list of PropertySpec rows, grouped by category and in list order
	/// within a category, with an optional picture above it. Each value shown is read through
	/// GetValueProcessing and each edit is written through SetValueProcessing.
	/// </summary>
	public abstract class PropertyGridPanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The picture shown above the grid: the image given to the constructor.
		/// </summary>
		protected PictureBox graphicsControl;

		private PropertyGrid _propertyGrid;
		private PropertyBag _bag;
		private ArrayList _specs;
		private bool _graphicsVisible;
		private bool _loaded = false;
		private bool _refreshPending = false;

		/// <summary>
		/// A panel with the given title and no picture.
		/// </summary>
		protected PropertyGridPanel(string title)
			: this(title, null)
		{
		}

		/// <summary>
		/// A panel with the given title and the given picture above the grid.
		/// </summary>
		protected PropertyGridPanel(string title, Image graphics)
		{
			_specs = new ArrayList();
			_bag = new PropertyBag(this);

			_propertyGrid = new PropertyGrid();
			_propertyGrid.Dock = DockStyle.Fill;
			// Categorized without Alphabetical keeps the list order within each category.
			_propertyGrid.PropertySort = PropertySort.Categorized;
			_propertyGrid.ToolbarVisible = false;
			_propertyGrid.Name = "propertyGrid";

			graphicsControl = new PictureBox();
			graphicsControl.Dock = DockStyle.Top;
			graphicsControl.SizeMode = PictureBoxSizeMode.Zoom;
			graphicsControl.Name = "graphicsControl";
			graphicsControl.Image = graphics;
			if (graphics != null)
				graphicsControl.Height = graphics.Height;
			_graphicsVisible = (graphics != null);
			graphicsControl.Visible = _graphicsVisible;

			SuspendLayout();
			// The grid is added first so that it fills what the docked picture leaves.
			Controls.Add(_propertyGrid);
			Controls.Add(graphicsControl);
			Text = title;
			ResumeLayout(false);
		}

		#region Rows
		/// <summary>
		/// Appends a row and returns its index in the list.
		/// </summary>
		public int Add(PropertySpec spec)
		{
			if (spec == null)
				throw new ArgumentNullException("spec");
			int index;
			lock (_specs.SyncRoot)
			{
				index = _specs.Add(spec);
			}
			spec.StateChanged += new EventHandler(OnSpecStateChanged);
			RequestRefresh();
			return index;
		}

		/// <summary>
		/// Inserts a row at the given index of the list.
		/// </summary>
		public void Insert(int index, PropertySpec spec)
		{
			if (spec == null)
				throw new ArgumentNullException("spec");
			lock (_specs.SyncRoot)
			{
				_specs.Insert(index, spec);
			}
			spec.StateChanged += new EventHandler(OnSpecStateChanged);
			RequestRefresh();
		}

		/// <summary>
		/// Removes the row at the given index of the list.
		/// </summary>
		public void RemoveAt(int index)
		{
			PropertySpec spec;
			lock (_specs.SyncRoot)
			{
				spec = (PropertySpec)_specs[index];
				_specs.RemoveAt(index);
			}
			spec.StateChanged -= new EventHandler(OnSpecStateChanged);
			RequestRefresh();
		}

		private void OnSpecStateChanged(object sender, EventArgs e)
		{
			RequestRefresh();
		}

		internal PropertySpec[] GetSpecs()
		{
			lock (_specs.SyncRoot)
			{
				PropertySpec[] specs = new PropertySpec[_specs.Count];
				_specs.CopyTo(specs);
				return specs;
			}
		}
		#endregion

		#region Value processing
		/// <summary>
		/// Called on every read of a row's value. e.Value holds the spec's initial value; the
		/// handler sets it to the current one.
		/// </summary>
		protected abstract void GetValueProcessing(object sender, PropertySpecEventArgs e);

		/// <summary>
		/// Called on every edit of a row, with e.Value holding the new value. The base does
		/// nothing, for panels whose rows are never edited.
		/// </summary>
		protected virtual void SetValueProcessing(object sender, PropertySpecEventArgs e)
		{
		}

		internal object ReadValue(PropertySpec spec)
		{
			PropertySpecEventArgs e = new PropertySpecEventArgs(spec, spec.DefaultValue);
			GetValueProcessing(this, e);
			return e.Value;
		}

		internal void WriteValue(PropertySpec spec, object value)
		{
			PropertySpecEventArgs e = new PropertySpecEventArgs(spec, value);
			SetValueProcessing(this, e);
			// An edit may change states or swap rows, so the rows are rebuilt once it is done.
			RequestRefresh();
		}
		#endregion

		#region Display
		/// <summary>
		/// Shows or hides the help pane under the grid that holds the selected row's description.
		/// </summary>
		public bool HintVisible
		{
			get { return _propertyGrid.HelpVisible; }
			set { _propertyGrid.HelpVisible = value; }
		}

		/// <summary>
		/// Shows or hides the picture above the grid.
		/// </summary>
		public bool GraphicsVisible
		{
			get { return _graphicsVisible; }
			set
			{
				_graphicsVisible = value;
				graphicsControl.Visible = value;
			}
		}

		/// <summary>
		/// Rebuilds the rows from the specs' current states and reads every value again. It may
		/// be called from any thread.
		/// </summary>
		public override void Refresh()
		{
			if (InvokeRequired)
			{
				try
				{
					BeginInvoke(new MethodInvoker(Refresh));
				}
				catch (InvalidOperationException)
				{
					// The panel is being closed; there is nothing left to show.
				}
				return;
			}
			if (_loaded && !IsDisposed)
			{
				_propertyGrid.SelectedObject = _bag;
				_propertyGrid.Refresh();
			}
			base.Refresh();
		}

		/// <summary>
		/// The rows are first built when the panel is shown, after the subclass has added them.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_loaded = true;
			_propertyGrid.SelectedObject = _bag;
		}

		private void RequestRefresh()
		{
			if (!_loaded || _refreshPending || IsDisposed || !IsHandleCreated)
				return;
			_refreshPending = true;
			try
			{
				BeginInvoke(new MethodInvoker(PendingRefresh));
			}
			catch (InvalidOperationException)
			{
				_refreshPending = false;
			}
		}

		private void PendingRefresh()
		{
			_refreshPending = false;
			Refresh();
		}
		#endregion
	}
}
