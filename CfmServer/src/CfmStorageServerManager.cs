/*
 * Hosts each active, hosted storage location as a WCF service on its own background thread, and
 * keeps removable USB drives bound to USB-type locations. StartHosting launches the hosting
 * thread. That thread builds and opens one service host per configured location, starts the USB
 * monitor and one pinger per network-share location, then blocks until StopHosting signals the
 * shared stop event. The USB monitor's drive-list handler and the hosting thread both work on
 * hostedLocations under a lock on that list. Calls are expected in the order StartHosting,
 * StopHosting, WaitForStop, and pingers and hosts are shut down on the hosting thread itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

using ZalrorioWinApiHelpers;
using NLog;

using CfmServer.Storage;
using CfmShared;
using CfmShared.Environment;
using CfmShared.LocationConfiguration;
using CfmShared.SharedSettings;

namespace CfmServer
{
    public class CfmStorageServerManager
    {
        #region Class members

        private static readonly NLog.Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// When true, ConnectNewDrives creates a regular USB location's root folder on a newly
        /// bound drive if that folder is missing.
        /// </summary>
        private static bool AutoCreateImportExportUSBFolder = true;

        /// <summary>
        /// Locations configuration loaded in the constructor; StartHosting passes it to the hosting
        /// thread as its start parameter.
        /// </summary>
        private ICfmLocationsConfiguration configSection;

        /// <summary>
        /// Raises UsbDriveListChanged with the current list of USB drives; the hosting thread
        /// starts it only after the open phase has finished.
        /// </summary>
        private CfmUsbMonitor usbDriveMonitor = new CfmUsbMonitor();

        /// <summary>
        /// Only hosts that opened successfully are added. The list is also the lock object shared
        /// by the hosting thread and the drive-change handler.
        /// </summary>
        private List<HostingSet> hostedLocations = new List<HostingSet>();

        /// <summary>
        /// One pinger per hosted network-share location, created and stopped on the hosting thread
        /// while holding the hostedLocations lock.
        /// </summary>
        private List<CfmDrivePinger> networkSharePingers = new List<CfmDrivePinger>();

        private Thread hostingThread = null;

        // event that will be set in order to stop hosting threads
        private ManualResetEvent hostingStopEvent = new ManualResetEvent(false);

        /// <summary>
        /// Read once when the type is initialised; during shutdown each host gets this many seconds
        /// to close (setting default 15).
        /// </summary>
        private static readonly int CommunicationObjectShutdownTimeoutSec =
            Properties.Settings.Default.CommunicationObjectShutdownTimeoutSec;

        /// <summary>
        /// How many seconds WaitForStop waits for the hosting thread to end before aborting it
        /// (setting default 30).
        /// </summary>
        private static readonly int AbortHostingThreadOnShutdownAfterSec =
            Properties.Settings.Default.AbortHostingThreadOnShutdownAfterSec;

        #endregion

        #region Construction, initialization and deinitialization

        public CfmStorageServerManager(ECfmApplicationContext context)
        {
            // The application context decides which locations configuration is loaded.
            configSection = CommonLocalSettings.InstantiateLocationsConfiguration(context);

            // Subscribed before any watching starts, so no drive-list change is missed once the
            // hosting thread calls StartWatching.
            this.usbDriveMonitor.UsbDriveListChanged += new System.EventHandler<CfmEventArgsUsbDriveList>(this.usbDriveMonitor_UsbDriveListChanged);
        }

        void usbDriveMonitor_UsbDriveListChanged(object sender, CfmEventArgsUsbDriveList e)
        {
            // Disconnect runs before connect, so a location freed by a removed drive can take a
            // newly inserted drive in the same notification. The lock keeps this from interleaving
            // with the hosting thread adding or shutting down hosts.
            lock (this.hostedLocations)
            {
                this.DisconnectRemovedDrives(e.UsbDriveList);
                this.ConnectNewDrives(e.UsbDriveList);
            }
        }

        /// <summary>
        /// Binds drives that no location uses yet, in three passes over the new drive list. Pass
        /// one marks drives already bound. Pass two gives each remaining drive to the first unbound
        /// archive USB location whose root folder already exists on it. Pass three gives each drive
        /// still unbound to the first free regular USB location. Example: E:\ and F:\ arrive and
        /// only F:\ holds the archive root, so F:\ goes to the archive location in pass two and E:\
        /// to a regular location in pass three. A drive with no free location stays unbound.
        /// </summary>
        private void ConnectNewDrives(DriveInfo[] driveInfo)
        {
            // One flag per drive in the new list; it becomes true once the drive is bound to some
            // location.
            bool[] newDriveProcessed = new bool[driveInfo.Length];
            for (int i = 0; i < driveInfo.Length; i++)
            {
                foreach (HostingSet hostingInfo in this.hostedLocations)
                {
                    // Drives are matched by Name, such as E:\, so a drive that is already bound is
                    // recognised across notifications.
                    if ((hostingInfo.ConnectedDriveInfo != null) && (hostingInfo.ConnectedDriveInfo.Name == driveInfo[i].Name))
                    {
                        newDriveProcessed[i] = true;
                        break;
                    }
                }
            }
            for (int i = 0; i < newDriveProcessed.Length; i++)
            {
                if (!newDriveProcessed[i])
                {
                    foreach (HostingSet hostingInfo in this.hostedLocations)
                    {
                        if ((hostingInfo.ConnectedDriveInfo == null) &&
                            (hostingInfo.LocationConfiguration.LocationType == ECfmLocationType.USB) &&
                            (hostingInfo.LocationConfiguration.IsArchiveDestination))
                        {
                            string fullPath = Path.Combine(driveInfo[i].Name, hostingInfo.LocationConfiguration.RootPath);
                            // An archive location is bound only to a drive that already holds its
                            // root folder; that folder is never created here.
                            if (Directory.Exists(fullPath))
                            {
                                hostingInfo.ConnectedDriveInfo = driveInfo[i];
                                hostingInfo.Location.ConnectToMedium(hostingInfo.LocationConfiguration, hostingInfo.ConnectedDriveInfo.Name);

                                log.Trace("Transient archive location {0} has been connected to drive {1}", hostingInfo.LocationConfiguration.Name, hostingInfo.ConnectedDriveInfo.Name);

                                newDriveProcessed[i] = true;

                                // Stop at the first matching location so one drive serves at most
                                // one location, then move on to the next drive.
                                break;
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < newDriveProcessed.Length; i++)
            {
                if (!newDriveProcessed[i])
                {
                    foreach (HostingSet hostingInfo in this.hostedLocations)
                    {
                        if ((hostingInfo.ConnectedDriveInfo == null) &&
                            (hostingInfo.LocationConfiguration.LocationType == ECfmLocationType.USB) &&
                            !(hostingInfo.LocationConfiguration.IsArchiveDestination))
                        {
                            // The drive is bound before the folder step, so a regular location is
                            // connected even if creating its folder fails.
                            hostingInfo.ConnectedDriveInfo = driveInfo[i];
                            try
                            {
                                if (AutoCreateImportExportUSBFolder)
                                {
                                    string fullPath = Path.Combine(hostingInfo.ConnectedDriveInfo.Name, hostingInfo.LocationConfiguration.RootPath);
                                    if (!Directory.Exists(fullPath))
                                    {
                                        Directory.CreateDirectory(fullPath);
                                        log.Trace("Auto-created transient location {0} on drive {1}", hostingInfo.LocationConfiguration.Name, fullPath);
                                    }
                                }
                            }
                            catch
                            {
                                // A failure is only traced; the location is still connected to the
                                // drive below.
                                log.Trace("Exception thrown during auto-create on transient location {0}, drive {1}", hostingInfo.LocationConfiguration.Name, hostingInfo.ConnectedDriveInfo.Name);
                            }
                            hostingInfo.Location.ConnectToMedium(hostingInfo.LocationConfiguration, hostingInfo.ConnectedDriveInfo.Name);

                            log.Trace("Transient regular location {0} has been connected to drive {1}", hostingInfo.LocationConfiguration.Name, hostingInfo.ConnectedDriveInfo.Name);

                            newDriveProcessed[i] = true;

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unbinds every location whose drive Name is missing from the new list; an empty list
        /// unbinds them all. Each such location is told to disconnect, with its configured
        /// description and read-only flag.
        /// </summary>
        private void DisconnectRemovedDrives(DriveInfo[] driveInfo)
        {
            for (int j = 0; j < this.hostedLocations.Count; j++)
            {
                if (this.hostedLocations[j].ConnectedDriveInfo != null)
                {
                    bool driveIsPresent = false;
                    foreach (DriveInfo d in driveInfo)
                    {
                        if (this.hostedLocations[j].ConnectedDriveInfo.Name == d.Name)
                        {
                            driveIsPresent = true;
                            break;
                        }
                    }
                    if (!driveIsPresent)
                    {
                        log.Trace("Disconnect transient location {0} from removed drive {1}", this.hostedLocations[j].LocationConfiguration.Name, this.hostedLocations[j].ConnectedDriveInfo.Name);

                        // Cleared first, so the location counts as free again when
                        // ConnectNewDrives runs next in the same handler.
                        this.hostedLocations[j].ConnectedDriveInfo = null;
                        this.hostedLocations[j].Location.DisconnectFromMedium(this.hostedLocations[j].LocationConfiguration.Description, this.hostedLocations[j].LocationConfiguration.IsReadonly);
                    }
                }
            }
        }

        #endregion

        #region Control methods

        /// <summary>
        /// WaitForStop relies on the thread created here, so this must run first.
        /// </summary>
        public void StartHosting(CultureInfo cultureInfo)
        {
            // as a first step, start a thread which will handle the hosting of locations
            // since a location's QMA could be stopply working we do not want to block the main thread

            hostingThread = new Thread(HostingThreadEntry);
            // The culture is set on the hosting thread because StartLocationHosting runs there and
            // passes that thread's CurrentCulture to each CfmLocation.
            hostingThread.CurrentCulture = cultureInfo;
            hostingThread.CurrentUICulture = cultureInfo;
            // Reset before starting, so an event left set by an earlier StopHosting does not end
            // the new thread at once.
            hostingStopEvent.Reset();
            // The configuration is the thread parameter and is cast back in HostingThreadEntry.
            hostingThread.Start(this.configSection);
        }

        /// <summary>
        /// Only signals and returns without waiting; call WaitForStop afterwards to wait for the
        /// USB monitor and the hosting thread.
        /// </summary>
        public void StopHosting()
        {
            // stop location watchers
            usbDriveMonitor.StopWatching();

            // stop the hosting thread
            hostingStopEvent.Set();
        }

        /// <summary>
        /// Requires StartHosting to have run. If the hosting thread has not ended within
        /// AbortHostingThreadOnShutdownAfterSec seconds, it is aborted.
        /// </summary>
        public void WaitForStop()
        {
            // wait for the watcher thread to stop
            usbDriveMonitor.WaitForStop();

            // wait for the hosting thread to stop
            bool hostingStopped = hostingThread.Join(TimeSpan.FromSeconds(AbortHostingThreadOnShutdownAfterSec));

            // if the thread didn't stop normally kill it
            if (!hostingStopped)
            {
                LogManager.GetCurrentClassLogger().Error("Terminating location hosting thread");
                hostingThread.Abort();
            }
        }

        /// <summary>
        /// Runs on the hosting thread for its whole life: open phase, wait for stop, then shutdown
        /// phase. Hosts are opened and closed on this same thread.
        /// </summary>
        private void HostingThreadEntry(object hostingParameters)
        {
            // Note: this code does not take into account thread synchronization for accessing appSettings section in the configuration
            // since this must be implemented in separate way
            LogManager.GetCurrentClassLogger().Debug("@@@@@@@@@@@@@ Thread from {0} id {1} started", "CfmStorageServerManager, HostingThreadEntry", WinApi.GetCurrentThreadId());

            ICfmLocationsConfiguration locationsConfiguration = (ICfmLocationsConfiguration)hostingParameters;

            HostingSet hostingSet;
            CfmDrivePinger pinger;
            // start configure and start locations that are statically defined in configuration
            // as a storage server: OFFLINE and STREAMING locations

            foreach (ICfmLocationConfigurationElement locationConfigElement in locationsConfiguration.Locations)
            {
                // Only locations flagged both hosted and active get a service host; all others are
                // skipped.
                if (locationConfigElement.IsHosted && locationConfigElement.IsActive)
                {
                    hostingSet = this.StartLocationHosting(locationConfigElement);
                    // Checked after each host is built but before it is opened. If stop was
                    // signalled, the loop ends and the host just built is neither opened nor
                    // added, so the shutdown phase only sees opened hosts.
                    if (this.hostingStopEvent.WaitOne(0))
                        break;

                    if (hostingSet != null)
                    {
                        lock (this.hostedLocations)
                        {
                            try
                            {
                                // Added only after Open succeeds, so shutdown and drive binding
                                // never touch a host that failed to open.
                                hostingSet.Host.Open();
                                this.hostedLocations.Add(hostingSet);
                            }
                            catch (Exception ex)
                            {
                                log.Error("Failed to open host for location <<{0}>>. <<{1}>>", locationConfigElement.Name, ex.Message);
                                // On failure the location is notified as in normal shutdown, the
                                // host is aborted rather than closed, and the set is dropped.
                                hostingSet.Location.OnBeforeHostingStopped();
                                hostingSet.Host.Abort();
                            }
                        }
                    }
                }
            }

            // USB watching and pinging start only if no stop arrived during the open phase;
            // otherwise the wait below returns at once and shutdown follows.
            if (!this.hostingStopEvent.WaitOne(0))
            {
                // Started only after all hosts are in hostedLocations, so the first drive-list
                // notification can bind drives to every USB location.
                this.usbDriveMonitor.StartWatching();
                
                lock (this.hostedLocations)
                {
                    foreach (HostingSet hostSet in this.hostedLocations)
                    {
                        // Only network-share locations get a pinger, built from the location and
                        // its configuration.
                        if (hostSet.LocationConfiguration.LocationType == ECfmLocationType.NetworkShare)
                        {
                            pinger = new CfmDrivePinger(hostSet.Location, hostSet.LocationConfiguration);
                            pinger.StartPinging();
                            
                            this.networkSharePingers.Add(pinger);
                        }
                    }
                }
            }
            
            // Blocks until StopHosting sets the event.
            hostingStopEvent.WaitOne();

            // Note: Shut down all hosts here in same thread to make sure all are properly stopped before persisting state configuration
            lock (this.hostedLocations)
            {
                // Pingers are stopped first, then each host is closed in turn.
                foreach (CfmDrivePinger networkSharePinger in this.networkSharePingers)
                {
                    networkSharePinger.StopPinging();
                }

                foreach (HostingSet set in this.hostedLocations)
                {
                    try
                    {
                        log.Debug("@@@@@@@@@@@@@ Trying to stop hosting location <<{0}>>, <<{1}>>", set.LocationConfiguration.ClientDescription, set.LocationConfiguration.Description);
                        // The location is notified before its host closes; Close waits up to
                        // CommunicationObjectShutdownTimeoutSec seconds.
                        set.Location.OnBeforeHostingStopped();
                        set.Host.Close(TimeSpan.FromSeconds(CommunicationObjectShutdownTimeoutSec));
                        log.Debug("@@@@@@@@@@@@@ Stopped hosting location <<{0}>>, <<{1}>>", set.LocationConfiguration.ClientDescription, set.LocationConfiguration.Description);
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged per host, so one failing host does not keep the rest
                        // from being closed.
                        log.Warn("Exception thrown during Storage host shutdown. <<{0}>>", ex.Message);
                    }
                }
            }

            LogManager.GetCurrentClassLogger().Debug("@@@@@@@@@@@@@ Thread from {0} id {1} finished", "CfmStorageServerManager, HostingThreadEntry", WinApi.GetCurrentThreadId());
        }

        /// <summary>
        /// Builds but does not open a service host for one location; the caller opens it. The host
        /// is built around the single CfmLocation instance passed to the ServiceHost constructor.
        /// </summary>
        private HostingSet StartLocationHosting(ICfmLocationConfigurationElement locationConfiguration)
        {
            ServiceHost locationHost = null;

            // create a location according to configured role
            // WCF allocates instances of these classes as it needs so we don't need to keep track of them ourselves
            CfmLocation cfmLocation = new CfmLocation(locationConfiguration, this.hostingStopEvent, Thread.CurrentThread.CurrentCulture);

            // create hosting based on given base address
            String tcpAddress = String.Format("net.tcp://localhost:{0}/CfmStorageServer/", locationConfiguration.Port);
            // The HTTP base uses the port just below the TCP one: with Port 8000 the TCP base uses
            // 8000 and the HTTP base 7999. The HTTP base address is added only when ExposeMex is
            // set.
            String httpAddress = String.Format("http://localhost:{0}/CfmStorageServer/", locationConfiguration.Port - 1);
            Uri[] baseAddresses = locationConfiguration.ExposeMex ? new Uri[] { new Uri(tcpAddress), new Uri(httpAddress) } : new Uri[] { new Uri(tcpAddress) };
            locationHost = new ServiceHost(cfmLocation, baseAddresses);

            if (locationConfiguration.ExposeMex)
            {
                // Create Service behavior for exposing/publishing schemas
                ServiceMetadataBehavior metadataBehavior = locationHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                // Reuses a metadata behavior already present on the description; otherwise a new
                // one is created.
                if (null == metadataBehavior)
                {
                    metadataBehavior = new ServiceMetadataBehavior();
                }

                // Configure behavior to publish both Metadata and serviceDescription to GET requests
                metadataBehavior.HttpGetEnabled = true;

                // Register the behavior with the service
                locationHost.Description.Behaviors.Add(metadataBehavior);

                // Register the endpoint with the service
                // The endpoint does not use any security as we want to open some public features such as schema retrieval
                // in a future versions it is advised to use transport layer security such as using https protocol in conjunction with client certificates
                // WCF also supports message layer security which is extremely configurable and can be easily deployed at user/organizational level

                locationHost.AddServiceEndpoint(ServiceMetadataBehavior.MexContractName, MetadataExchangeBindings.CreateMexHttpBinding(), "mex");
            }

            // expose ICfmLocation interface
            // bind it with TCP binding
            NetTcpBinding tcpBinding = new NetTcpBinding(SecurityMode.None, true);
            // The constructor's second argument enables the reliable session. Its inactivity
            // timeout, the open timeout and the receive timeout are all set to the maximum, so
            // sessions are not dropped for idleness or slowness.
            if (tcpBinding.ReliableSession != null) tcpBinding.ReliableSession.InactivityTimeout = TimeSpan.MaxValue;
            tcpBinding.OpenTimeout = TimeSpan.MaxValue;
            tcpBinding.ReceiveTimeout = TimeSpan.MaxValue;
            // The buffer pool is 104857600 bytes, ten times the 10485760-byte limit used for both
            // message size and buffer size below; WCF requires those two to match for buffered
            // transfer.
            tcpBinding.MaxBufferPoolSize = 104857600;
            tcpBinding.MaxBufferSize = 10485760; // 10MB
            tcpBinding.MaxReceivedMessageSize = 10485760; // 10MB
            tcpBinding.ReaderQuotas.MaxArrayLength = 1048576; // 1MB
            tcpBinding.ReaderQuotas.MaxBytesPerRead = 1048576; // 1MB
            tcpBinding.ReaderQuotas.MaxNameTableCharCount = 1048576;

            // Both contracts share this binding and the TCP base address, at the relative
            // addresses ICfmLocation and ICfmStudy.
            locationHost.AddServiceEndpoint(typeof(ICfmLocation), tcpBinding, "ICfmLocation");
            locationHost.AddServiceEndpoint(typeof(ICfmStudy), tcpBinding, "ICfmStudy");

            // Raises MaxItemsInObjectGraph to 1048576 for GetStudies on every endpoint whose
            // contract defines it and has a data contract serializer behavior; other endpoints are
            // left unchanged.
            foreach (ServiceEndpoint se in locationHost.Description.Endpoints)
            {
                OperationDescription op = se.Contract.Operations.Find("GetStudies");
                if (op != null && op.Behaviors.Find<DataContractSerializerOperationBehavior>() != null)
                    op.Behaviors.Find<DataContractSerializerOperationBehavior>().MaxItemsInObjectGraph = 1048576;
            }

            // The drive info starts as null; only ConnectNewDrives sets it, and only for USB
            // locations.
            return new HostingSet(locationHost, cfmLocation, locationConfiguration);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Groups a location's host, its service instance and its configuration; ConnectedDriveInfo
        /// is null while no drive is bound.
        /// </summary>
        private class HostingSet
        {
            public DriveInfo ConnectedDriveInfo { get; set; }
            public readonly ServiceHost Host;
            public readonly CfmLocation Location;
            public readonly ICfmLocationConfigurationElement LocationConfiguration;

            public HostingSet(ServiceHost host, CfmLocation location, ICfmLocationConfigurationElement locationConfiguration)
            {
                this.Host = host;
                this.Location = location;
                this.LocationConfiguration = locationConfiguration;
            }
        }

        #endregion
    }
}
