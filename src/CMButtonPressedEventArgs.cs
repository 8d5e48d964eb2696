using System;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Informs the ButtonPanel which button was pressed.
	/// </summary>
	public class CMButtonPressedEventArgs: EventArgs
	{
		/// <summary>
		/// Set once in the constructor and read-only afterwards, so every handler sees the same
		/// button.
		/// </summary>
		private CMButtonType m_cmButtonType;        
	    
		/// <summary>
		/// Initializes a new instance of <b>CMButtonPressedEventArgs</b> class.
		/// </summary>
		/// <param name="cmButtonType">The button type that is pressed.</param>
		public CMButtonPressedEventArgs(CMButtonType cmButtonType)
		{
			m_cmButtonType= cmButtonType;
		}

		/// <summary>
		/// Returns the CMButtonType.
		/// </summary>
		public CMButtonType CMButtonPressed
		{
			get
			{
				return m_cmButtonType;
			}
		}
	}
}
