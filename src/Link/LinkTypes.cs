// The link's enums, and the delegates and event arguments of the link controller's events.
using System;

namespace Agilent.BasebandStudio.N5103.Link
{
	/// <summary>
	/// How the link is set up. The grid offers Active and Passive; Single is a single link that has
	/// no HDLC C&amp;M channel.
	/// </summary>
	public enum LinkType
	{
		Active = 0,
		Passive = 1,
		Single = 2
	}

	/// <summary>
	/// The value of a CPRI L1 in-band bit.
	/// </summary>
	public enum SetClearBit
	{
		Clear = 0,
		Set = 1
	}

	/// <summary>
	/// The states of the CPRI link setup, in setup order, so that a lower value is a state
	/// nearer reset. The older names share the value of the state they stand for.
	/// </summary>
	public enum LinkSetupState
	{
		Reset = 0,
		OutOfSync = Reset,
		L1Sync = 1,
		ProtocolSetup = 2,
		L2Setup = 3,
		PassiveMode = 4,
		Acquire = PassiveMode,
		LinkHandshake = PassiveMode,
		ActiveMode = 5,
		LinkUp = ActiveMode
	}

	/// <summary>
	/// Tells that the link setup state changed.
	/// </summary>
	public delegate void LinkStateChangedHandler(object sender, LinkStateEventArgs e);

	/// <summary>
	/// Tells that the line rate changed, so the images and settings for the new rate must be loaded.
	/// </summary>
	public delegate void LinkRateChangedHandler(object sender, LinkRateEventArgs e);

	/// <summary>
	/// Tells that another SFP module was selected.
	/// </summary>
	public delegate void SfpSelectionChangedEventHandler(object sender, SfpSelectionChangedEventArgs e);

	/// <summary>
	/// The link setup state before and after a change.
	/// </summary>
	public class LinkStateEventArgs : EventArgs
	{
		private LinkSetupState _prevState;
		private LinkSetupState _curState;

		public LinkStateEventArgs(LinkSetupState prevState, LinkSetupState curState)
		{
			_prevState = prevState;
			_curState = curState;
		}

		/// <summary>
		/// The state before the change.
		/// </summary>
		public LinkSetupState GetPrevState()
		{
			return _prevState;
		}

		/// <summary>
		/// The state after the change.
		/// </summary>
		public LinkSetupState GetCurState()
		{
			return _curState;
		}
	}

	/// <summary>
	/// A change of the line rate; the new rate is in HgController.LineRate.
	/// </summary>
	public class LinkRateEventArgs : EventArgs
	{
	}

	/// <summary>
	/// A change of the selected SFP module; the new one is in HgController.SfpSelect.
	/// </summary>
	public class SfpSelectionChangedEventArgs : EventArgs
	{
	}
}
