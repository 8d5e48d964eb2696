// The status items that the controllers keep up to date and StatusMonitorForm shows.
using System;
using System.Collections;

namespace Agilent.BasebandStudio.N5103.CommonUtilities
{
	/// <summary>
	/// One status item: a named, read-only line of text in a category.
	/// </summary>
	public class Status
	{
		private string _name;
		private string _category;
		private string _description;
		private string _text;

		public Status(string name, string category, string description, string text)
		{
			_name = name;
			_category = category;
			_description = description;
			_text = text;
		}

		public string Name
		{
			get { return _name; }
		}

		public string Category
		{
			get { return _category; }
		}

		public string Description
		{
			get { return _description; }
		}

		/// <summary>
		/// The current value of the item.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}
	}

	/// <summary>
	/// Holds the status items. The controllers add theirs when they are given the model, before
	/// any view lays the items out, and then change the Text of the same items.
	/// </summary>
	public class StatusMonitorModel : ControllerModel
	{
		private ArrayList _statusList = new ArrayList();

		/// <summary>
		/// Adds a status item and returns it.
		/// </summary>
		public Status AddStatus(string name, string category, string description, string text)
		{
			Status status = new Status(name, category, description, text);
			_statusList.Add(status);
			return status;
		}

		/// <summary>
		/// Sets the text of an item and tells the views when it changed.
		/// </summary>
		public void UpdateStatus(Status status, string text)
		{
			if(status.Text != text)
			{
				status.Text = text;
				FireModelChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Enumerates the Status items in the order they were added.
		/// </summary>
		public IEnumerator StatusEnumerator()
		{
			return _statusList.GetEnumerator();
		}
	}
}
