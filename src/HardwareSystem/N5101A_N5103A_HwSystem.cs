// The two-card hardware system the host hands to RETest.
using System;
using Agilent.BasebandStudio.N5101A;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103.HardwareSystem
{
	/// <summary>
	/// Tells RETest that an instrument event, such as the reset sequence, starts or ends.
	/// </summary>
	public delegate void N5101A_N5103A_HwSystemEventHandler(object sender, N5101A_N5103A_HwSystemEventArgs e);

	public class N5101A_N5103A_HwSystemEventArgs : EventArgs
	{
		private bool _isActive;

		public N5101A_N5103A_HwSystemEventArgs(bool isActive)
		{
			_isActive = isActive;
		}

		/// <summary>
		/// True while the instrument event is in progress.
		/// </summary>
		public bool IsActive
		{
			get { return _isActive; }
		}
	}

	/// <summary>
	/// The two-card instrument, simulated or real. It holds the hardware
	/// controller RETest made for it and shows the system's details.
	/// </summary>
	public class N5101A_N5103A_HwSystem : N5101A_HwSystem
	{
		private HgController _hgController = null;
		private N5101A_N5103A_HwSystem_PropertyBag _propertyBag;

		public event N5101A_N5103A_HwSystemEventHandler N5101A_N5103A_HwSystemEvent;

		/// <param name="isSimulation">true for a simulated system</param>
		/// <param name="barCode">the bar code of the instrument; not used when simulated</param>
		public N5101A_N5103A_HwSystem(bool isSimulation, string barCode)
			: base(isSimulation, barCode)
		{
			_propertyBag = new N5101A_N5103A_HwSystem_PropertyBag(this);
		}

		/// <summary>
		/// The hardware controller in use; the previous one is dropped.
		/// </summary>
		public void SetHgController(HgController hgController)
		{
			_hgController = hgController;
		}

		/// <summary>
		/// The hardware controller in use.
		/// </summary>
		public HgController HgController
		{
			get { return _hgController; }
		}

		/// <summary>
		/// The system's details: the SFP modules' serial IDs.
		/// </summary>
		public override object SystemDetailsAsPropertyBag
		{
			get { return _propertyBag; }
		}
	}

	/// <summary>
	/// The system's details, shown in an SFPForm.
	/// </summary>
	public class N5101A_N5103A_HwSystem_PropertyBag
	{
		private N5101A_N5103A_HwSystem _system;
		private SFPForm _sfpForm = null;

		public N5101A_N5103A_HwSystem_PropertyBag(N5101A_N5103A_HwSystem system)
		{
			_system = system;
		}

		/// <summary>
		/// The form that shows the details.
		/// </summary>
		public SFPForm SfpForm
		{
			get
			{
				if(_sfpForm == null)
				{
					_sfpForm = new SFPForm();
				}
				return _sfpForm;
			}
		}

		/// <summary>
		/// Reads the SFP modules' serial IDs through the system's hardware controller.
		/// </summary>
		public void UpdateSfpDetails()
		{
			SfpForm.Grid.UpdateSfpDetails(_system.HgController);
			SfpForm.Refresh();
		}
	}
}
