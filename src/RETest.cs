/*
 * Coordinates one test session across six sub-controllers (link, CAndM, downlink, uplink, TM and
 * marker), which share one message monitor model and one status monitor model. The constructor
 * builds the trigger and marker correction tables, either from CSV files beside the assembly or
 * from built-in values, and hands them to the TM and marker controllers and later to the
 * real-hardware Hg controller. SetHardwareSystem picks a simulated or real Hg controller, checks
 * licenses, wires that controller into every sub-controller and, for real hardware, starts a
 * once-per-second status thread. Start runs ProcessingLoop on its own thread until Stop or a link
 * drop sets _stopSignaled. Import, Export, Reset, PostLoad and IsDirty fan out to the
 * sub-controllers in a fixed order, and the remaining methods write test binary files.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Timers;
using System.Threading;
using System.Xml;
using Agilent.BasebandStudio.HwSystem;
using Agilent.BasebandStudio.Licensing;
using Agilent.BasebandStudio.N5101A;
using Agilent.BasebandStudio.N5103.BER;
using Agilent.BasebandStudio.N5103.CAndM;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Downlink;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.HardwareSystem;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.Marker;
using Agilent.BasebandStudio.N5103.Uplink;
using Agilent.BasebandStudio.N5103.TimingMeasurement;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Owns the sub-controllers and both monitor models for its whole lifetime; callers reach them
	/// through the Get methods. Playback should be driven only through Start and Stop, which guard
	/// it with _isPlaying.
	/// </summary>
	public class RETest
	{	
		#region member variables

		/// <summary>
		/// Element name that Export writes and Import expects around the sub-controllers' own XML,
		/// so changing it stops Import from reading files that Export wrote before the change.
		/// </summary>
		public const string XmlElementTag = "RETest";

		/// <summary>
		/// Backing delegate for MeasurementsStoppedEvent. It is raised only from ProcessingLoop's
		/// finally block, so handlers run on the processing thread.
		/// </summary>
		private MeasurementsStoppedEventHandler _measurementsStoppedEvent;

		/// <summary>
		/// Both monitor models and the six sub-controllers are created once in the constructor and
		/// never replaced; Dispose disposes and nulls only the uplink controller among them.
		/// </summary>
		private MessageMonitorModel _messageMonitorModel = null;
        private StatusMonitorModel _statusMonitorModel = null;
		/// <summary>
		/// Null until SetHardwareSystem runs and replaced on every later call. PostLoad in
		/// diagnostic mode, UpdateImagesForNewRate and CheckLicense dereference it, so they rely on
		/// SetHardwareSystem having been called first.
		/// </summary>
		private HgController _hgController = null;
        private LinkController _linkController = null;
        private CAndMController _cAndMController = null;
		private DownlinkController _downlinkController = null;
		private UplinkController _uplinkController = null;
        private TMController _tmController = null;
        private MarkerController _markerController = null;
		/// <summary>
		/// The system last passed to SetHardwareSystem; the hardware-event subscription follows it,
		/// being removed from the old system before it is added to the new one.
		/// </summary>
		private N5101A_N5103A_HwSystem _system = null;

		/// <summary>
		/// _processingThread runs ProcessingLoop. _stopSignaled is the only way that loop ends
		/// normally: Stop and OnLinkStateChanged set it, and both Stop's finally block and the
		/// loop's finally block clear it. _isPlaying makes repeated Start and Stop calls return at
		/// once.
		/// </summary>
		private Thread _processingThread = null;
		private bool _singleThreaded = false;
		private bool _stopSignaled = false;
		private bool _isPlaying = false;

		/// <summary>
		/// Static, so it is shared by every RETest instance. The status thread sets it while
		/// playing, and ProcessingLoop runs the deferred status reads and then clears it.
		/// </summary>
		private static bool _flagHwStatus = false;

		/// <summary>
		/// Marker type checked with LicenseManager.IsValid in CheckLicense; CheckLicense sets
		/// N5101ALicenseProvider.Barcode before asking, so the check refers to the barcode just
		/// read.
		/// </summary>
		[LicensedFeature("N5120A-109", "1.0")]
			[LicenseProvider(typeof(N5101ALicenseProvider))]
			public class N5120Option109
		{
		}

		/// <summary>
		/// Second marker type; CheckLicense uses its result only when the custom-image license and
		/// N5120Option109 are both present, and then only to choose whether BER is allowed.
		/// </summary>
		[LicensedFeature("N5120A-145", "1.0")]
			[LicenseProvider(typeof(N5101ALicenseProvider))]
			public class N5120Option145
		{
		}

		// performance variables
		private IAsyncResult _iAsyncResult = null;
		/// <summary>
		/// Holds BeginCaptureData results in the order they were started.
		/// CleanupCaptureIAsyncOperations ends them from the head, or cancels all of them when the
		/// head does not complete in time.
		/// </summary>
		private Queue _asrUplink = null;
		/// <summary>
		/// Its count gates ProcessingSendCM, which starts a CAndM playback only while 4 or fewer
		/// results are queued; ProcessingLoop's catch block drains it.
		/// </summary>
		private Queue _asrCmDownlink = null;
		private Queue _asrStatus = null;

		// event handler for N5101A_N5103A_HwEventHandler
		private N5101A_N5103A_HwSystemEventHandler _n5101AN5103A_HwSystemEventHandler = null;
		/// <summary>
		/// Thread that runs UpdateHardwareStatus. It is created only for real hardware, and
		/// CreateAndStartHwStatusMonitorThread disposes any previous thread before it assigns a new
		/// one here.
		/// </summary>
		private Thread _hwStatusMonitorThread = null;

		/// <summary>
		///  Indicate that op context is inside NGW
		/// </summary>
		private bool _isApi = false;
		/// <summary>
		/// Folder of this assembly. ApplyCorrection.txt, diagnostic.txt and every correction CSV
		/// are looked up here, whereas the Create and Gen file writers use paths relative to the
		/// current directory.
		/// </summary>
		string _executingDirectoryName;
        /// <summary>
        /// Indexed [(int)SfpModuleOption][(int)Rate] and then by the [2][3][10] layout that
        /// ParseMarkerFile or MarkerCorrectionValues returns; the SfpOption2 entry for
        /// SixteenX_6_144Mbps is null.
        /// </summary>
        uint[][][][][] _markerOffsetLookup;
        /// <summary>
        /// Uses the same first two indexes as the marker table; below them sits a NUM-by-NUM grid
        /// of two-value entries (see ParseTriggerFile). The same SfpOption2, SixteenX_6_144Mbps
        /// entry is null.
        /// </summary>
        double[][][][][] _triggerCorrectionLookup;
        /// <summary>
        /// Holds, per SFP option and rate, one two-value entry for each trigger port indexed by
        /// N5103_N5101A_CableID; both table builders leave SfpOption2 at SixteenX_6_144Mbps null.
        /// </summary>
        double[][][][] _triggerDelayTable;

		/// <summary>
		/// Both come from diagnostic.txt in the constructor; _cmVersion stays "1" unless that
		/// file's first line parses, and PostLoad sends it to the hardware only when
		/// _allowDiagnostic is true.
		/// </summary>
		private bool _allowDiagnostic = false;
		private string _cmVersion = "1";
		// Track whether Dispose has been called.
		private bool isDisposed = false;
		#endregion

		/// <summary>
		/// The add and remove accessors are synchronized on the instance, so subscriptions made
		/// from different threads do not overwrite each other's delegate combination.
		/// </summary>
		public event MeasurementsStoppedEventHandler MeasurementsStoppedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_measurementsStoppedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_measurementsStoppedEvent -= value;
			}
		}

		/// <summary>
		/// Runs the parameterless constructor first and then sets API mode. In API mode
		/// CheckLicense throws InvalidLicenseException on a failed license instead of only posting
		/// a warning.
		/// </summary>
		public RETest(bool isApi) : this()
		{
			_isApi = isApi;
		}

		/// <summary>
		/// Builds the correction tables before any controller exists, because the TM and marker
		/// controllers take them as constructor arguments. Controllers are then created in
		/// dependency order, with uplink first since link, downlink and CAndM receive it.
		/// </summary>
		public RETest()
		{
			// GetExecutingAssembly returns this assembly's own file rather than the host
			// executable, so the switch files and CSVs must sit beside this assembly.
			string exeFile = System.Reflection.Assembly.GetExecutingAssembly().Location;
			_executingDirectoryName = Path.GetDirectoryName(exeFile);
            string fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "ApplyCorrection.txt";
			// Only the presence of ApplyCorrection.txt matters; its content is never read. With it
			// present, a missing or malformed marker or trigger CSV throws out of the constructor,
			// because neither table builder catches.
			if(System.IO.File.Exists(fname))
			{
                CreateMarkerOffsetTableFromFiles();
                CreateTriggerCorrectionTableFromFiles();
			}
			else
			{
				// use hard coded data
                CreateMarkerOffsetTable();
                CreateTriggerCorrectionTable();
			}

            // find out if diagnostic.txt exists in the start up folder
            fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "diagnostic.txt";
            // Diagnostics stay on only if the first line converts to a base-10 UInt16. For
            // example, "2" gives _cmVersion "2", while "abc", "70000" (overflow) or an empty file
            // turn diagnostics back off and leave _cmVersion at "1".
            if(System.IO.File.Exists(fname))
            {
                _allowDiagnostic = true;
                System.IO.StreamReader sr = new System.IO.StreamReader(fname);
                string temp = sr.ReadLine();
                sr.Close();
                try
                {
                    // check if it's a valid Cm version number; an empty file has no first line
                    if(temp == null)
                    {
                        throw new FormatException("diagnostic.txt is empty.");
                    }
                    System.Convert.ToUInt16(temp, 10);
                    // Keeps the line's text rather than the parsed number; PostLoad converts it
                    // again, which cannot fail because the same conversion succeeded here.
                    _cmVersion = temp;
                }
                catch(Exception e)
                {
                    _allowDiagnostic = false;
                    Console.WriteLine(e.Message);
                }
            }

            _messageMonitorModel = new MessageMonitorModel();
            _statusMonitorModel = new StatusMonitorModel();
            _uplinkController = new UplinkController();
            _linkController = new LinkController(_uplinkController);
            _downlinkController = new DownlinkController(_linkController);
            _cAndMController = new CAndMController(_linkController, _downlinkController, _uplinkController);
            _tmController = new TMController(_linkController, _uplinkController, _triggerCorrectionLookup, _triggerDelayTable);
            _markerController = new MarkerController(_uplinkController, _markerOffsetLookup);
            _asrUplink = new Queue();
            _asrStatus = new Queue();
            _asrCmDownlink = new Queue();
			

            // Every sub-controller gets the same two model instances, so status and messages from
            // all of them end up in the objects that GetStatusMonitorModel and
            // GetMessageMonitorModel return.
            _linkController.StatusMonitorModel = _statusMonitorModel;
            _cAndMController.StatusMonitorModel = _statusMonitorModel;
            _downlinkController.StatusMonitorModel = _statusMonitorModel;
            _uplinkController.StatusMonitorModel = _statusMonitorModel;
            _tmController.StatusMonitorModel = _statusMonitorModel;
            _markerController.StatusMonitorModel = _statusMonitorModel;
            _linkController.MessageMonitorModel = _messageMonitorModel;
            _cAndMController.MessageMonitorModel = _messageMonitorModel;
            _downlinkController.MessageMonitorModel = _messageMonitorModel;
            _uplinkController.MessageMonitorModel = _messageMonitorModel;
            _tmController.MessageMonitorModel = _messageMonitorModel;
            _markerController.MessageMonitorModel = _messageMonitorModel;

 			// A completed CAndM receive saves the captured data when a capture file name is set
 			// (see OnCMReceiveComplete).
 			_cAndMController.OnCAndMReceiveCompleted += new CAndM.CAndMReceiveCompletedHandler(OnCMReceiveComplete);
			// Kept in a field so that SetHardwareSystem can remove this exact delegate from the
			// previous system before adding it to the next; no system is subscribed until then.
			_n5101AN5103A_HwSystemEventHandler = new N5101A_N5103A_HwSystemEventHandler(OnN5101A_N5103A_Event);

            // Multicast handlers run in subscription order, so on each receive-active change the
            // marker controller is told first, then TM, link and uplink.
            _cAndMController.CAndMReceiveActiveChanged += new CAndMReceiveActiveChangedHandler(_markerController.OnCAndMReceiveActiveChanged);
            _cAndMController.CAndMReceiveActiveChanged += new CAndMReceiveActiveChangedHandler(_tmController.OnCAndMReceiveActiveChanged);
            _cAndMController.CAndMReceiveActiveChanged += new CAndMReceiveActiveChangedHandler(_linkController.OnCAndMReceiveActiveChanged);
            _cAndMController.CAndMReceiveActiveChanged += new CAndMReceiveActiveChangedHandler(_uplinkController.OnCAndMReceiveActiveChanged);
            // Link events drive this class: a downward state change can end playback, a rate
            // change reloads the controller setup and resends offsets, and an SFP change resends
            // the marker offsets.
            _linkController.OnLinkStateChanged += new LinkStateChangedHandler(OnLinkStateChanged);
            _linkController.OnLinkRateChanged += new LinkRateChangedHandler(OnLinkRateChanged);
            _linkController.SfpSelectionChanged += new SfpSelectionChangedEventHandler(OnSfpSelectionChanged);
		}

		/// <summary>
		/// Logs every transition, then asks the processing loop to stop when the state falls out of
		/// LinkHandshake or LinkUp while playing. The comparison prevState &gt; curState relies on
		/// the numeric order of LinkSetupState.
		/// </summary>
		private void OnLinkStateChanged(object sender, LinkStateEventArgs e)
		{
			LinkSetupState prevState = e.GetPrevState();
			LinkSetupState curState = e.GetCurState();
            string message = "Link state changed from " + prevState + " to " + curState;
			_messageMonitorModel.PostMessage(new Message(this, message, DateTime.Now, MessageType.INFO));
				
			// Stop playing upon disconnection from link
			if(prevState > curState)
			{
				// For example, LinkUp dropping to any lower state sets _stopSignaled, but a drop
				// that starts from another state, or any upward move, leaves playback running.
				if((prevState == LinkSetupState.LinkHandshake) || (prevState == LinkSetupState.LinkUp))
				{
					if(_isPlaying)
					{
						// Stop(); consumes too much time to execute. We should set a flag
						// and let processing thread to catach it up gracefully
						_stopSignaled = true;
					}
				}
			}
		}

		/// <summary>
		/// Calls Dispose(false), which takes the same steps as Dispose(true), because the disposing
		/// flag does not change what Dispose does.
		/// </summary>
		~RETest()
		{
			Dispose(false); // GC collection
		}

		/// <param name="disposing">
		/// true when called from Dispose(), false when called from the finalizer
		/// </param>
		private void Dispose(bool disposing)
		{
			// The isDisposed check makes later calls do nothing. Otherwise it aborts the
			// processing thread, then ends the status thread, then disposes and nulls the uplink
			// and Hg controllers, leaving the other controllers alone.
			if(!this.isDisposed)
			{
				// Abort processing thread
				if(null != _processingThread &&
					_processingThread.IsAlive)
				{
					// ThreadAbortException is caught by ProcessingLoop's general catch, so its
					// queue draining and finally block (stopping controllers and raising
					// MeasurementsStoppedEvent) still run on that thread.
					_processingThread.Abort();
				}

				// Abort status monitoring thread
				DisposeHwStatusThread();

				if(null != _uplinkController)
				{
					_uplinkController.Dispose();
					_uplinkController = null;
				}

				if(null != _hgController)
				{
					_hgController.Dispose();
					_hgController = null;
				}				
			}
			
			// Note disposing has been done. 
			this.isDisposed = true;  
		}
		/// <summary>
		/// Ends the status thread whatever its state. A suspended thread is resumed so that the
		/// IsAlive check below can abort it, and other states are aborted in the switch. The field
		/// keeps the old thread, so later code can see it as Stopped and restart it.
		/// </summary>
		public void DisposeHwStatusThread()
		{
			// Abort status monitoring thread
			if(_hwStatusMonitorThread != null)
			{
				switch(_hwStatusMonitorThread.ThreadState)
				{
					case ThreadState.Suspended:
						_hwStatusMonitorThread.Resume();
						break;

					case ThreadState.Stopped:
						_hwStatusMonitorThread.Abort();
						break;
					default:
						_hwStatusMonitorThread.Abort();
						break;
				}
			}

			// Catches the thread resumed above and any thread still alive after the switch's
			// Abort.
			if(null != _hwStatusMonitorThread && _hwStatusMonitorThread.IsAlive)
			{
                _hwStatusMonitorThread.Abort();
			}
		}

		/// <summary>
		/// Releases the resources when the user exits.
		/// </summary>
		private void Dispose()
		{
			// Object was disposed by a user. No need to finalize.
			Dispose(true);

            // This object will be cleaned up by the Dispose method. 
            // Therefore, you should call GC.SupressFinalize to 
            // take this object off the finalization queue 
            // and prevent finalization code for this object from executing a second time.
			GC.SuppressFinalize(this); 
		}

		/// <summary>
		/// Stops playback before disposal, so the processing thread ends through _stopSignaled and
		/// Join rather than through the Abort in Dispose.
		/// </summary>
		public void Exit()
		{
			if(_isPlaying)
			{
				Stop();
			}

			Dispose();
		}

        /// <summary>
        /// Saves the captured binary data only when CaptureFilename is set; both null and the empty
        /// string count as unset.
        /// </summary>
        private void OnCMReceiveComplete(object sender, EventArgs e)
        {
            Console.WriteLine("received C&M recieve complete event.");
            if (_cAndMController.CaptureFilename != "" && _cAndMController.CaptureFilename != null)
            {
                _cAndMController.SaveBinDataToFile(_cAndMController.CaptureFilename);
            }
        }

		/// <summary>
		/// true is routed through OnN5101A_N5103A_Event as an active event, which aborts a Running
		/// or WaitSleepJoin status thread. false restarts the thread directly, only if one was
		/// created before and is now Unstarted or Stopped, and it does not make the
		/// SetHardwareSystem call that the event path makes.
		/// </summary>
		public void HwStatusThreadHoldoff(bool stop)
		{
			if(stop)
			{
				OnN5101A_N5103A_Event(null, new N5101A_N5103A_HwSystemEventArgs(stop));
			}
			else
			{
				// Recover HwStatusMonitoringThread
				if(null != _hwStatusMonitorThread)
				{
					if(!stop)
					{
						if ((_hwStatusMonitorThread.ThreadState == ThreadState.Unstarted) || 
							(_hwStatusMonitorThread.ThreadState == ThreadState.Stopped))
						{
							CreateAndStartHwStatusMonitorThread();
						}
					}
				}
			}
		}

		/// <summary>
		/// Active events (IsActive true) abort a running or sleeping status thread and return.
		/// Inactive events, when the thread is Unstarted or Stopped, rerun SetHardwareSystem on the
		/// current system, which rebuilds the Hg controller, rechecks the license and starts a
		/// fresh status thread. With no status thread, nothing happens.
		/// </summary>
		private void OnN5101A_N5103A_Event(object sender, N5101A_N5103A_HwSystemEventArgs e)
		{
			Console.WriteLine("recieve HwSytem event.");
			// Cancel HwStatusMonitoringThread
			if(null != _hwStatusMonitorThread  &&  e.IsActive == true)
			{
				if(_hwStatusMonitorThread.ThreadState == ThreadState.Running ||
					_hwStatusMonitorThread.ThreadState == ThreadState.WaitSleepJoin)
				{
					// For both V1.x and V2.x N5101A/N5103A, HW status reading commands are invalid
					//  during instrument reset sequence (~4x seconds), while the command does not timeout
					//  during the event. 6sec before one-min monitoring timeout.
					_hwStatusMonitorThread.Abort();
					return;
				}
			}

			// Recover HwStatusMonitoringThread
			if(null != _hwStatusMonitorThread  &&  e.IsActive == false)
			{
				if((_hwStatusMonitorThread.ThreadState == ThreadState.Unstarted) ||
					(_hwStatusMonitorThread.ThreadState == ThreadState.Stopped))
				{
					// re-set MIMO 
					SetHardwareSystem(_system);
				}
			}
		}
		
		// Here we check the N5120A-109 and N5120A-145 options and the custom image license.
		private bool CheckLicense(string barCode)
		{

			// Returns true only when the custom-image license and N5120Option109 are both valid.
			// With N5120Option145 as well, BER is allowed; without it, BER is disabled. Every
			// other combination returns false, leaves BER allowed and posts a warning whose text
			// names which license was missing.
			try
			{
				// ApplicationException is not a LicenseException, so it skips the catch below in
				// every mode and reaches SetHardwareSystem's catch, which falls back to
				// simulation.
				if(barCode == null)
				{
					throw new ApplicationException("Invalid N5101A ID:" + barCode);
				}						
				
				N5101ALicenseProvider.Barcode = barCode;

				bool is109valid = false;
				bool is145valid = false;
				bool isHgCustomEnabled = false;
				bool isInternalValid = false;

				if(LicenseManager.IsValid(typeof(RETest.N5120Option109)))
				{
					is109valid = true;
				}

				if(LicenseManager.IsValid(typeof(RETest.N5120Option145)))
				{
					is145valid = true;
				}

				// The cast holds because SetHardwareSystem reaches CheckLicense only right after
				// creating an HgRealHw.
				isHgCustomEnabled = ((HgRealHw)_hgController).HasCustomLicense();

				if(isHgCustomEnabled && is109valid && !is145valid)
				{
					isInternalValid = true;
					_uplinkController.AllowBer(false);
				}
				else if(isHgCustomEnabled && is109valid && is145valid)
				{
					isInternalValid = true;
					_uplinkController.AllowBer(true);
				}
				else
				{
					isInternalValid = false;
					_uplinkController.AllowBer(true);
					string error;
					if(isHgCustomEnabled)
						error = "Could not find a valid license for " + 
							barCode + ". Reverting to simulated mode.";
					else
						error = "Could not find a valid custom image license for " + 
							barCode + ". Reverting to simulated mode.";
					_messageMonitorModel.PostMessage(new Message(this, error, DateTime.Now, MessageType.WARNING));

					// In API mode the warning is also thrown. SetHardwareSystem keeps the
					// exception, finishes the simulated fallback and rethrows it at the end.
					if(_isApi)
						throw new InvalidLicenseException(error);
				}
			
				return isInternalValid;
			}
			catch(LicenseException e)
			{
				// A LicenseException from the checks is reported as a warning, and the method
				// returns false; in API mode it is wrapped in InvalidLicenseException instead.
				_messageMonitorModel.PostMessage(new Message(this, e.Message + " Reverting to simulated mode.", DateTime.Now, MessageType.WARNING));

				if(_isApi)
					throw new InvalidLicenseException("Licensing failed: " + e.Message);
			}

			return false;
		}
	
		/// <summary>
		/// The getters hand out the live controller objects shared with the processing and status
		/// threads, so changes made through them take effect on those threads too.
		/// </summary>
		public CAndMController GetCAndMController()
		{
			return _cAndMController;
		}
		
		public LinkController GetLinkController()
		{
			return _linkController;
		}

		public DownlinkController GetDownlinkController()
		{
			return _downlinkController;
		}

		public UplinkController GetUplinkController()
		{
			return _uplinkController;
		}
            
        public TMController GetTMController()
        {
            return _tmController;
        }

        public MarkerController GetMarkerController()
        {
            return _markerController;
        }

		public MessageMonitorModel GetMessageMonitorModel()
		{
			return _messageMonitorModel;
		}

		public StatusMonitorModel GetStatusMonitorModel()
		{
			return _statusMonitorModel;
		}

		/// <summary>
		/// Null until SetHardwareSystem has run.
		/// </summary>
		public N5101A_N5103A_HwSystem GetHardwareSystem()
		{
			return _system;
		}

		/// <summary>
		/// Before SetHardwareSystem the controller is null, and this returns false.
		/// </summary>
		public bool IsSimulated()
		{
			if(this._hgController is HgSimulated)
			{
				return true;
			}
			return false;
		}
		
		// Releases the current N5101A resource, reassigns it from the hardware system
		// and reloads the controller settings. Called whenever the link rate changes.
		private void UpdateImagesForNewRate()
		{
			// The Release step is skipped when CurrentN5101A is null, as after the license
			// fallback in SetHardwareSystem. PostLoad then pushes every controller's settings
			// again through the Hg controller.
			if(this._hgController.CurrentN5101A != null)
			{
				this._hgController.CurrentN5101A.Release();
			}

			this._hgController.CurrentN5101A = this._system.N5101A;
			
			PostLoad();
		}

		/// <summary>
		/// The order matters: unsubscribe from the old system, dispose the old Hg controller, build
		/// the new one, check the license, then hand the final controller to the system and all six
		/// sub-controllers before PostLoad, so the settings go through the controller that will
		/// actually be used.
		/// </summary>
		public void SetHardwareSystem(N5101A_N5103A_HwSystem system)
		{		
			if(null != _system)
			{
				// Skipped on the first call, when _system is still null.
				_system.N5101A_N5103A_HwSystemEvent -= _n5101AN5103A_HwSystemEventHandler;
			}

			_system = system;
			// The old controller is disposed before its replacement is constructed.
			if(null != _hgController)
			{
				_hgController.Dispose();
				_hgController = null;
			}

			if(system.IsSimulation)
			{
				_hgController = new HgSimulated(true);
				// Simulated systems always allow BER; on real hardware CheckLicense decides.
				_uplinkController.AllowBer(true);
			}
			else
			{
                _hgController = new HgRealHw(_markerOffsetLookup, _triggerCorrectionLookup);
			}

			_hgController.CurrentN5101A = system.N5101A;
   
			// In API mode CheckLicense throws on a failed license. The fallback and the rest of the
			// setup still run, and the exception is thrown again at the end.
			Exception licenseError = null;
			if (!system.IsSimulation)
			{
				// Any exception from the barcode read or the license check counts as a failure.
				// The real controller is then disposed and replaced by a simulated one, and the
				// exception is kept for the rethrow at the end.
				bool retVal = false;
				try
				{
					retVal = CheckLicense(_hgController.GetHgBarCode());
				}
				catch(Exception e)
				{
					licenseError = e;
				}
				if (!retVal)
				{
					_hgController.Dispose();
					_hgController = new HgSimulated(true);
					// The fallback controller gets no N5101A, unlike the simulation branch above,
					// which receives system.N5101A.
					_hgController.CurrentN5101A = null;
				}
			}

	
			// The system and every sub-controller receive the same final controller, so all of
			// them talk to either the real or the simulated device, never a mix.
			_system.SetHgController(_hgController);
            _linkController.SetHardwareSystem(_hgController);
            _cAndMController.SetHardwareSystem(_hgController);
            _downlinkController.SetHardwareSystem(_hgController);
			_uplinkController.SetHardwareSystem(_hgController);
			_tmController.SetHardwareSystem(_hgController);
			_markerController.SetHardwareSystem(_hgController);
			// Subscribing last means events that the system raises during the wiring above are not
			// handled here.
			_system.N5101A_N5103A_HwSystemEvent += _n5101AN5103A_HwSystemEventHandler;

			PostLoad();

			// first check, and then update interface
			if(_hgController is HgRealHw)
			{
				// Only a real controller that passed licensing gets a status thread. The simulated
				// path ends any old thread and clears the field, so HwStatusThreadHoldoff(false)
				// and the event recovery then find nothing to restart.
				CreateAndStartHwStatusMonitorThread();
			}
			else
			{
				DisposeHwStatusThread();
				_hwStatusMonitorThread = null;
			}

			(_system.SystemDetailsAsPropertyBag as N5101A_N5103A_HwSystem_PropertyBag).UpdateSfpDetails();

			if(null != licenseError)
			{
				throw licenseError;
			}
		}

		/// <summary>
		/// Ends any previous status thread first, so the old loop is aborted before the new one is
		/// started.
		/// </summary>
		private void CreateAndStartHwStatusMonitorThread()
		{
			// Need to clear any commands in the queue
			if(null != _hwStatusMonitorThread)
			{
				DisposeHwStatusThread();
			}

			// Create new thread to monitor any status changes
			_hwStatusMonitorThread = new System.Threading.Thread(new System.Threading.ThreadStart(UpdateHardwareStatus));
			_hwStatusMonitorThread.Name = "Hardware Status Monitoring Thread";
			_hwStatusMonitorThread.Start();
		}

		/// <summary>
		/// Polls once a second until aborted. While playing, it only sets _flagHwStatus and leaves
		/// the reads to ProcessingLoop, so status reads during playback happen on the processing
		/// thread between its own hardware calls.
		/// </summary>
		private void UpdateHardwareStatus()
		{
			try
			{
				while(true)
				{
					// Sleeping first means the first poll comes about one second after the thread
					// starts.
					System.Threading.Thread.Sleep(1000);
					// test flags to see if reads are necessary
					if(_isPlaying)
					{
						_flagHwStatus = true;
					}
					else
					{
						_linkController.HWStatusUpdate();
						_cAndMController.HWStatusUpdate();
					}
				}
			}
			catch(ThreadAbortException)
			{
				Console.WriteLine("HW status monitor thread aborted");
			}
			catch(Exception e)
			{
				// Any other exception ends the loop for good after posting an error; it restarts
				// only when HwStatusThreadHoldoff(false) or a hardware event later finds the
				// thread Stopped, or when SetHardwareSystem runs again.
				_messageMonitorModel.PostMessage(new Message(e.Source, e.Message, DateTime.Now, MessageType.ERROR));
			}
		}
		
		/// <summary>
		/// Runs on the processing thread from Start until _stopSignaled is set. Setup starts
		/// downlink, uplink (only if its operating state is on), marker and link. Each pass
		/// restarts TM, services uplink capture, plays and captures CAndM data, and runs any
		/// deferred status reads. The finally block stops every controller, clears the play flags
		/// and raises MeasurementsStoppedEvent.
		/// </summary>
		private void ProcessingLoop()
		{
			// Tracks whether capture loading is armed, so arming happens once when uplink becomes
			// active and disarming happens once when it stops or starts saving a file.
			bool captureStarted = false;
			try
			{
                _cAndMController.IsProcessing = true;
				_uplinkController.IsProcessing = true;
                _downlinkController.Start();
                // Uplink Start runs only if its operating state is already on when the loop
                // begins.
                if (_uplinkController.OperatingState)
                {
                    _uplinkController.Start();
                }
				_markerController.Start();
                _linkController.Start();
                while (!_stopSignaled)
				{
                    _tmController.Start();

					// Capture is serviced only while uplink is on and not saving a file; otherwise
					// the else branch disarms capture once.
					if(_uplinkController.OperatingState && !this._uplinkController.SavingFileFlag)
					{
					
						if(!captureStarted)
						{
							captureStarted = true;
			
							// Need to clear capture buffer before starting any captures to guarantee that the next capture will be
							// from the first available point in time
							_uplinkController.ResetSwCaptureBuffer();

							// Hard reset of capture loading.
							_uplinkController.GetCurrentDestination().IntermediateStart();
							_hgController.EnableCaptureSource = false;
							_hgController.EnableCaptureSource = true;
						}

						// Buffer is full flag will not go high once capture is finished and we attempt a 
						// capture before the next start.
						if(_uplinkController.GetCurrentDestination().ReadyForData)
						{
							// read whatever data is in queue that's ready
							int counter = 0;
							// Waits up to 100 polls of 2 ms each, roughly 200 ms plus sleep
							// overhead, for DataAvailable. Reaching counter 100 means a timeout,
							// and no capture is begun on this pass.
							for(;false == _uplinkController.DataAvailable && counter < 100;counter++)
							{
								System.Threading.Thread.Sleep(2);
							}
			
							if(counter < 100)
							{
								_iAsyncResult = _uplinkController.BeginCaptureData();
								if(null != _iAsyncResult)
								{
									// data is ready and event was issued
									_asrUplink.Enqueue(_iAsyncResult);
								}
							}		
							// Ends at most one completed capture per pass, or cancels every queued
							// one if the head does not complete within its poll limit.
							this.CleanupCaptureIAsyncOperations();
						}
						else
						{
							// Discourage seuqnece behavior where we capture too quickly while waiting for capture buffer
							// to become ready for use.
							System.Threading.Thread.Sleep(2);
						}
            
						// When the buffer fills, the data is saved only for a FILE destination
						// with a non-empty file name, and the destination is stopped in either
						// case.
						if(_uplinkController.IsBufferFull)
						{
							if((_uplinkController.FileName != null) && (_uplinkController.FileName.Length > 0) &&
								(_uplinkController.DestinationType == Uplink.DestinationTypeEnum.FILE))
							{
								_uplinkController.SaveDataToFile();
							}
							_uplinkController.GetCurrentDestination().IntermediateStop();
						}
					}
					else
					{
						if(captureStarted)
						{
							// Stop capture loading and wait for any outstanding captures to come in
							this.CleanupCaptureIAsyncOperations();

							// Work around to avoid enabling reading from playback memory (which will write to capture
							// memory and mess up saved capture)
							_uplinkController.GetCurrentDestination().IntermediateStop();

							// Restore prior playing state (IntermediateStop sets loading low)
							_hgController.EnableCaptureSource = _uplinkController.GetCurrentDestination().ReadyForData;

							captureStarted = false;
						}
						// Discourage future sequence behavior.
						System.Threading.Thread.Sleep(2); 
					}

					// Runs CAndM playback synchronously on this thread on every pass (see
					// ProcessingSendCM).
					ProcessingSendCM();

					// Captures again when the controller is not set to capture a transmit
					// response, and always in capture-only mode; ProcessingSendCM has already
					// captured once after its own playback.
					if(!_cAndMController.CaptureTxResponse||_cAndMController.CaptureOnly)
					{
						_cAndMController.CaptureCAndM();
					}
                    // Runs the status reads that the status thread deferred. An overflow on any
                    // destination other than GENERATOR_COPY turns uplink off, clears the overflow
                    // flag and posts an error, so the next pass takes the disarm branch.
                    if (_flagHwStatus)
                    {
                        _linkController.HWStatusUpdate();
                        _cAndMController.HWStatusUpdate();
                        if (_uplinkController.DestinationType != Uplink.DestinationTypeEnum.GENERATOR_COPY && _hgController.OverflowError)
                        {
                            _uplinkController.OperatingState = false;
                            _hgController.OverflowError = false;
                            _messageMonitorModel.PostMessage(new Message("Overflow", "Overflow detected in the previous uplink operation.", DateTime.Now, MessageType.ERROR));
                        }

                        _flagHwStatus = false;
                    }
				}
				// After the loop, one more cleanup either ends the first capture that completes
				// within about 200 ms or cancels everything queued. A final status read then runs
				// outside the one-second cycle.
				CleanupCaptureIAsyncOperations();
				if(captureStarted)
				{
					captureStarted = false;
					// Work around to avoid enabling reading from playback memory (which will write to capture
					// memory and mess up saved capture)
					_uplinkController.GetCurrentDestination().IntermediateStop();
				}

                _linkController.HWStatusUpdate();
                _cAndMController.HWStatusUpdate();
			}
			catch(Exception e)
			{
                // Every exception, including the ThreadAbortException raised by Dispose, ends up
                // here; the console line also includes the inner exception.
                Console.WriteLine(e.Message + "." + e.InnerException);
				_messageMonitorModel.PostMessage(new Message(e.Source, e.Message, DateTime.Now, MessageType.ERROR));
				// Each completed capture is ended; when the head does not complete within about
				// 200 ms, every queued capture is cancelled.
				while(_asrUplink.Count > 0)
				{
					if(((IAsyncResult)_asrUplink.Peek()).IsCompleted)
					{
						_iAsyncResult = (IAsyncResult)_asrUplink.Dequeue();
						_uplinkController.EndCaptureData(_iAsyncResult);
					}
					else
					{
						this.CleanupCaptureIAsyncOperations();
					}
				}

				// This loop spins without sleeping and leaves only once the head operation of the
				// queue has completed.
				while(_asrCmDownlink.Count > 0)
				{
					if(((IAsyncResult)_asrCmDownlink.Peek()).IsCompleted)
					{
						_iAsyncResult = (IAsyncResult)_asrCmDownlink.Dequeue();
					}
				}
			}
			finally
			{
                
                // Runs on normal exit, on error and on abort alike. The IsProcessing flags are
                // cleared first, and the controllers stop in roughly the reverse of their start
                // order, with downlink last.
                _cAndMController.IsProcessing = false;
				_uplinkController.IsProcessing = false;
                _cAndMController.CleanUp();
                _tmController.Stop();
	            _markerController.Stop();
                _linkController.Stop();
                _uplinkController.Stop();
                _downlinkController.Stop();

				// Clearing both flags here lets Start run again even when Stop was never called,
				// for example after a link drop set _stopSignaled.
				_isPlaying = false;
				_stopSignaled = false;

				// Handlers run on the processing thread, after every controller has been stopped.
				if(_measurementsStoppedEvent != null)
				{
					_measurementsStoppedEvent(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Polls the queue head up to 100 times, 2 ms apart. The first time the head is complete,
		/// it is ended and the method returns, leaving later entries queued. If none completes
		/// within those polls, every queued capture is cancelled. An empty queue returns at once
		/// with counter 0.
		/// </summary>
		private void CleanupCaptureIAsyncOperations()
		{
			int counter = 0;
			for(;_asrUplink.Count > 0 && counter < 100;counter++)
			{
				if(((IAsyncResult)_asrUplink.Peek()).IsCompleted)
				{
					_iAsyncResult = (IAsyncResult)_asrUplink.Dequeue();
					_uplinkController.EndCaptureData(_iAsyncResult);
					return;
				}

				System.Threading.Thread.Sleep(2);
			}

			// waited for too long
			if(counter > 99)
			{
				// counter reaches 100 only when the poll loop ran out with entries still queued,
				// since a completed head always returns early.
				while(_asrUplink.Count > 0)
				{
					_iAsyncResult = (IAsyncResult)_asrUplink.Dequeue();
					_uplinkController.CancelCaptureData(_iAsyncResult);
				}
			}				
		}

		/// <summary>
		/// Starts one CAndM playback only while 4 or fewer results are queued, blocks in 10 ms
		/// sleeps until it completes, then ends it and captures. A null result means nothing was
		/// started, and no capture follows.
		/// </summary>
		private void ProcessingSendCM()
		{
			if(_asrCmDownlink.Count <= 4)
			{
				_iAsyncResult = _cAndMController.BeginPlaybackCM();
				if(null != _iAsyncResult)
				{
					while(!_iAsyncResult.IsCompleted)
					{
						System.Threading.Thread.Sleep(10);
					}
					_cAndMController.EndPlaybackCM(_iAsyncResult);
					_cAndMController.CaptureCAndM();
				}
			}
		}

		/// <summary>
		/// _isPlaying is set before the checks below, so after the simulated return or a link-state
		/// exception it stays true until Stop or Exit clears it; until then further Start calls
		/// return at once.
		/// </summary>
		public void Start()
		{
			if(_isPlaying)
			{
				return;
			}		
			_isPlaying = true;

			if(_hgController is HgSimulated)
			{
				// In simulation no thread starts; only the warning is posted.
				_messageMonitorModel.PostMessage(new Message(this, "Simulated System", DateTime.Now, MessageType.WARNING));
				return;
			}

			{
				if(Uplink.DestinationTypeEnum.BER == _uplinkController.DestinationType)
				{	
					// BER does not have a notify data ready event, thus must read values here in main thread
					//	before creating processing thread and setting UserControl values
					((BerController) _uplinkController.GetCurrentDestination()).UpdateResult();
				}
			}

			if(this._allowDiagnostic)
			{
				// Diagnostic mode accepts any state above OutOfSync, while normal mode requires
				// Acquire or higher; both checks rely on the numeric order of LinkSetupState.
				if(_linkController.CurrentState > LinkSetupState.OutOfSync)
				{
					if(!_singleThreaded)
					{
						System.Threading.ThreadStart entryPoint = new System.Threading.ThreadStart(ProcessingLoop);
						_processingThread = new System.Threading.Thread(entryPoint);
						_processingThread.Name = "Processing thread";
						_processingThread.Start();
						return;
					}
				}
				else
				{	
					_messageMonitorModel.PostMessage(new Message(this, "Link state must be above Reset State.", DateTime.Now, MessageType.WARNING));
					// No thread was started, so a following Stop just clears _isPlaying in its
					// finally block.
					throw new ApplicationException("Link state must be above Reset State.  Control returned to Stop.");
				}
			}
			else
			{
				// Normal mode
				if(_linkController.CurrentState >= LinkSetupState.Acquire)
				{
					// Run processing loop for processing purposes
					if(!_singleThreaded)
					{
						System.Threading.ThreadStart entryPoint = new System.Threading.ThreadStart(ProcessingLoop);
						_processingThread = new System.Threading.Thread(entryPoint);
						_processingThread.Name = "Processing thread";
						_processingThread.Start();
						return;
					}
				}
				else
				{
                    _messageMonitorModel.PostMessage(new Message(this, "Link state is not in active or passive mode.", DateTime.Now, MessageType.WARNING));
					throw new ApplicationException("Link state is not in active or passive mode.  Control returned to Stop.");
				}
			}
		}
		
		/// <summary>
		/// Signals the loop and asks downlink to stop any DRAM download, then waits up to 30 s for
		/// the processing thread unless Stop is running on that thread itself, where joining would
		/// never return. A timeout is posted as an error rather than rethrown, and both flags are
		/// cleared even if the thread is still alive.
		/// </summary>
		public void Stop()
		{
            if (!_isPlaying)
            {
                return;
            }
			try
			{
				if((null != _processingThread) && (_processingThread.IsAlive))
				{
					_stopSignaled = true;
					_downlinkController.StopDramDownload(true);
				}
				if(!_singleThreaded)
				{
					if((null != _processingThread) && 
						(false == Thread.CurrentThread.Equals(_processingThread)) &&
						(_processingThread.IsAlive))
					{
						if(!_processingThread.Join(30000))
						{
							System.Console.WriteLine("Processing thread state = " + _processingThread.ThreadState);
							throw new ApplicationException("failed to join processing thread");
						}
					}
				}
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Source + ", " + e.Message + ", " + e.InnerException);
				Console.WriteLine(e.StackTrace);
				_messageMonitorModel.PostMessage(new Message(this, e.Message, DateTime.Now, MessageType.ERROR));
			}
			finally 
			{
				_stopSignaled = false;
				_isPlaying = false;
			}
		}

		public bool IsLinkConnected()
		{
			return _linkController.IsLinkConnected();
		}

		public bool IsPlaying()
		{
			return _isPlaying;
		}

		/// <summary>
		/// Each sub-controller reads its own part in the same order that Export writes them, so the
		/// two lists must stay in step; PostLoad then pushes the loaded settings. Failures are
		/// rethrown as a plain Exception carrying only the message text, with no inner exception
		/// attached.
		/// </summary>
		public void Import(XmlReader r)
		{
			try
			{
				// read start, and then call subcontroller, until it reaches the end tag
				r.ReadStartElement(XmlElementTag);

				_linkController.Import(r);
				_cAndMController.Import(r);
				_downlinkController.Import(r);
				_uplinkController.Import(r);
				_tmController.Import(r);
			    _markerController.Import(r);
				r.ReadEndElement();
				PostLoad();
			}
			catch(Exception ex)
			{
				throw new Exception("RETest Failed to import. " + ex.Message);
			}
		}

		/// <summary>
		/// Pushes each controller's settings in link, CAndM, downlink, uplink, TM, marker order. In
		/// diagnostic mode it then sets the hardware protocol version from _cmVersion and gives
		/// CAndM the value the Hg controller reports back, as text; this needs _hgController to be
		/// set.
		/// </summary>
		public void PostLoad()
		{
			_linkController.PostLoad();
			_cAndMController.PostLoad();
			_downlinkController.PostLoad();
			_uplinkController.PostLoad();
            _tmController.PostLoad();
            _markerController.PostLoad();

			if(this._allowDiagnostic)
			{
				_hgController.CmProtocolVersion = Convert.ToUInt16(this._cmVersion, 10);
				_cAndMController.ProtocolVersion = Convert.ToString(_hgController.CmProtocolVersion);
			}

		}

		/// <summary>
		/// Writes one RETest element whose children come from each controller in the order Import
		/// reads them.
		/// </summary>
		public void Export(XmlWriter w)
		{
			try
			{
				// Start of XML document
				w.WriteStartElement(XmlElementTag);
				_linkController.Export(w);
				_cAndMController.Export(w);
				_downlinkController.Export(w);
				_uplinkController.Export(w);
                _tmController.Export(w);
                _markerController.Export(w);
				// End of XML document
				w.WriteEndElement();
			}
			catch(Exception ex)
			{
				throw new Exception("RETest Failed to export. " + ex.Message);
			}
		}
		/// <summary>
		/// Resets every controller, then pushes the defaults through PostLoad in the same
		/// controller order.
		/// </summary>
		public void Reset()
		{
			_linkController.Reset();
			_cAndMController.Reset();
			_downlinkController.Reset();
			_uplinkController.Reset();
            _tmController.Reset();
            _markerController.Reset();

			this.PostLoad();
		}

		/// <summary>
		/// True when any controller reports unsaved changes; the else-if chain stops at the first
		/// dirty one, so later controllers' IsDirty is not called.
		/// </summary>
		public bool IsDirty()
		{
			bool isDirty = false;
			if(_linkController.IsDirty())
			{
				isDirty = true;
			}
			else if(_downlinkController.IsDirty())
			{
				isDirty = true;
			}
			else if(_cAndMController.IsDirty())
			{
				isDirty = true;
			}
			else if(_uplinkController.IsDirty())
			{
				isDirty = true;
			}

            else if (_tmController.IsDirty())
            {
                isDirty = true;
            }
            else if (_markerController.IsDirty())
            {
                isDirty = true;
            }

			return isDirty;
		}

        public void ConnectLink()
        {
            _linkController.ConnectLink();
        }
        /// <summary>
        /// Stops playback first; with _isPlaying false, the following link-state drop does not set
        /// _stopSignaled.
        /// </summary>
        public void DisconnectLink()
        {
            this.Stop();
            _linkController.DisconnectLink();
        }

        /// <summary>
        /// Uplink and TM operating states exclude each other. Turning uplink on while TM is on
        /// posts a warning and leaves uplink unchanged; turning it off always succeeds.
        /// </summary>
        public bool UplinkOpState
        {
            get
            {
                if(this._uplinkController.OperatingState)
                    return true;
                else
                    return false;
            }
            set
            {
                if(value == true)
                {
                    // control timing meas op state
                    if(this._tmController.OperatingState)
                    {
                        Message msg = new Message(this, "Cannot turn uplink's operating state on. Please turn timing measurement's operating state off, then try again", DateTime.Now, MessageType.WARNING);
                        _messageMonitorModel.PostMessage(msg);
                        return;
                    }
                    this._uplinkController.OperatingState = value;
                }
                else
                {
                    this._uplinkController.OperatingState = value;
                }
            }
        }
        /// <summary>
        /// No interlock; the value passes straight to the downlink controller.
        /// </summary>
        public bool DownlinkOpState
        {
            get
            {
                if(this._downlinkController.OperatingState)
                    return true;
                else
                    return false;
            }
            set
            {
                this._downlinkController.OperatingState = value;
            }
        }
        /// <summary>
        /// Mirror of UplinkOpState: TM cannot be turned on while uplink is on, and such a request
        /// is dropped with a warning rather than an exception.
        /// </summary>
        public bool TimingMeasurementOpState
        {
            get
            {
                if(this._tmController.OperatingState)
                    return true;
                else
                    return false;
            }
            set
            {
                if(value == true)
                {
                    // control uplink's session mode
                    if(this._uplinkController.OperatingState)
                    {
                        Message msg = new Message(this, "Cannot turn timing measurement's operating state on. Please turn uplink's operating state off, then try again", DateTime.Now, MessageType.WARNING);
                        _messageMonitorModel.PostMessage(msg);
                        return;
                    }
                    this._tmController.OperatingState = value;
                }
                else
                {
                    this._tmController.OperatingState = value;
                }
            }
        }

		/// <summary>
		/// Built-in tables covering two SFP options by three rates, with corrections from
		/// TriggerCorrectionValues and delays from TrigMkrCorrections. The indexes are enum values
		/// cast to int, so the sizes 2 and 3 assume those values stay within these bounds.
		/// </summary>
		private void CreateTriggerCorrectionTable()
		{
            _triggerCorrectionLookup = new double[2][][][][];
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption1] = new double[3][][][];
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption2] = new double[3][][][];

            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps] = TriggerCorrectionValues(SfpModuleOption.SfpOption1, Rate.FourX_flexCPRI_2_7Mbps);
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps] = TriggerCorrectionValues(SfpModuleOption.SfpOption1, Rate.EightX_3_072Mbps);
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps] = TriggerCorrectionValues(SfpModuleOption.SfpOption1, Rate.SixteenX_6_144Mbps);
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps] = TriggerCorrectionValues(SfpModuleOption.SfpOption2, Rate.FourX_flexCPRI_2_7Mbps);
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps] = TriggerCorrectionValues(SfpModuleOption.SfpOption2, Rate.EightX_3_072Mbps);
            // Readers get null for SfpOption2 at SixteenX_6_144Mbps in both tables.
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.SixteenX_6_144Mbps] = null;

            _triggerDelayTable = new double[2][][][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1] = new double[3][][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2] = new double[3][][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps] = TrigMkrCorrections.TrigDelaySerdes1Rate6144();
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps] = TrigMkrCorrections.TrigDelaySerdes1Rate12288();
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps] = TrigMkrCorrections.TrigDelaySerdes1Rate24576();
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps] = TrigMkrCorrections.TrigDelaySerdes2Rate6144();
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps] = TrigMkrCorrections.TrigDelaySerdes2Rate12288();
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.SixteenX_6_144Mbps] = null;
		}

		/// <summary>
		/// Pre-allocates every delay entry as zeros, because ParseTriggerFile fills
		/// _triggerDelayTable as a side effect while returning only the correction grid; the rows
		/// must exist before any file is parsed.
		/// </summary>
		private void CreateTriggerCorrectionTableFromFiles()
		{

            _triggerCorrectionLookup = new double[2][][][][];
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption1] = new double[3][][][];
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption2] = new double[3][][][];

            _triggerDelayTable = new double[2][][][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1] = new double[3][][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2] = new double[3][][];
            // Each rate gets four port rows indexed by N5103_N5101A_CableID casts, which the
            // per-port allocations below then fill.
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps] = new double[4][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps] = new double[4][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps] = new double[4][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps] = new double[4][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps] = new double[4][];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.SixteenX_6_144Mbps] = null;

            // set all default only!
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform1Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform2Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps][(int)N5103_N5101A_CableID.TrigPortSfp1] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps][(int)N5103_N5101A_CableID.TrigPortSfp2] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform1Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform2Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps][(int)N5103_N5101A_CableID.TrigPortSfp1] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps][(int)N5103_N5101A_CableID.TrigPortSfp2] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform1Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform2Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps][(int)N5103_N5101A_CableID.TrigPortSfp1] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps][(int)N5103_N5101A_CableID.TrigPortSfp2] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform1Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform2Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps][(int)N5103_N5101A_CableID.TrigPortSfp1] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps][(int)N5103_N5101A_CableID.TrigPortSfp2] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform1Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps][(int)N5103_N5101A_CableID.TrigPortWaveform2Out] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps][(int)N5103_N5101A_CableID.TrigPortSfp1] = new double[2];
            _triggerDelayTable[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps][(int)N5103_N5101A_CableID.TrigPortSfp2] = new double[2];

            // File names pair SERDES1 and SERDES2 with SfpOption1 and SfpOption2, and the number
            // in each name with a rate: 6144 with FourX_flexCPRI_2_7Mbps, 12288 with
            // EightX_3_072Mbps, 24576 with SixteenX_6_144Mbps.
            string fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Trigger_SERDES1_6144.csv";
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps] = 
                ParseTriggerFile(fname, SfpModuleOption.SfpOption1, Rate.FourX_flexCPRI_2_7Mbps);

            fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Trigger_SERDES1_12288.csv";
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps] = 
                ParseTriggerFile(fname, SfpModuleOption.SfpOption1, Rate.EightX_3_072Mbps);

            fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Trigger_SERDES1_24576.csv";
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps] = 
                ParseTriggerFile(fname, SfpModuleOption.SfpOption1, Rate.SixteenX_6_144Mbps);

            fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Trigger_SERDES2_6144.csv";
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps] = 
                ParseTriggerFile(fname, SfpModuleOption.SfpOption2, Rate.FourX_flexCPRI_2_7Mbps);

            fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Trigger_SERDES2_12288.csv";
            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps] = 
                ParseTriggerFile(fname, SfpModuleOption.SfpOption2, Rate.EightX_3_072Mbps);

            _triggerCorrectionLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.SixteenX_6_144Mbps] = null;
		}

		/// <summary>
		/// Expects a header line, four port lines (waveform 1 out, waveform 2 out, SFP 1, SFP 2),
		/// one more ignored line, then NUM times NUM grid lines. Columns 3 and 4 of each line are
		/// parsed and multiplied by 1e-9, so 12.5 becomes 1.25e-8. A missing file throws
		/// ApplicationException; a short file or line throws from Split or Parse and is rethrown.
		/// </summary>
		private double[][][] ParseTriggerFile(string fname, SfpModuleOption whichSfp, Rate rate)
		{
			if(!System.IO.File.Exists(fname))
			{
				throw new ApplicationException(fname + " not found");
			}

			int nDim = TrigMkrCorrections.NUM;
			double[][][] temp = new double[nDim][][];
			for(int index1 = 0; index1 < nDim; index1++)
			{
				temp[index1] = new double[nDim][];
				for(int index2 = 0; index2 < nDim; index2++)
				{
					temp[index1][index2] = new double[2];
				}
			}

			System.IO.StreamReader myFile = null;
			try
			{
				double factor = Math.Pow(10.0, -9);
				myFile = new System.IO.StreamReader(fname);
				// first line
				myFile.ReadLine();
				char[] splitter = {','};
				string waveform1OutLine = myFile.ReadLine(); // second line
				string waveform2OutLine = myFile.ReadLine(); // third line
				string sfp1Line = myFile.ReadLine(); // fourth line
				string sfp2Line = myFile.ReadLine(); // fifth line
				myFile.ReadLine(); // sixth line
				string[] parsedLine = waveform1OutLine.Split(splitter);
				// The port lines go straight into _triggerDelayTable for this SFP option and rate;
				// only the grid below is returned.
				this._triggerDelayTable[(int)whichSfp][(int)rate][(int)N5103_N5101A_CableID.TrigPortWaveform1Out][0] = System.Double.Parse(parsedLine[3]) * factor;
				this._triggerDelayTable[(int)whichSfp][(int)rate][(int)N5103_N5101A_CableID.TrigPortWaveform1Out][1] = System.Double.Parse(parsedLine[4]) * factor;
				parsedLine = waveform2OutLine.Split(splitter);
				this._triggerDelayTable[(int)whichSfp][(int)rate][(int)N5103_N5101A_CableID.TrigPortWaveform2Out][0] = System.Double.Parse(parsedLine[3]) * factor;
				this._triggerDelayTable[(int)whichSfp][(int)rate][(int)N5103_N5101A_CableID.TrigPortWaveform2Out][1] = System.Double.Parse(parsedLine[4]) * factor;
				parsedLine = sfp1Line.Split(splitter);
				this._triggerDelayTable[(int)whichSfp][(int)rate][(int)N5103_N5101A_CableID.TrigPortSfp1][0] = System.Double.Parse(parsedLine[3]) * factor;
				this._triggerDelayTable[(int)whichSfp][(int)rate][(int)N5103_N5101A_CableID.TrigPortSfp1][1] = System.Double.Parse(parsedLine[4]) * factor;
				parsedLine = sfp2Line.Split(splitter);
				this._triggerDelayTable[(int)whichSfp][(int)rate][(int)N5103_N5101A_CableID.TrigPortSfp2][0] = System.Double.Parse(parsedLine[3]) * factor;
				this._triggerDelayTable[(int)whichSfp][(int)rate][(int)N5103_N5101A_CableID.TrigPortSfp2][1] = System.Double.Parse(parsedLine[4]) * factor;

				for(int index1 = 0; index1 < nDim; index1++)
				{
					for(int index2 = 0; index2 < nDim; index2++)
					{
						string myLine = myFile.ReadLine();
						parsedLine = myLine.Split(splitter);
						temp[index1][index2][0] = System.Double.Parse(parsedLine[3]) * factor; // d0
						temp[index1][index2][1] = System.Double.Parse(parsedLine[4]) * factor; // d1
					}
				}
				return temp;
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(myFile != null)
				{
					myFile.Close();
				}
			}

		}

		/// <summary>
		/// Any rate that is neither of the first two takes the final branch: for SfpOption1 that
		/// gives the 24576 table, and for any other SFP option it returns null.
		/// </summary>
		private double[][][] TriggerCorrectionValues(SfpModuleOption whichSerdes, Rate rate)
		{
			double[][][] mycorrections = null;
            if (whichSerdes == SfpModuleOption.SfpOption1)
            {
                if (rate == Rate.FourX_flexCPRI_2_7Mbps)
                {
                    mycorrections = TrigMkrCorrections.TrigCorrSerdes1Rate6144();
                }
                else if (rate == Rate.EightX_3_072Mbps)
                {
                    mycorrections = TrigMkrCorrections.TrigCorrSerdes1Rate12288();
                }
                else
                {
                    mycorrections = TrigMkrCorrections.TrigCorrSerdes1Rate24576();
                }
            }
            else
            {
                if (rate == Rate.FourX_flexCPRI_2_7Mbps)
                {
                    mycorrections = TrigMkrCorrections.TrigCorrSerdes2Rate6144();
                }
                else if (rate == Rate.EightX_3_072Mbps)
                {
                    mycorrections = TrigMkrCorrections.TrigCorrSerdes2Rate12288();
                }
                else
                {
                    return null;
                }
            }

			return mycorrections;
		}

        /// <summary>
        /// Same layout as the trigger table, with values from MarkerCorrectionValues and null for
        /// SfpOption2 at SixteenX_6_144Mbps.
        /// </summary>
        private void CreateMarkerOffsetTable()
        {
            _markerOffsetLookup = new uint[2][][][][];
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption1] = new uint[3][][][];
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption2] = new uint[3][][][];

            _markerOffsetLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps] = MarkerCorrectionValues(SfpModuleOption.SfpOption1, Rate.FourX_flexCPRI_2_7Mbps);
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps] = MarkerCorrectionValues(SfpModuleOption.SfpOption1, Rate.EightX_3_072Mbps);
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps] = MarkerCorrectionValues(SfpModuleOption.SfpOption1, Rate.SixteenX_6_144Mbps);
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps] = MarkerCorrectionValues(SfpModuleOption.SfpOption2, Rate.FourX_flexCPRI_2_7Mbps);
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps] = MarkerCorrectionValues(SfpModuleOption.SfpOption2, Rate.EightX_3_072Mbps);
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.SixteenX_6_144Mbps] = null;
        }

        /// <summary>
        /// Uses the same name-to-option and name-to-rate pairing as the trigger files, so
        /// ApplyCorrection.txt also requires all five marker CSVs to exist and parse.
        /// </summary>
        private void CreateMarkerOffsetTableFromFiles()
        {
            _markerOffsetLookup = new uint[2][][][][];
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption1] = new uint[3][][][];
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption2] = new uint[3][][][];

            string fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Marker_SERDES1_6144.csv";

            _markerOffsetLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.FourX_flexCPRI_2_7Mbps] = ParseMarkerFile(fname);

            fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Marker_SERDES1_12288.csv";
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.EightX_3_072Mbps] = ParseMarkerFile(fname);

            fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Marker_SERDES1_24576.csv";
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption1][(int)Rate.SixteenX_6_144Mbps] = ParseMarkerFile(fname);

            fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Marker_SERDES2_6144.csv";
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.FourX_flexCPRI_2_7Mbps] = ParseMarkerFile(fname);

            fname = _executingDirectoryName + System.IO.Path.DirectorySeparatorChar + "Marker_SERDES2_12288.csv";
            _markerOffsetLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.EightX_3_072Mbps] = ParseMarkerFile(fname);

            _markerOffsetLookup[(int)SfpModuleOption.SfpOption2][(int)Rate.SixteenX_6_144Mbps] = null;
        }

        /// <summary>
        /// Returns [2][3][10]. After two ignored lines come two groups of ten lines; for each line,
        /// column 2 minus 1 goes to [g][0] and columns 3 and 4 to [g][1] and [g][2]. For example,
        /// "a,b,5,7,9" gives 4, 7 and 9. A column-2 value of 0 wraps to 4294967295 unless overflow
        /// checking is on.
        /// </summary>
        private uint[][][] ParseMarkerFile(string fname)
        {
            if(!System.IO.File.Exists(fname))
                throw new ApplicationException(fname + " not found");

            uint[][][] temp = new uint[2][][];
            temp[0] = new uint[3][];
            temp[1] = new uint[3][];

            temp[0][0] = new uint[10];
            temp[0][1] = new uint[10];
            temp[0][2] = new uint[10];
            temp[1][0] = new uint[10];
            temp[1][1] = new uint[10];
            temp[1][2] = new uint[10];

            System.IO.StreamReader myFile = null;
            try
            {
                myFile = new System.IO.StreamReader(fname);
                // first line
                string myLine = myFile.ReadLine();
                myLine = myFile.ReadLine();
                char[] splitter = {','};
                for(int index = 0; index < 10; index++)
                {
                    myLine = myFile.ReadLine();
                    string[] parsedLine = myLine.Split(splitter);
                    temp[0][0][index] = System.UInt32.Parse(parsedLine[2]) - 1; // need to subtract by 1 so that the trigger marker bit aligns with VHDL block for m1
                    temp[0][1][index] = System.UInt32.Parse(parsedLine[3]); // d0
                    temp[0][2][index] = System.UInt32.Parse(parsedLine[4]); // d1
                }
                for(int index = 0; index < 10; index++)
                {
                    myLine = myFile.ReadLine();
                    string[] parsedLine = myLine.Split(splitter);
                    temp[1][0][index] = System.UInt32.Parse(parsedLine[2]) - 1;
                    temp[1][1][index] = System.UInt32.Parse(parsedLine[3]);
                    temp[1][2][index] = System.UInt32.Parse(parsedLine[4]);
                }

                return temp;
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                if(myFile != null)
                {
                    myFile.Close();
                }
            }

        }

        /// <summary>
        /// Applies the same minus-one shift to [0][0] and [1][0] that ParseMarkerFile applies, so
        /// both sources store those values one lower than listed. It changes the arrays
        /// TrigMkrCorrections returns rather than copies, and for SfpOption2 at the third rate it
        /// returns null before the loop.
        /// </summary>
        private uint[][][] MarkerCorrectionValues(SfpModuleOption whichSerdes, Rate rate)
        {
            uint[][][] mycorrections = null;
            if (whichSerdes == SfpModuleOption.SfpOption1)
            {
                if (rate == Rate.FourX_flexCPRI_2_7Mbps)
                    mycorrections = TrigMkrCorrections.MkrCorrSerdes1Rate6144();
                else if (rate == Rate.EightX_3_072Mbps)
                    mycorrections = TrigMkrCorrections.MkrCorrSerdes1Rate12288();
                else
                    mycorrections = TrigMkrCorrections.MkrCorrSerdes1Rate24576();
            }
            else
            {
                if (rate == Rate.FourX_flexCPRI_2_7Mbps)
                    mycorrections = TrigMkrCorrections.MkrCorrSerdes2Rate6144();
                else if (rate == Rate.EightX_3_072Mbps)
                    mycorrections = TrigMkrCorrections.MkrCorrSerdes2Rate12288();
                else 
                    return null;
            }

            // need to subtract by 1 so that the trigger marker bit aligns with VHDL block for m1
            for (int i = 0; i < 10; i++)
            {
                mycorrections[0][0][i] = mycorrections[0][0][i] - 1;
                mycorrections[1][0][i] = mycorrections[1][0][i] - 1;
            }


            return mycorrections;
        }

		/// <summary>
		/// Writes util\cmDataWd{wordSize}.cmbin: a zero buffer of wordSize*256*150 bytes (76,800
		/// for wordSize 2) with a few fixed bytes set for word sizes 1, 2 and 4; any other size
		/// gives an all-zero file. File.Create throws if the util folder does not exist in the
		/// current directory.
		/// </summary>
		private void CreateCMFile(int wordSize)
		{
			String filename = "util\\cmDataWd" + wordSize + ".cmbin";
			FileStream myfs = File.Create(filename);
			BinaryWriter bw = new BinaryWriter(myfs);
			int cmsize = wordSize * 256 * 150;
			byte[] cm = new byte[cmsize];

			if(wordSize == 1)
			{
				cm[1] = Convert.ToByte("12", 16);
				cm[65] = Convert.ToByte("34", 16);
				cm[129] = Convert.ToByte("56", 16);
				cm[193] = Convert.ToByte("78", 16);
				cm[16] = Convert.ToByte("12", 16);
				cm[80] = Convert.ToByte("34", 16);
				cm[144] = Convert.ToByte("56", 16);
				cm[208] = Convert.ToByte("78", 16);
				cm[17] = Convert.ToByte("9a", 16);
				cm[81] = Convert.ToByte("bc", 16);
				cm[145] = Convert.ToByte("de", 16);
				cm[209] = Convert.ToByte("f0", 16);
			}
			else if(wordSize == 2)
			{
				cm[2] = Convert.ToByte("12", 16);
				cm[3] = Convert.ToByte("34", 16);
				cm[130] = Convert.ToByte("56", 16);
				cm[131] = Convert.ToByte("78", 16);
				cm[258] = Convert.ToByte("9a", 16);
				cm[259] = Convert.ToByte("bc", 16);
				cm[386] = Convert.ToByte("de", 16);
				cm[387] = Convert.ToByte("f0", 16);
				cm[32] = Convert.ToByte("12", 16);
				cm[33] = Convert.ToByte("34", 16);
				cm[160] = Convert.ToByte("56", 16);
				cm[161] = Convert.ToByte("78", 16);
				cm[288] = Convert.ToByte("9a", 16);
				cm[289] = Convert.ToByte("bc", 16);
				cm[416] = Convert.ToByte("de", 16);
				cm[417] = Convert.ToByte("f0", 16);
				cm[34] = Convert.ToByte("01", 16);
				cm[35] = Convert.ToByte("02", 16);
				cm[162] = Convert.ToByte("03", 16);
				cm[163] = Convert.ToByte("04", 16);
				cm[290] = Convert.ToByte("05", 16);
				cm[291] = Convert.ToByte("06", 16);
				cm[418] = Convert.ToByte("07", 16);
				cm[419] = Convert.ToByte("08", 16);

			}
			else if(wordSize == 4)
			{
				cm[4] = Convert.ToByte("12", 16);
				cm[5] = Convert.ToByte("34", 16);
				cm[6] = Convert.ToByte("56", 16);
				cm[7] = Convert.ToByte("78", 16);
				cm[260] = Convert.ToByte("9a", 16);
				cm[261] = Convert.ToByte("bc", 16);
				cm[262] = Convert.ToByte("de", 16);
				cm[263] = Convert.ToByte("f0", 16);
				cm[516] = Convert.ToByte("01", 16);
				cm[517] = Convert.ToByte("02", 16);
				cm[518] = Convert.ToByte("03", 16);
				cm[519] = Convert.ToByte("04", 16);
				cm[772] = Convert.ToByte("05", 16);
				cm[773] = Convert.ToByte("06", 16);
				cm[774] = Convert.ToByte("07", 16);
				cm[775] = Convert.ToByte("08", 16);
				cm[64] = Convert.ToByte("12", 16);
				cm[65] = Convert.ToByte("34", 16);
				cm[66] = Convert.ToByte("56", 16);
				cm[67] = Convert.ToByte("78", 16);
				cm[320] = Convert.ToByte("9a", 16);
				cm[321] = Convert.ToByte("bc", 16);
				cm[322] = Convert.ToByte("de", 16);
				cm[323] = Convert.ToByte("f0", 16);
				cm[576] = Convert.ToByte("01", 16);
				cm[577] = Convert.ToByte("02", 16);
				cm[578] = Convert.ToByte("03", 16);
				cm[579] = Convert.ToByte("04", 16);
				cm[832] = Convert.ToByte("05", 16);
				cm[833] = Convert.ToByte("06", 16);
				cm[834] = Convert.ToByte("07", 16);
				cm[835] = Convert.ToByte("08", 16);
			}
					
			bw.Write(cm);
			bw.Close();
			myfs.Close();
		}

		/// <summary>
		/// Builds one wordSize*256*150-byte block, marks fixed words in every 256-word row, then
		/// copies the block nUmts times, writing the 1-based copy number into word 1 of each copy.
		/// For example, wordSize 2 with nUmts 3 gives 230,400 bytes with byte 2 set to 1, 2 and 3.
		/// nUmts above 255 makes Convert.ToByte throw.
		/// </summary>
		private void CreateCMFile2(int wordSize,int nUmts)
		{
			String filename = "util\\cmDataWd" + wordSize + "_" + nUmts + "umts.cmbin";			
			FileStream myfs = File.Create(filename);
			BinaryWriter bw = new BinaryWriter(myfs);
			int cmsize = wordSize * 256 * 150;
			byte[] cm = new byte[cmsize];			

			byte FF = Convert.ToByte("FF",16);
			byte zero = Convert.ToByte(0);

			int bigCmSize = nUmts*cmsize; 

			byte[] bigCm = new byte[bigCmSize];
            
			
			if(wordSize == 1)
			{
				// For every word size the marked words are positions 1, 65, 129 and 193 of each
				// 256-word row; for wordSize 2 a row is 512 bytes and word 65 starts at byte 130.
				for( int i=1 ; i<cmsize ; i+=256)
				{
					cm[i] = FF;
					cm[i+64] = FF;
					cm[i+128] = FF;
					cm[i+192] = FF;
				}

				int bigCmCounter = 0;
				for( int i=0; i < nUmts ; i++)
				{
					int currentUmts = i+1;
					cm[1] = Convert.ToByte(currentUmts);
					System.Array.Copy(cm,0,bigCm,bigCmCounter,cmsize);
					bigCmCounter+=cmsize;
				}			
			}
			else if(wordSize == 2)
			{
				int S2 = wordSize*256;
				for(int i = 2; i < cmsize ; i += S2)
				{
					cm[i] = FF;
					cm[i+1] = FF;
					cm[i+128] = FF;
					cm[i+129] = FF;
					cm[i+256] = FF;
					cm[i+257] = FF;
					cm[i+384] = FF;
					cm[i+385] = FF;
				}

				int bigCmCounter = 0;
				for( int i=0; i < nUmts ; i++)
				{
					int currentUmts = i+1;
					cm[2] = Convert.ToByte(currentUmts);
					cm[3] = zero;
					System.Array.Copy(cm,0,bigCm,bigCmCounter,cmsize);
					bigCmCounter+=cmsize;
				}			
			}
			else if(wordSize == 4)
			{
				int S4 = wordSize*256;
				for(int i = 4; i < cmsize ; i += S4)
				{
					cm[i] = FF;
					cm[i+1] = FF;
					cm[i+2] = FF;
					cm[i+3] = FF;
					cm[i+256] = FF;
					cm[i+257] = FF;
					cm[i+258] = FF;
					cm[i+259] = FF;
					cm[i+512] = FF;
					cm[i+513] = FF;
					cm[i+514] = FF;
					cm[i+515] = FF;
					cm[i+768] = FF;
					cm[i+769] = FF;
					cm[i+770] = FF;
					cm[i+771] = FF;
				}

				int bigCmCounter = 0;
				for( int i=0; i < nUmts ; i++)
				{
					int currentUmts = i+1;
					cm[4] = Convert.ToByte(currentUmts);
					cm[5] = zero;
					cm[6] = zero;
					cm[7] = zero;
					System.Array.Copy(cm,0,bigCm,bigCmCounter,cmsize);
					bigCmCounter+=cmsize;
				}			
			}

			bw.Write(bigCm);
			bw.Close();
			myfs.Close();

		}
		/// <summary>
		/// Fixed at wordSize 2. Each word gets its column j in the first byte and its row i in the
		/// second, except j 0-2, 64-66, 128-130 and 192-194. Words 1, 65, 129 and 193 are then set
		/// to FE, FF, and nUmts copies are tagged in word 1 as CreateCMFile2 does.
		/// </summary>
		private void CreateCMFile3(int nUmts)
		{
			int wordSize = 2;
			String filename = "util\\cmDataWd" + wordSize + "_" + nUmts + "umts_ul2.cmbin";
			FileStream myfs = File.Create(filename);
			BinaryWriter bw = new BinaryWriter(myfs);
			int cmsize = wordSize * 256 * 150;
			byte[] cm = new byte[cmsize];

			byte FF = Convert.ToByte("FF",16);
			byte FE = Convert.ToByte("FE", 16);
			byte zero = Convert.ToByte(0);

			int bigCmSize = nUmts*cmsize; 

			byte[] bigCm = new byte[bigCmSize];

			{
                int counter = 0;
                for (int i = 0; i < 150; i++)
                {
                    for (int j = 0; j < 256; j++)
                    {
                        if (
                            (j >= 0 && j <= 2)
                            || (j >= 64 && j <= 66)
                            || (j >= 128 && j <= 130)
                            || (j >= 192 && j <= 194)
                            )
                        {
                            counter += wordSize;
                            continue;
                        }

                        cm[counter] = Convert.ToByte(j);
                        cm[counter+1] = Convert.ToByte(i);
                        counter += wordSize;
                    }
                }

				int S2 = wordSize*256;
				for(int i = 2; i < cmsize ; i+= S2)
				{
					cm[i  ] = FE;
					cm[i+1] = FF;
					cm[i+128] = FE;
					cm[i+129] = FF;
					cm[i+256] = FE;
					cm[i+257] = FF;
					cm[i+384] = FE;
					cm[i+385] = FF;
				}

				int bigCmCounter = 0;
				for( int i=0; i < nUmts ; i++)
				{
					int currentUmts = i+1;
					cm[2] = Convert.ToByte(currentUmts);
					cm[3] = zero;
					System.Array.Copy(cm,0,bigCm,bigCmCounter,cmsize);
					bigCmCounter+=cmsize;
				}			
			}

			bw.Write(bigCm);
			bw.Close();
			myfs.Close();

		}

		/// <summary>
		/// Writes util\iqDataWd{wordSize}.bin of 2*wordSize*38400 bytes, treated as 38400 samples
		/// of two wordSize-byte parts. Samples 1, 65, 129 and 193 of each 256-sample block get
		/// fixed bytes; for example, wordSize 4 gives 307,200 bytes, with sample 65 starting at
		/// byte 520.
		/// </summary>
		private void CreateBin(int wordSize)
		{
			String filename = "util\\iqDataWd" + wordSize + ".bin";
			FileStream myfs = File.Create(filename);
			BinaryWriter bw = new BinaryWriter(myfs);
			int ss100 = 38400;
			int signalSize = 2*wordSize*ss100;
			byte[] iq = new byte[signalSize];
			byte One = Convert.ToByte("12", 16);
			byte Two = Convert.ToByte("34", 16);
			byte Three = Convert.ToByte("56", 16);
			byte Four = Convert.ToByte("78", 16);
			byte Zero = Convert.ToByte("90", 16);


			if(wordSize == 1)
			{
				for(int i = 1; i < ss100; i+=256)
				{
					int j =2*(i);
					iq[j] = One;
					iq[j+1] = One;
					j =2*(i+64);
					iq[j] = Two;
					iq[j+1] = Two;
					j =2*(i+128);
					iq[j] = Three;
					iq[j+1] = Three;
					j =2*(i+192);
					iq[j] = Four;
					iq[j+1] = Four;
				}
			}
			else if(wordSize == 2)
			{
				for(int i = 1; i < ss100; i+=256)
				{
					int j = 2*wordSize*(i);
					iq[j] = One;
					iq[j+1] = One;
					iq[j+2] = One;
					iq[j+3] = One;

					j = 2*wordSize*(i+64);
					iq[j] = Two;
					iq[j+1] = Two;
					iq[j+2] = Two;
					iq[j+3] = Two;

					j = 2*wordSize*(i+128);
					iq[j] = Three;
					iq[j+1] = Three;
					iq[j+2] = Three;
					iq[j+3] = Three;

					j = 2*wordSize*(i+192);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;
				}
			}
			else if(wordSize == 4)
			{
				for(int i = 1; i < ss100; i+=256)
				{
					int j = 2*wordSize*(i);
					iq[j] = One;
					iq[j+1] = One;
					iq[j+2] = One;
					iq[j+3] = One;
					iq[j+4] = One;
					iq[j+5] = One;
					iq[j+6] = One;
					iq[j+7] = One;

					j = 2*wordSize*(i+64);
					iq[j] = Zero;
					iq[j+1] = Two;
					iq[j+2] = Two;
					iq[j+3] = Two;
					iq[j+4] = Two;
					iq[j+5] = Two;
					iq[j+6] = Two;
					iq[j+7] = Two;

					j = 2*wordSize*(i+128);
					iq[j] = Three;
					iq[j+1] = Three;
					iq[j+2] = Three;
					iq[j+3] = Three;
					iq[j+4] = Three;
					iq[j+5] = Three;
					iq[j+6] = Three;
					iq[j+7] = Three;

					j = 2*wordSize*(i+192);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;
					iq[j+4] = Four;
					iq[j+5] = Four;
					iq[j+6] = Four;
					iq[j+7] = Four;
				}
			}
					
			bw.Write(iq);
			bw.Close();
			myfs.Close();
		}

		/// <summary>
		/// Same sample layout as CreateBin, but the marked samples hold the value in Four (sample 1
		/// is zeroed for wordSize 4). The buffer is copied nUmts times with the 1-based copy number
		/// in sample 1: byte 3 for wordSize 1, byte 6 for 2 and byte 12 for 4.
		/// </summary>
		private void CreateBin2(int wordSize, int nUmts)
		{
						
			String filename= "util\\iqDataWd" + wordSize + "_" + nUmts +"umts.bin";
			FileStream myfs = File.Create(filename);
			BinaryWriter bw = new BinaryWriter(myfs);
			int ss100 = 38400;
			int signalSize = 2*wordSize*ss100;			
			byte[] iq = new byte[signalSize];
			byte zero = Convert.ToByte(0);
			byte Four = Convert.ToByte(2);

			int  bigIqSize = nUmts*signalSize;

			byte[] bigIq = new byte[bigIqSize];

			if(wordSize == 1)
			{
				for(int i = 1; i < ss100; i+=256)
				{
					int j =2*(i);
					iq[j] = Four;
					iq[j+1] = Four;
					j =2*(i+64);
					iq[j] = Four;
					iq[j+1] = Four;
					j =2*(i+128);
					iq[j] = Four;
					iq[j+1] = Four;
					j =2*(i+192);
					iq[j] = Four;
					iq[j+1] = Four;
				}
				

				int bigIqCounter = 0;
				for(int i =0; i<nUmts;i++)
				{
					int currentUmts = i+1;
					iq[2] = zero;
					iq[3] = Convert.ToByte(currentUmts);
					System.Array.Copy(iq,0,bigIq,bigIqCounter,signalSize);
					bigIqCounter+=signalSize;
				}
			}
			else if(wordSize == 2)
			{
				for(int i = 1; i < ss100; i+=256)
				{
					int j = 2*wordSize*(i);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;

					j = 2*wordSize*(i+64);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;

					j = 2*wordSize*(i+128);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;

					j = 2*wordSize*(i+192);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;
				}

				int bigIqCounter = 0;
				for(int i =0; i<nUmts;i++)
				{
					int currentUmts = i+1;
					iq[4] = zero;
					iq[5] = zero;
					iq[6] = Convert.ToByte(currentUmts);
					iq[7] = zero;
					System.Array.Copy(iq,0,bigIq,bigIqCounter,signalSize);
					bigIqCounter+=signalSize;
				}
			}
			else if(wordSize == 4)
			{
				for(int i = 1; i < ss100; i+=256)
				{
					int j = 2*wordSize*(i);
					iq[j] = zero;
					iq[j+1] = zero;
					iq[j+2] = zero;
					iq[j+3] = zero;
					iq[j+4] = zero;
					iq[j+5] = zero;
					iq[j+6] = zero;
					iq[j+7] = zero;

					j = 2*wordSize*(i+64);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;
					iq[j+4] = Four;
					iq[j+5] = Four;
					iq[j+6] = Four;
					iq[j+7] = Four;

					j = 2*wordSize*(i+128);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;
					iq[j+4] = Four;
					iq[j+5] = Four;
					iq[j+6] = Four;
					iq[j+7] = Four;

					j = 2*wordSize*(i+192);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;
					iq[j+4] = Four;
					iq[j+5] = Four;
					iq[j+6] = Four;
					iq[j+7] = Four;
				}
				int bigIqCounter = 0;
				for(int i =0; i<nUmts;i++)
				{
					int currentUmts = i+1;
					iq[ 8] = zero;
					iq[ 9] = zero;
					iq[10] = zero;
					iq[11] = zero;
					iq[12] = Convert.ToByte(currentUmts);
					iq[13] = zero;
					iq[14] = zero;
					iq[15] = zero;
					System.Array.Copy(iq,0,bigIq,bigIqCounter,signalSize);
					bigIqCounter+=signalSize;
				}
			}

			bw.Write(bigIq);
			bw.Close();
			myfs.Close();
		}

		/// <summary>
		/// Differs from CreateBin2 only for wordSize 2, where bytes 1 to 38399 are set to hex 18
		/// before sample 1 is tagged. It writes the same file name as CreateBin2, so whichever runs
		/// last wins.
		/// </summary>
		private void CreateBin3(int wordSize, int nUmts)
		{
						
			String filename= "util\\iqDataWd" + wordSize + "_" + nUmts +"umts.bin";
			FileStream myfs = File.Create(filename);
			BinaryWriter bw = new BinaryWriter(myfs);
			int ss100 = 38400;
			int signalSize = 2*wordSize*ss100;			
			byte[] iq = new byte[signalSize];
			byte zero = Convert.ToByte(0);
			byte Four = Convert.ToByte(2);
			byte Other = Convert.ToByte("18",16);

			int  bigIqSize = nUmts*signalSize;

			byte[] bigIq = new byte[bigIqSize];

			if(wordSize == 1)
			{
				for(int i = 1; i < ss100; i+=256)
				{
					int j =2*(i);
					iq[j] = Four;
					iq[j+1] = Four;
					j =2*(i+64);
					iq[j] = Four;
					iq[j+1] = Four;
					j =2*(i+128);
					iq[j] = Four;
					iq[j+1] = Four;
					j =2*(i+192);
					iq[j] = Four;
					iq[j+1] = Four;
				}
				

				int bigIqCounter = 0;
				for(int i =0; i<nUmts;i++)
				{
					int currentUmts = i+1;
					iq[2] = zero;
					iq[3] = Convert.ToByte(currentUmts);
					System.Array.Copy(iq,0,bigIq,bigIqCounter,signalSize);
					bigIqCounter+=signalSize;
				}
			}
			else if(wordSize == 2)
			{				
				for(int i = 1; i < ss100; i++)
				{
					iq[i] = Other;
				}
				int bigIqCounter = 0;
				for(int i =0; i<nUmts;i++)
				{
					int currentUmts = i+1;
					iq[4] = zero;
					iq[5] = zero;
					iq[6] = Convert.ToByte(currentUmts);
					iq[7] = zero;
					System.Array.Copy(iq,0,bigIq,bigIqCounter,signalSize);
					bigIqCounter+=signalSize;
				}
			}
			else if(wordSize == 4)
			{
				for(int i = 1; i < ss100; i+=256)
				{
					int j = 2*wordSize*(i);
					iq[j] = zero;
					iq[j+1] = zero;
					iq[j+2] = zero;
					iq[j+3] = zero;
					iq[j+4] = zero;
					iq[j+5] = zero;
					iq[j+6] = zero;
					iq[j+7] = zero;

					j = 2*wordSize*(i+64);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;
					iq[j+4] = Four;
					iq[j+5] = Four;
					iq[j+6] = Four;
					iq[j+7] = Four;

					j = 2*wordSize*(i+128);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;
					iq[j+4] = Four;
					iq[j+5] = Four;
					iq[j+6] = Four;
					iq[j+7] = Four;

					j = 2*wordSize*(i+192);
					iq[j] = Four;
					iq[j+1] = Four;
					iq[j+2] = Four;
					iq[j+3] = Four;
					iq[j+4] = Four;
					iq[j+5] = Four;
					iq[j+6] = Four;
					iq[j+7] = Four;
				}
				int bigIqCounter = 0;
				for(int i =0; i<nUmts;i++)
				{
					int currentUmts = i+1;
					iq[ 8] = zero;
					iq[ 9] = zero;
					iq[10] = zero;
					iq[11] = zero;
					iq[12] = Convert.ToByte(currentUmts);
					iq[13] = zero;
					iq[14] = zero;
					iq[15] = zero;
					System.Array.Copy(iq,0,bigIq,bigIqCounter,signalSize);
					bigIqCounter+=signalSize;
				}
			}

			bw.Write(bigIq);
			bw.Close();
			myfs.Close();
		}

		/// <summary>
		/// Writes nUmts*153,600 bytes, each equal to 1, one Write call per byte, into the current
		/// directory; for example, nUmts 2 gives 307,200 bytes.
		/// </summary>
		private void CreateBinAllOnes(int nUmts)
		{
			String filename= "iqData_zeros_" + nUmts  +"umts.bin";
			FileStream myfs = File.Create(filename);
			BinaryWriter bw = new BinaryWriter(myfs);
			int ss100 = 38400;
			int signalSize = 2*ss100;			

			int bigIqSize = nUmts*signalSize*2;

			byte val = Convert.ToByte(1);

			for(int i=0;i<bigIqSize;i++)
			{
				bw.Write(val);
			}
			
			bw.Close();
			myfs.Close();
		}

		/// <summary>
		/// Writes 15 files, each nUmts*150*256 four-byte words. Even-numbered files hold 0, slot, 0
		/// and the 0-based copy index; odd-numbered ones hold 0, phase, 0 and the file number. Each
		/// file is closed before the next opens, and the writers array only records them.
		/// </summary>
		private void Create15BinFiles(int nUmts)
		{
			// pretty lame way to do it
			byte zero = Convert.ToByte(0);
			BinaryWriter[] writers = new BinaryWriter[15];

			for(int file = 0; file < 15; file++)
			{
				String filename = "util\\TestAC" + file + "_" + nUmts +"utms.bin";
				FileStream myfs = File.Create(filename);
				BinaryWriter bw = new BinaryWriter(myfs);
				writers[file] = bw;
				if(file % 2 == 0)
				{
					for(int i=0 ; i<nUmts ; i++)
					{
						for(int phase = 0; phase < 150 ; phase++)
						{
							for(int slot = 0; slot < 256; slot++)
							{
								bw.Write(zero);
								bw.Write(Convert.ToByte(slot));
								bw.Write(zero);
								bw.Write(Convert.ToByte(i));
							}					
						}
					}

				}
				else
				{
					byte bfile = Convert.ToByte(file);
					for(int i=0 ; i<nUmts ; i++)
					{
						for(int phase = 0; phase < 150 ; phase++)
						{
							byte bphase = Convert.ToByte(phase);
							for(int slot = 0; slot < 256; slot++)
							{
								bw.Write(zero);
								bw.Write(bphase);
								bw.Write(zero);
								bw.Write(bfile);
							}					
						}
					}
				}
				bw.Close();
				myfs.Close();
			}
		}

		/// <summary>
		/// Repeats the bit string from prbs7.txt's first line, cycling through it via counter
		/// modulo its length, into 32-byte slots of prbs7DramImage.bin, each packing 30 bytes. It
		/// stops when counter equals numBits, which is an exact number of slots. Characters other
		/// than '1' count as 0, and an empty line makes DivRem divide by zero, which is caught and
		/// printed.
		/// </summary>
		public void GenPrbsDramImage()
		{
			try
			{
				StreamReader x = File.OpenText("prbs7.txt");
				string line = x.ReadLine();
				x.Close();
				if(line != null)
				{
					Console.WriteLine(line.Length + " characters:" + line);

					int nBytesPerSlot = 32;
					int nSlotsPerCell = 256;
					int nCellsPerPhase = 150;
					int nUmts = 127;

					// the first two bytes of each slot carry no data
					int totalBytes = nUmts * nCellsPerPhase  * nSlotsPerCell * (nBytesPerSlot - 2);

					int numBits = totalBytes * 8;
					
					char[] chars = line.ToCharArray();
					
					int counter = 0;
					int M = chars.Length;
					
					String filename = "prbs7DramImage.bin";
					FileStream myfs = File.Create(filename);
					BinaryWriter bw = new BinaryWriter(myfs);
					
					while(counter != numBits)
					{
						byte firstByte = 0;
						bw.Write(firstByte);
						bw.Write(firstByte);
						for(int i = 2; i < nBytesPerSlot ; i++)
						{
							byte myByte = 0;
							for(int index = 0 ; index < 8; index++)
							{
								long remainder;
								Math.DivRem(counter,M,out remainder);
								counter++;
								char mybit = chars[remainder];
								if(mybit == '1')
								{
									// Bit index 0 fills the lowest bit; for example, string bits
									// 1,0,1,0,0,0,0,0 make the byte 5.
									int temp = 1 << index;
									myByte |= (byte)temp;
								}
							}
							bw.Write(myByte);
						}
					}
					bw.Close();
				}
				else
				{
					Console.WriteLine("Error: No string on the first line!");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		/// <summary>
		/// Writes DramImage{rate}_{n}UMTS.bin: n*256*150 slots, each holding WORDS_PER_BASIC_FRAME
		/// words whose bytes all equal the word index, with 1, 2 or 4 bytes per word for the three
		/// rates. Any other Rate leaves wordPerSlot null, so the copy throws, which is caught and
		/// printed.
		/// </summary>
		public void GenDramImage(Rate r, int n)
		{
			try
			{				
				String filename = "DramImage" + r + "_" + n + "UMTS.bin";
				FileStream myfs = File.Create(filename);
				BinaryWriter bw = new BinaryWriter(myfs);
				byte[] wordPerSlot = null;
				int wordSize = 1;
				int wordsPerBasicFrame = FrameBuilder.FrameBuilder.WORDS_PER_BASIC_FRAME;

				if(r == Rate.FourX_flexCPRI_2_7Mbps)
				{
					wordSize = 1;
					wordPerSlot = new byte[wordsPerBasicFrame];
					for(int i = 0; i < wordsPerBasicFrame; i++)
					{
						wordPerSlot[i] = Convert.ToByte(i);
					}
				}					
				else if(r == Rate.EightX_3_072Mbps)
				{
					wordSize = 2;
					wordPerSlot = new byte[2*wordsPerBasicFrame];
					int counter = 0;
					for(int i = 0; i < wordsPerBasicFrame; i++)
					{
						wordPerSlot[counter++] = Convert.ToByte(i);
						wordPerSlot[counter++] = Convert.ToByte(i);
					}
				}
				else if(r == Rate.SixteenX_6_144Mbps)
				{
					wordSize = 4;
					wordPerSlot = new byte[4*wordsPerBasicFrame];
					int counter = 0;
					for(int i = 0; i < wordsPerBasicFrame; i++)
					{
						wordPerSlot[counter++] = Convert.ToByte(i);
						wordPerSlot[counter++] = Convert.ToByte(i);
						wordPerSlot[counter++] = Convert.ToByte(i);
						wordPerSlot[counter++] = Convert.ToByte(i);
					}							
				}
				// For example, n 2 at EightX_3_072Mbps gives 76,800 slots of
				// 2*WORDS_PER_BASIC_FRAME bytes each.
				int numSlots = n*256*150;
				byte[] image = new byte[wordSize*wordsPerBasicFrame*numSlots];

				int counter2 = 0;
				for(int i=0; i < numSlots; i++)
				{
					System.Array.Copy(wordPerSlot,0,image,counter2,wordPerSlot.Length);
					counter2+= wordPerSlot.Length;
				}
				
				bw.Write(image);
				bw.Close();
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		public void GenPrbs7BinWaveforms()
		{
			try
			{
				StreamReader x = File.OpenText("prbs7.txt");
				string line = x.ReadLine();
				x.Close();
				if(line != null)
				{
					Console.WriteLine(line.Length + " characters:" + line);
														
					// one I byte and one Q byte of data per slot
					int nBytesPerSlot = 2;
					int nSlotsPerCell = 256;
					int nCellsPerPhase = 150;
					int nUmtsPerFile = 127;
					int nUmts = 15;

					int totalBytesPerFile = nUmtsPerFile * nCellsPerPhase  * nSlotsPerCell * nBytesPerSlot;
					int totalBytes = nUmts*totalBytesPerFile;
					int numBits = totalBytes * 8;
					
					char[] chars = line.ToCharArray();
					
					int counter = 0;
					int M = chars.Length;
					
					BinaryWriter[] writers = new BinaryWriter[15];					
					// open 15 writers
					for(int i = 0 ; i < nUmts; i++)
					{
						String filename = "util\\downlink127umts_ac" + i + ".bin";
						FileStream myfs = File.Create(filename);
						writers[i] = new BinaryWriter(myfs);
					}

					byte firstByte = 0;
					while(counter != numBits)
					{						
						for(int i = 0 ; i < nUmts ; i++) // iterate through the number of umts
						{
							byte myByteI = 0;
							byte myByteQ = 0;
							for(int index = 0 ; index < 8; index++)
							{
								long remainder;
								Math.DivRem(counter,M,out remainder);
								counter++;
								char mybitI = chars[remainder];
								Math.DivRem(counter,M,out remainder);
								counter++;
								char mybitQ = chars[remainder];

								if(mybitI == '1')
								{
									int temp = 1 << index;
									myByteI |= (byte)temp;
								}

								if(mybitQ == '1')
								{
									int temp = 1 << index;
									myByteQ |= (byte)temp;
								}
							}
								
							// write once byte I and once byte Q
							writers[i].Write(firstByte);
							writers[i].Write(myByteI);
							writers[i].Write(firstByte);
							writers[i].Write(myByteQ);
						}
					}

					// close all writers
					for(int i = 0 ; i < nUmts; i++) 
					{	
						writers[i].Close();
					}
				}
				else
				{
					Console.WriteLine("Error: No string on the first line!");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		/// <summary>
		/// Reattaches the N5101A and reloads the settings, resends the start position only for
		/// packed framing, then resends both marker offsets; the offset tables are indexed by rate.
		/// </summary>
		private void OnLinkRateChanged(object sender, LinkRateEventArgs e)
		{      
			this.UpdateImagesForNewRate();
			if (this._uplinkController.FramePacking == FramePackingOption.Packed)
			{
				this._uplinkController.SendStartPosition();
			}
			this._markerController.SendMarker1Offset();
			this._markerController.SendMarker2Offset();
		}

        /// <summary>
        /// An SFP change only resends the marker offsets; unlike a rate change, it does not
        /// reattach the device or reload settings.
        /// </summary>
        private void OnSfpSelectionChanged(object sender, SfpSelectionChangedEventArgs e)
        {
            this._markerController.SendMarker1Offset();
            this._markerController.SendMarker2Offset();
        }
	}
}
