// The event a timing measurement raises when it has completed.
using System;

namespace Agilent.BasebandStudio.N5103.TimingMeasurement
{
	/// <summary>
	/// Raised when a timing measurement has completed and TMController.MeasuredTime holds it.
	/// </summary>
	public delegate void TMCompletedHandler(object sender, TMCompletedEventArgs e);

	/// <summary>
	/// The arguments of OnTMCompleted; the result is TMController.MeasuredTime.
	/// </summary>
	public class TMCompletedEventArgs : EventArgs
	{
	}
}
