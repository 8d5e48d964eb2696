// The base that every controller shares: its model, the monitor models, the hardware, the dirty
// flag and the Export/Import/PostLoad/Reset pattern.
using System;
using System.Xml;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103.CommonUtilities
{
	/// <summary>
	/// A setter stores the value, marks the controller dirty, writes the value to the hardware
	/// when there is one and raises ControllerModel.OnModelChanged. Export writes the
	/// controller's element with its settings, Import reads the same element back, Reset restores
	/// the defaults and PostLoad writes every setting to the hardware.
	/// </summary>
	public abstract class Controller
	{
		private string _xmlElementTag;
		private ControllerModel _controllerModel = new ControllerModel();
		private MessageMonitorModel _messageMonitorModel = null;
		private StatusMonitorModel _statusMonitorModel = null;
		protected HgController _hgController = null;
		protected bool _dirty = false;

		protected Controller(string xmlElementTag)
		{
			_xmlElementTag = xmlElementTag;
		}

		/// <summary>
		/// The model the views listen to.
		/// </summary>
		public ControllerModel ControllerModel
		{
			get { return _controllerModel; }
		}

		/// <summary>
		/// Where the controller posts its messages.
		/// </summary>
		public virtual MessageMonitorModel MessageMonitorModel
		{
			get { return _messageMonitorModel; }
			set { _messageMonitorModel = value; }
		}

		/// <summary>
		/// Where the controller keeps its status items. They are added when the model is given.
		/// </summary>
		public virtual StatusMonitorModel StatusMonitorModel
		{
			get { return _statusMonitorModel; }
			set
			{
				_statusMonitorModel = value;
				AddStatusItems(value);
			}
		}

		/// <summary>
		/// Adds the controller's status items to the model; none by default.
		/// </summary>
		protected virtual void AddStatusItems(StatusMonitorModel model)
		{
		}

		/// <summary>
		/// Gives the controller the hardware it writes to.
		/// </summary>
		public virtual void SetHardwareSystem(HgController hgController)
		{
			_hgController = hgController;
		}

		/// <summary>
		/// True when a setting changed since the last Export, Import or Reset.
		/// </summary>
		public virtual bool IsDirty()
		{
			return _dirty;
		}

		/// <summary>
		/// Writes the controller's element with its settings.
		/// </summary>
		public virtual void Export(XmlWriter w)
		{
			w.WriteStartElement(_xmlElementTag);
			ExportSettings(w);
			w.WriteEndElement();
			_dirty = false;
		}

		/// <summary>
		/// Reads the element Export writes.
		/// </summary>
		public virtual void Import(XmlReader r)
		{
			r.ReadStartElement(_xmlElementTag);
			ImportSettings(r);
			r.ReadEndElement();
			_dirty = false;
		}

		/// <summary>
		/// Restores the default settings.
		/// </summary>
		public virtual void Reset()
		{
			ResetSettings();
			_dirty = false;
			_controllerModel.FireModelChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Writes every setting to the hardware.
		/// </summary>
		public abstract void PostLoad();

		protected abstract void ExportSettings(XmlWriter w);

		protected abstract void ImportSettings(XmlReader r);

		protected abstract void ResetSettings();

		/// <summary>
		/// Marks the controller dirty and tells the views.
		/// </summary>
		protected void Changed(EventArgs e)
		{
			_dirty = true;
			_controllerModel.FireModelChanged(this, e);
		}

		/// <summary>
		/// Sets the text of one of the controller's status items, when there is a status monitor.
		/// </summary>
		protected void UpdateStatus(Status status, string text)
		{
			if(_statusMonitorModel != null)
			{
				_statusMonitorModel.UpdateStatus(status, text);
			}
		}

		/// <summary>
		/// Posts a message, when there is a message monitor.
		/// </summary>
		protected void PostMessage(string text, MessageType type)
		{
			if(_messageMonitorModel != null)
			{
				_messageMonitorModel.PostMessage(new Message(this, text, DateTime.Now, type));
			}
		}
	}
}
