// Stand-in for the host program's hardware-system library, which can't be had: the base of the
// hardware systems the host hands to the tester.
namespace Agilent.BasebandStudio.HwSystem
{
	/// <summary>
	/// A hardware system of the host: real instruments, or a simulation of them.
	/// </summary>
	public abstract class HardwareSystem
	{
		/// <summary>
		/// True when the system simulates its instruments instead of using real ones.
		/// </summary>
		public abstract bool IsSimulation { get; }

		/// <summary>
		/// The system's details as an object a property grid can show.
		/// </summary>
		public abstract object SystemDetailsAsPropertyBag { get; }
	}
}
