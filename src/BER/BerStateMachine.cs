// The state of a BER run: OutOfSync, Sync, Ready, Run.
using System;
using System.Windows.Forms;

namespace Agilent.BasebandStudio.N5103.BER
{
	/// <summary>
	/// OutOfSync until a BER run requests sync; Sync while the demodulator looks for sync; Ready
	/// once it has sync; Run while a measurement counts. Every change raises BERStateChanged.
	/// </summary>
	public class BerStateMachine
	{
		private BerInternalState _state = BerInternalState.OutOfSync;
		private bool _syncRequest = false;

		/// <summary>
		/// Raised after the state changed. A handler that belongs to a control whose window lives
		/// on another thread is called on that thread.
		/// </summary>
		public event BERStateChangedEventHandler BERStateChanged;

		/// <summary>
		/// The current state.
		/// </summary>
		public BerInternalState GetState()
		{
			return _state;
		}

		/// <summary>
		/// True from the request of sync by a BER run until the run ends.
		/// </summary>
		public bool SyncRequest
		{
			get { return _syncRequest; }
		}

		/// <summary>
		/// A BER run asks the demodulator for sync.
		/// </summary>
		internal void RequestSync()
		{
			_syncRequest = true;
			SetState(BerInternalState.Sync);
		}

		/// <summary>
		/// The BER run ended.
		/// </summary>
		internal void Release()
		{
			_syncRequest = false;
			SetState(BerInternalState.OutOfSync);
		}

		internal void SetState(BerInternalState state)
		{
			if(state == _state)
			{
				return;
			}
			_state = state;
			BERStateChangedEventHandler handler = BERStateChanged;
			if(handler == null)
			{
				return;
			}
			foreach(BERStateChangedEventHandler h in handler.GetInvocationList())
			{
				Control control = h.Target as Control;
				if(control != null && control.InvokeRequired)
				{
					control.BeginInvoke(h, new object[] {this, EventArgs.Empty});
				}
				else
				{
					h(this, EventArgs.Empty);
				}
			}
		}
	}
}
