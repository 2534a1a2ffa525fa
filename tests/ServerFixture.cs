using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using CfmServer;
using CfmShared.Data;
using CfmShared.Environment;
using CfmShared.SharedSettings;

namespace CfmTests
{
    /// <summary>
    /// A CfmStorageServerManager started as Main starts it (Service context, StartHosting with the
    /// configured culture), hosting one location of the test's own: its own port on localhost and
    /// its own folder. The service locations file (under CommonApplicationData, /usr/share under
    /// Mono) holds that location only while the manager reads it, and is then put back. Clients are
    /// DuplexChannelFactory channels of the server's own contracts.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private static readonly object configurationLock = new object();

        static ServerFixture()
        {
            // Each server runs a USB monitor form on a thread of its own; Mono's X input method
            // support can crash when two UI threads create their input contexts at once.
            Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
        }

        private readonly CfmStorageServerManager manager;
        private readonly List<ICommunicationObject> channels = new List<ICommunicationObject>();

        public int Port { get; private set; }

        public string Folder { get; private set; }

        public ServerFixture() : this(27101, false, "", ECfmLocationType.LocalHardDrive)
        {
        }

        /// <summary>
        /// A network-share location's folder is not created: it connects when the folder appears.
        /// </summary>
        internal ServerFixture(int port, bool isReadonly, string logicalHeadboxImplementation, ECfmLocationType locationType)
        {
            Port = port;
            // With a backslash, as the default configuration writes its root path.
            Folder = Path.GetTempPath() + "CfmServerTest\\" + port + "_" + Guid.NewGuid().ToString("N");
            if (locationType != ECfmLocationType.NetworkShare)
                Directory.CreateDirectory(Folder);

            Version version = typeof(CommonLocalSettings).Assembly.GetName().Version;
            string file = Path.Combine(CfmPathEnvironment.ServiceConfigurationFilePath, "Locations", "Service",
                string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build), "locations.config");
            lock (configurationLock)
            {
                byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, string.Format(
                        "<LocationsConfiguration schemaVersion=\"{0}.{1}.{2}\"><Locations>" +
                        "<Location isReadonly=\"{3}\" isActive=\"True\" isHosted=\"True\" isRemovable=\"False\" name=\"test\" address=\"\" port=\"{4}\" " +
                        "rootPath=\"{5}\" description=\"Test location\" clientDescription=\"Test\" exposeMex=\"False\" isArchiveDestination=\"True\" " +
                        "locationType=\"{7}\" allowStudiesOverride=\"False\" cuotaCautionThresholdMegabytes=\"4096\" " +
                        "cuotaWarningThresholdMegabytes=\"1024\" logicalHeadboxImplementation=\"{6}\" /></Locations></LocationsConfiguration>",
                        version.Major, version.Minor, version.Build, isReadonly, port, Folder, logicalHeadboxImplementation, locationType));
                    manager = new CfmStorageServerManager(ECfmApplicationContext.Service);
                }
                finally
                {
                    if (before != null)
                        File.WriteAllBytes(file, before);
                    else
                        File.Delete(file);
                }
                // Started one at a time: two servers starting at once in one process could leave
                // one USB monitor form without its window under Mono.
                Start(port);
            }
        }

        private void Start(int port)
        {
            manager.StartHosting(CfmCultureEnvironment.GetUICulture());
            WaitUntil(() =>
            {
                try
                {
                    using (new TcpClient("localhost", port)) return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
            // The USB monitor's window too, so that no two servers create their forms at once.
            WaitUntil(() =>
            {
                object usbMonitor = Field(manager, "usbDriveMonitor");
                Control form = Field(usbMonitor, "usbDriveMonitor") as Control;
                return form != null && form.IsHandleCreated;
            });
        }

        /// <summary>
        /// The hosted service object. Mono's WCF client cannot read a SOAP 1.2 fault over the
        /// binary encoding (it times out instead), so the declared faults are checked on it directly.
        /// </summary>
        internal CfmLocation Location
        {
            get
            {
                System.Collections.IList hosted = (System.Collections.IList)Field(manager, "hostedLocations");
                return (CfmLocation)hosted[0].GetType().GetField("Location").GetValue(hosted[0]);
            }
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// A client channel of one contract (ICfmLocation or ICfmStudy), its callbacks going to the
        /// given object. The fixture closes it (aborts it if it faulted) at the end.
        /// </summary>
        internal T Connect<T>(object callback, TimeSpan? sendTimeout = null)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None, true);
            binding.SendTimeout = sendTimeout ?? binding.SendTimeout;
            binding.MaxReceivedMessageSize = 10485760;
            binding.ReaderQuotas.MaxArrayLength = 1048576;
            DuplexChannelFactory<T> factory = new DuplexChannelFactory<T>(new InstanceContext(callback), binding,
                new EndpointAddress(string.Format("net.tcp://localhost:{0}/CfmStorageServer/{1}", Port, typeof(T).Name)));
            T channel = factory.CreateChannel();
            lock (channels)
            {
                channels.Add((ICommunicationObject)channel);
                channels.Add(factory);
            }
            return channel;
        }

        public static void WaitUntil(Func<bool> condition, int timeoutMilliseconds = 20000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("The condition was not met in time");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Closes the clients connected so far (aborts the faulted ones). Mono's service host takes
        /// a few sessions at a time only, so a test class calls this after each test.
        /// </summary>
        public void CloseClients()
        {
            lock (channels)
            {
                foreach (ICommunicationObject channel in channels)
                {
                    try
                    {
                        if (channel.State == CommunicationState.Opened)
                            channel.Close(TimeSpan.FromSeconds(2));
                        else
                            channel.Abort();
                    }
                    catch (Exception)
                    {
                        channel.Abort();
                    }
                }
                channels.Clear();
            }
        }

        public void Dispose()
        {
            CloseClients();
            manager.StopHosting();
            manager.WaitForStop();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Both callback contracts, recording what arrives.
    /// </summary>
    internal class RecordingCallback : ICfmLocationCallback, ICfmStudyCallback
    {
        public readonly List<string> Received = new List<string>();
        public readonly List<object> Payloads = new List<object>();

        private IAsyncResult Record(string name, object payload, AsyncCallback callback, object state)
        {
            lock (Received)
            {
                Received.Add(name);
                Payloads.Add(payload);
            }
            CompletedResult result = new CompletedResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        public int Count(string name)
        {
            lock (Received) return Received.FindAll(n => n == name).Count;
        }

        public T Last<T>(string name) where T : class
        {
            lock (Received) return Payloads[Received.LastIndexOf(name)] as T;
        }

        public IAsyncResult BeginOnMediumStateChanged(ECfmLocationMediumState mediumState, AsyncCallback callback, object o) { return Record("MediumStateChanged", mediumState, callback, o); }
        public void EndOnMediumStateChanged(IAsyncResult iar) { }
        public IAsyncResult BeginOnLocationInfoChanged(CfmLocationInfo locationInfo, AsyncCallback callback, object o) { return Record("LocationInfoChanged", locationInfo, callback, o); }
        public void EndOnLocationInfoChanged(IAsyncResult iar) { }
        public IAsyncResult BeginOnStudiesListChanged(CfmStudyInfo[] studiesList, AsyncCallback callback, object o) { return Record("StudiesListChanged", studiesList, callback, o); }
        public void EndOnStudiesListChanged(IAsyncResult iar) { }

        public IAsyncResult BeginOnStudyInfoChanged(CfmStudyInfo updatedStudyInfo, AsyncCallback callback, object state) { return Record("StudyInfoChanged", updatedStudyInfo, callback, state); }
        public void EndOnStudyInfoChanged(IAsyncResult iAsyncResult) { }
        public IAsyncResult BeginOnDataFrameWritten(CfmDataFrame dataFrame, AsyncCallback callback, object state) { return Record("DataFrameWritten", dataFrame, callback, state); }
        public void EndOnDataFrameWritten(IAsyncResult iAsyncResult) { }
        public IAsyncResult BeginOnDiscreteStreamElementCreated(CfmDataFrame dataFrame, AsyncCallback callback, object state) { return Record("DiscreteStreamElementCreated", dataFrame, callback, state); }
        public void EndOnDiscreteStreamElementCreated(IAsyncResult iAsyncResult) { }
        public IAsyncResult BeginOnDiscreteStreamElementChanged(CfmDataFrame dataFrame, AsyncCallback callback, object state) { return Record("DiscreteStreamElementChanged", dataFrame, callback, state); }
        public void EndOnDiscreteStreamElementChanged(IAsyncResult iAsyncResult) { }
        public IAsyncResult BeginOnDiscreteStreamElementDeleted(CfmDataFrame dataFrame, AsyncCallback callback, object state) { return Record("DiscreteStreamElementDeleted", dataFrame, callback, state); }
        public void EndOnDiscreteStreamElementDeleted(IAsyncResult iAsyncResult) { }
        public IAsyncResult BeginOnAlertChanged(CfmAlertItem alertItem, AsyncCallback callback, object state) { return Record("AlertChanged", alertItem, callback, state); }
        public void EndOnAlertChanged(IAsyncResult iAsyncResult) { }
        public IAsyncResult BeginOnBuffersCommited(string[] commitedForStreams, AsyncCallback callback, object state) { return Record("BuffersCommited", commitedForStreams, callback, state); }
        public void EndOnBuffersCommited(IAsyncResult iAsyncResult) { }
        public IAsyncResult BeginOnNumberOfExternalConnectionsChanged(int newNumber, AsyncCallback callback, object state) { return Record("NumberOfExternalConnectionsChanged", newNumber, callback, state); }
        public void EndOnNumberOfExternalConnectionsChanged(IAsyncResult iAsyncResult) { }
        public IAsyncResult BeginOnSamplingStarted(byte savedConfigurationId, string dataPathConfiguration, AsyncCallback callback, object state) { return Record("SamplingStarted", dataPathConfiguration, callback, state); }
        public void EndOnSamplingStarted(IAsyncResult iar) { }
        public IAsyncResult BeginOnUnexpectedStopSampling(byte savedConfigurationId, string dataPathConfiguration, AsyncCallback callback, object state) { return Record("UnexpectedStopSampling", dataPathConfiguration, callback, state); }
        public void EndOnUnexpectedStopSampling(IAsyncResult iar) { }
        public IAsyncResult BeginOnSamplingStopped(AsyncCallback callback, object state) { return Record("SamplingStopped", null, callback, state); }
        public void EndOnSamplingStopped(IAsyncResult iar) { }
        public IAsyncResult BeginOnFirmwareUploadEvent(int totalsize, int readbytes, bool okstatus, bool finished, AsyncCallback callback, object state) { return Record("FirmwareUploadEvent", new[] { totalsize, readbytes }, callback, state); }
        public void EndOnFirmwareUploadEvent(IAsyncResult iar) { }
        public IAsyncResult BeginOnHeadboxCheckEvent(bool okstatus, bool finished, AsyncCallback callback, object state) { return Record("HeadboxCheckEvent", new[] { okstatus, finished }, callback, state); }
        public void EndOnHeadboxCheckEvent(IAsyncResult iar) { }

        private class CompletedResult : IAsyncResult
        {
            public CompletedResult(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
