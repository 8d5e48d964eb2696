// The error/warning/info message log that the controllers post to and MessageWindowForm shows.
using System;

namespace Agilent.BasebandStudio.N5103.CommonUtilities
{
	/// <summary>
	/// Tells the message window that a message was posted.
	/// </summary>
	public class MessagePostedEventArgs : EventArgs
	{
		private Message _message;

		public MessagePostedEventArgs(Message m)
		{
			_message = m;
		}

		/// <summary>
		/// The message that was posted.
		/// </summary>
		public Message GetMessage()
		{
			return _message;
		}
	}

	/// <summary>
	/// Passes each posted message on to the views. Messages are not kept.
	/// </summary>
	public class MessageMonitorModel : ControllerModel
	{
		/// <summary>
		/// Posts a message: OnModelChanged is raised with a MessagePostedEventArgs.
		/// </summary>
		public void PostMessage(Message m)
		{
			FireModelChanged(this, new MessagePostedEventArgs(m));
		}
	}
}
