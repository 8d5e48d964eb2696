// The event arguments the controllers raise OnModelChanged with, and what changed.
using System;

namespace Agilent.BasebandStudio.N5103.CommonUtilities
{
	/// <summary>
	/// The link values whose change the link model reports.
	/// </summary>
	public enum LinkParam
	{
		CurrentState,
		TerminationState,
		AcknowledgeRESetBit,
		LosAlarm,
		LofAlarm,
		RaiAlarm,
		SdiBitCpriExternal,
		SfpModule,
		LinkEnableFlag
	}

	/// <summary>
	/// A change of the link model.
	/// </summary>
	public class LinkEventArgs : EventArgs
	{
		private LinkParam _paramChanged;

		public LinkEventArgs(LinkParam paramChanged)
		{
			_paramChanged = paramChanged;
		}

		/// <summary>
		/// What changed.
		/// </summary>
		public LinkParam ParamChanged
		{
			get { return _paramChanged; }
		}
	}

	/// <summary>
	/// The C&amp;M values whose change the C&amp;M model reports.
	/// </summary>
	public enum CAndMParam
	{
		Achieved
	}

	/// <summary>
	/// A change of the C&amp;M model.
	/// </summary>
	public class CAndMEventArgs : EventArgs
	{
		private CAndMParam _paramChanged;

		public CAndMEventArgs(CAndMParam paramChanged)
		{
			_paramChanged = paramChanged;
		}

		/// <summary>
		/// What changed.
		/// </summary>
		public CAndMParam ParamChanged
		{
			get { return _paramChanged; }
		}
	}

	/// <summary>
	/// Tells whether a C&amp;M capture is running.
	/// </summary>
	public class CAndMReceiveActiveChangedEventArgs : EventArgs
	{
		private bool _active;

		public CAndMReceiveActiveChangedEventArgs(bool active)
		{
			_active = active;
		}

		/// <summary>
		/// True while a C&amp;M capture is running.
		/// </summary>
		public bool IsActive()
		{
			return _active;
		}
	}

	/// <summary>
	/// The SFP values whose change the SFP model reports.
	/// </summary>
	public enum SfpParam
	{
		Option
	}

	/// <summary>
	/// A change of an SFP model.
	/// </summary>
	public class SfpEventArgs : EventArgs
	{
		private SfpParam _paramChanged;

		public SfpEventArgs(SfpParam paramChanged)
		{
			_paramChanged = paramChanged;
		}

		/// <summary>
		/// What changed.
		/// </summary>
		public SfpParam ParamChanged
		{
			get { return _paramChanged; }
		}
	}

	/// <summary>
	/// The BER values whose change the BER model reports.
	/// </summary>
	public enum BerParam
	{
		BerTotalBitsBlocks,
		BerErrorBitsBlocks,
		BerBerOrBlerResult,
		BerPassFailResult,
		BerPilotBerResult,
		BerMeasurementMode
	}

	/// <summary>
	/// A change of the BER model.
	/// </summary>
	public class BerEventArgs : EventArgs
	{
		private BerParam _paramChanged;

		public BerEventArgs(BerParam paramChanged)
		{
			_paramChanged = paramChanged;
		}

		/// <summary>
		/// What changed.
		/// </summary>
		public BerParam ParamChanged
		{
			get { return _paramChanged; }
		}
	}

	/// <summary>
	/// A change of the downlink model.
	/// </summary>
	public class DownlinkEventArgs : EventArgs
	{
	}
}
