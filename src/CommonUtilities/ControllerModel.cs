// The change-notification model that every controller and monitor model shares.
using System;
using System.Windows.Forms;

namespace Agilent.BasebandStudio.N5103.CommonUtilities
{
	/// <summary>
	/// One change-notification delegate for every model. Receivers tell the changes apart by the
	/// type of the event arguments.
	/// </summary>
	public delegate void ModelChangedHandler(object sender, EventArgs e);

	/// <summary>
	/// A model that tells its views when it has changed.
	/// </summary>
	public class ControllerModel
	{
		/// <summary>
		/// Raised after the value has changed.
		/// </summary>
		public event ModelChangedHandler OnModelChanged;

		/// <summary>
		/// Raises OnModelChanged. Controllers change from worker threads, so a handler that belongs
		/// to a control whose window lives on another thread is called on that thread.
		/// </summary>
		public void FireModelChanged(object sender, EventArgs e)
		{
			ModelChangedHandler handler = OnModelChanged;
			if(handler == null)
			{
				return;
			}
			foreach(ModelChangedHandler h in handler.GetInvocationList())
			{
				Control control = h.Target as Control;
				if(control != null && control.InvokeRequired)
				{
					control.BeginInvoke(h, new object[] {sender, e});
				}
				else
				{
					h(sender, e);
				}
			}
		}
	}
}
