// A message posted to the message monitor.
using System;

namespace Agilent.BasebandStudio.N5103.CommonUtilities
{
	/// <summary>
	/// The kind of a message. The spellings the views use for one kind share one value. RAW, IQ and
	/// KEYWORD name the message window's error, warning and info icons, so they come first.
	/// </summary>
	public enum MessageType
	{
		RAW = 0,
		ERROR = RAW,
		Error = RAW,
		Err = RAW,
		ERR = RAW,
		IQ = 1,
		WARNING = IQ,
		KEYWORD = 2,
		INFO = KEYWORD,
		Info = KEYWORD,
		ActionIncomplete = 3
	}

	/// <summary>
	/// A message: where it came from, its text, when it was received and its kind.
	/// </summary>
	public class Message
	{
		private object _source;
		private string _messageText;
		private DateTime _received;
		private MessageType _messageType;

		public Message(object source, string text, DateTime received, MessageType type)
		{
			_source = source;
			_messageText = text;
			_received = received;
			_messageType = type;
		}

		/// <summary>
		/// The object, or the name, that posted the message.
		/// </summary>
		public object Source
		{
			get { return _source; }
		}

		/// <summary>
		/// The message text.
		/// </summary>
		public string MessageText
		{
			get { return _messageText; }
		}

		/// <summary>
		/// When the message was received.
		/// </summary>
		public DateTime Received
		{
			get { return _received; }
		}

		/// <summary>
		/// The kind of the message.
		/// </summary>
		public MessageType MessageType
		{
			get { return _messageType; }
		}
	}
}
