// The model of the last C&M capture, shown as text by the C&M form.
using System;
using Agilent.BasebandStudio.N5103.CommonUtilities;

namespace Agilent.BasebandStudio.N5103.CAndM
{
	/// <summary>
	/// The received C&amp;M as hex text lines. Raises OnModelChanged with EventArgs.Empty when a
	/// new capture replaces them.
	/// </summary>
	public class CAndMReceivedModel : ControllerModel
	{
		private string[] _receivedData = new string[0];

		/// <summary>
		/// One line for every 16 control words: where they are (UMTS frame, hyperframe, first
		/// control word of the hyperframe), then the words in hex.
		/// </summary>
		public string[] ReceivedData
		{
			get { return _receivedData; }
		}

		internal void SetReceivedData(string[] lines)
		{
			_receivedData = lines;
			FireModelChanged(this, EventArgs.Empty);
		}
	}
}
