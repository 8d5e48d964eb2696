// Stand-in for the host program's hardware system, which can't be had: it hands out the
// instrument of a bar code, or none when the system is simulated.
namespace Agilent.BasebandStudio.N5101A
{
	using Agilent.BasebandStudio.HwSystem;

	/// <summary>
	/// A hardware system built on one instrument, named by its bar code.
	/// </summary>
	public class N5101A_HwSystem : HardwareSystem
	{
		private bool _isSimulation;
		private string _barCode;
		private N5101AInstrument _instrument = null;
		private object _lock = new object();

		/// <summary>
		/// A system for the instrument with the given bar code, or a simulated one.
		/// </summary>
		public N5101A_HwSystem(bool isSimulation, string barCode)
		{
			_isSimulation = isSimulation;
			_barCode = barCode;
		}

		/// <summary>
		/// True when the system has no real instrument.
		/// </summary>
		public override bool IsSimulation
		{
			get { return _isSimulation; }
		}

		/// <summary>
		/// The instrument of the system's bar code; a fresh session when there was none or the
		/// last one was released. Null for a simulated system.
		/// </summary>
		public N5101AInstrument N5101A
		{
			get
			{
				if (_isSimulation)
					return null;
				lock (_lock)
				{
					if (_instrument == null || _instrument.IsReleased)
						_instrument = new N5101AInstrument(_barCode);
					return _instrument;
				}
			}
		}

		/// <summary>
		/// The system's details for a property grid. This base has none and returns null.
		/// </summary>
		public override object SystemDetailsAsPropertyBag
		{
			get { return null; }
		}
	}
}
