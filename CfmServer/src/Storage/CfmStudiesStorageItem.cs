/*
 * Keeps the live server-side state of one study and fans out every change to the reader clients
 * registered for it. Sessions register access levels, from which the study's connection-state
 * flags are recomputed. Readers register callbacks with subscription flags. Incoming data frames
 * go through alert detection, discrete item storage, continuous stream writers and then reader
 * notifications. Each notification starts an asynchronous Begin call per reader. A reader whose
 * Begin or End call throws is dropped, but only during the cleanup step of a later notification.
 * Study header changes are persisted to disk and the header's version is bumped (restamped) after
 * sampling starts or stops and after discrete items change.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CfmShared.Data;
using CfmShared.SharedSettings;
using NLog;

namespace CfmServer.Storage
{
    /// <summary>
    /// The same session id keys both accessLevelsBySessionId and readerClientCallbacks, but the two
    /// are filled and emptied by separate calls, so a session can appear in one and not the other.
    /// </summary>
    internal class CfmStudiesStorageItem
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Root directory passed to every file system helper here: header persistence, discrete
        /// item paths and continuous stream writers. It is set only in the constructor.
        /// </summary>
        private string locationRootDirectory;

        /// <summary>
        /// Number stamped on the next data frame sent to readers. It starts at 0, is reset to 0 by
        /// SamplingStarted and advances by one per frame in NotifyOnDataFrameWritten.
        /// </summary>
        private uint cfmDataFrameSequenceNumber;

        /// <summary>
        /// Pairs a reader's callback proxy with the subscription flags it asked for. The private
        /// setters mean both values stay as given at construction.
        /// </summary>
        private class ReaderCallbackStore
        {
            public ReaderCallbackStore(ICfmStudyCallback studyCallback, ECfmStudyDataSubscriptionType subscriptionTypes)
            {
                StudyCallback = studyCallback;
                SubscriptionTypes = subscriptionTypes;
            }

            public ICfmStudyCallback StudyCallback { get; private set; }

            public ECfmStudyDataSubscriptionType SubscriptionTypes { get; private set; }
        }

        /// <summary>
        /// One entry per reader session. Entries leave through RemoveReaderCallback or
        /// CleanupFailedProxies. The Notify methods iterate it directly, so it must not be changed
        /// while one of those loops runs.
        /// </summary>
        private readonly Dictionary<string, ReaderCallbackStore> readerClientCallbacks = new Dictionary<string, ReaderCallbackStore>();

        /// <summary>
        /// Collects session ids whose End call failed inside an asynchronous completion, which can
        /// run on another thread. A ConcurrentQueue is used so those threads can enqueue while the
        /// notifying thread drains it in CleanupFailedProxies.
        /// </summary>
        private readonly ConcurrentQueue<string> failedAsyncCallbacks = new ConcurrentQueue<string>();

        /// <summary>
        /// One open writer per continuous stream id, created lazily by DoWriteDataFrame and closed
        /// and cleared together by DoCloseStreamWriters.
        /// </summary>
        private Dictionary<string, CfmStreamWriter> streamWriters = new Dictionary<string, CfmStreamWriter>();

        /// <summary>
        /// Access level per session. Duplicate session ids are rejected by Dictionary.Add in
        /// RegisterSessionAccessLevel.
        /// </summary>
        private readonly Dictionary<string, ECfmStudyAccessLevel> accessLevelsBySessionId = new Dictionary<string, ECfmStudyAccessLevel>();

        /// <summary>
        /// Alerts keyed by a string id. The operation-mode and signal-quality alerts are always
        /// present. The signal-quality thresholds and hysteresis are read from the user settings
        /// once, when the item is constructed.
        /// </summary>
        private readonly Dictionary<string, CfmAlertItem> alertsRegistry = new Dictionary<string, CfmAlertItem>
        {
            {"OperationMode", new CfmAlertItemOperationMode(ECfmAlertLevel.Information, ECfmOperationModeSubstage.Initialization)},
            {"SignalQuality", new CfmAlertItemSignalQuality(CommonUserSettings.ImpedanceCautionTreshold, CommonUserSettings.ImpedanceWarningThreshold, CommonUserSettings.ImpedanceAlertHysteresisInSeconds)},
        };

        /// <summary>
        /// Stores the root and study info, then adds the optional detector alerts. Each optional
        /// detector is registered only when both its global activation flag and its user enable
        /// flag are true. If either flag is false, that alert is absent for the life of this
        /// object, and GetAlerts will not return it.
        /// </summary>
        internal CfmStudiesStorageItem(string locationRootDirectory, CfmStudyInfo studyInfo)
        {
            this.locationRootDirectory = locationRootDirectory;

            StudyInfo = studyInfo;

            if (CommonGlobalSettings.ActivatedNSZDetector && CommonUserSettings.EnableNSZDetector)
            {
                alertsRegistry.Add("NewbornSeizure", new CfmAlertItemNewbornSeizure());
            }

            if (CommonGlobalSettings.ActivatedBPCDetector && CommonUserSettings.EnableBPCDetector)
            {
                alertsRegistry.Add("BpcTransition", new CfmAlertItemBpcTransition());
            }
        }

        internal Guid StudyGuid
        {
            get
            {
                return StudyInfo.Guid;
            }
        }

        internal CfmStudyInfo StudyInfo { get; private set; }

        /// <summary>
        /// This is the highest access level among the registered sessions, based on the enum's
        /// ordering. With no sessions it yields NoConnections.
        /// </summary>
        internal ECfmStudyAccessLevel CurrentAccessLevel
        {
            get
            {
                ECfmStudyAccessLevel maximumAccessLevel = ECfmStudyAccessLevel.NoConnections;
                foreach (ECfmStudyAccessLevel eAccessLevel in accessLevelsBySessionId.Values)
                {
                    if (eAccessLevel > maximumAccessLevel)
                    {
                        maximumAccessLevel = eAccessLevel;
                    }
                }

                return maximumAccessLevel;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a session id that is already registered. In that case the
        /// connection state is left unchanged. Otherwise the study's connection flags are
        /// recomputed from all sessions.
        /// </summary>
        internal void RegisterSessionAccessLevel(string sessionId, ECfmStudyAccessLevel eCfmStudyAccessLevel)
        {
            accessLevelsBySessionId.Add(sessionId, eCfmStudyAccessLevel);
            StudyInfo.StudyConnectionState = CalculateTransientConnectionState();
        }

        /// <summary>
        /// Removing an unknown session id is a no-op for the dictionary, but the connection state
        /// is still recomputed.
        /// </summary>
        internal void UnRegisterSessionAccessLevel(string sessionId)
        {
            accessLevelsBySessionId.Remove(sessionId);
            StudyInfo.StudyConnectionState = CalculateTransientConnectionState();
        }

        /// <summary>
        /// Combines one flag per distinct access level present. For example, sessions at Writer,
        /// Clinical and Clinical give WriterConnected | ReviewConnected, because OR-ing the same
        /// flag twice changes nothing.
        /// </summary>
        private ECfmTransientStudyConnectionState CalculateTransientConnectionState()
        {
            ECfmTransientStudyConnectionState connectionState = ECfmTransientStudyConnectionState.NoConnections;

            foreach (ECfmStudyAccessLevel accessLevel in accessLevelsBySessionId.Values)
            {
                // Access levels with no case here, such as NoConnections, add no flag. With no
                // sessions the result is None.
                switch (accessLevel)
                {
                    case ECfmStudyAccessLevel.Export:
                        connectionState |= ECfmTransientStudyConnectionState.ExportConnected;
                        break;
                    case ECfmStudyAccessLevel.Clinical:
                        connectionState |= ECfmTransientStudyConnectionState.ReviewConnected;
                        break;
                    case ECfmStudyAccessLevel.Writer:
                        connectionState |= ECfmTransientStudyConnectionState.WriterConnected;
                        break;
                    case ECfmStudyAccessLevel.Archiver:
                        connectionState |= ECfmTransientStudyConnectionState.ArchiverConnected;
                        break;
                }
            }

            return connectionState;
        }

        /// <summary>
        /// Replaces the held study info with a new one for the same study. A different Guid throws
        /// before anything is written.
        /// </summary>
        internal void UpdateStudyInfo(CfmStudyInfo studyInfo)
        {
            if (StudyInfo.Guid != studyInfo.Guid)
            {
                throw new ApplicationException("Attempt to update study information with data with a different GUID");
            }

            // The header returned by the persistence call becomes the held StudyInfo, and that
            // object is what readers receive. Readers are notified only after the write succeeds.
            // If PersistStudyHeader throws, nothing is sent and the old info is kept.
            StudyInfo = CfmFileSystemUtilities.PersistStudyHeader(locationRootDirectory, studyInfo, ECfmStudyPersistenceTarget.RegularStudy);

            NotifyOnStudyInfoChanged(StudyInfo);
        }

        /// <summary>
        /// A second registration for the same session is logged and ignored, so the first callback
        /// and its subscription flags stay in force.
        /// </summary>
        internal void AddReaderCallback(string sessionId, ICfmStudyCallback iCfmStudyCallback, ECfmStudyDataSubscriptionType subscriptionTypes)
        {
            if (readerClientCallbacks.ContainsKey(sessionId))
            {
                // This should not happen. We ignore the case and just return without adding the new callback.
                log.Warn("Callbacks list already contains a study callback for this session. Ignoring the call.");
                return;
            }

            // Notify others about the new connection
            NotifyOnNumberOfExternalConnectionsChanged(readerClientCallbacks.Count);

            // The reader is added after the connection-count notification, so it is not among the
            // readers that receive that call.
            readerClientCallbacks.Add(sessionId, new ReaderCallbackStore(iCfmStudyCallback, subscriptionTypes));
        }

        /// <summary>
        /// Removes the reader first, so the connection-count notification that follows goes only to
        /// the remaining readers.
        /// </summary>
        internal void RemoveReaderCallback(string sessionId)
        {
            if (readerClientCallbacks.ContainsKey(sessionId))
            {
                readerClientCallbacks.Remove(sessionId);
                NotifyOnNumberOfExternalConnectionsChanged(readerClientCallbacks.Count - 1);
            }
            else
            {
                // This should not happen. We ignore the case and just return.
                log.Warn("Study callbacks dictionary doesn't contain a callback for the session. Ignoring the call.");
            }
        }

        /// <summary>
        /// This method shows the pattern used by every Notify method here. Begin is called on each
        /// reader with this method's completion handler and the reader's dictionary entry as async
        /// state. Readers whose Begin throws are collected and removed after the loop. This
        /// notification goes to all readers regardless of subscription.
        /// </summary>
        private void NotifyOnNumberOfExternalConnectionsChanged(int currentNumber)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    // The KeyValuePair is boxed as the async state, so the completion handler can
                    // recover both the session id to drop and the proxy on which to call End.
                    callbackStoreItem.Value.StudyCallback.BeginOnNumberOfExternalConnectionsChanged(currentNumber, NotifyOnNumberOfExternalConnectionsChangedAsyncCallback, callbackStoreItem);
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call OnNumberOfExternalConnectionsChanged  failed - removing. <<{0}>>", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            // Removal is deferred until after the foreach, because removing from a Dictionary
            // while enumerating it throws InvalidOperationException.
            CleanupFailedProxies(failedCalls);
        }

        /// <summary>
        /// Runs when the asynchronous call completes and finishes it with the matching End call. A
        /// failure here only queues the session id. Nothing touches the reader dictionary from this
        /// thread.
        /// </summary>
        private void NotifyOnNumberOfExternalConnectionsChangedAsyncCallback(IAsyncResult result)
        {
            // This cast relies on every Begin call in this class passing the reader's KeyValuePair
            // as its state.
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnNumberOfExternalConnectionsChanged(result);
            }
            catch (Exception ex)
            {
                // The reader is queued here and removed on the notifying thread by
                // CleanupFailedProxies, which skips readers that are already gone.
                log.Error("Async call OnNumberOfExternalConnectionsChanged  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Sends the given study info to all readers, with no subscription filter.
        /// </summary>
        private void NotifyOnStudyInfoChanged(CfmStudyInfo studyInfo)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    callbackStoreItem.Value.StudyCallback.BeginOnStudyInfoChanged(studyInfo, NotifyOnStudyInfoChangedAsyncCallback, callbackStoreItem);
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call OnStudyInfoChanged  failed - removing. <<{0}>>", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnStudyInfoChangedAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnStudyInfoChanged(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnStudyInfoChange  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Merges the ids queued by asynchronous completions with those from the current loop, then
        /// drops each reader once. A reader whose End failed therefore stays registered, and keeps
        /// getting Begin calls, until some later notification reaches this cleanup step.
        /// </summary>
        private void CleanupFailedProxies(List<string> failedCalls)
        {
            string failedAsyncCall;
            // Drains everything queued so far. Ids enqueued by completions that finish after this
            // loop wait for the next cleanup.
            while (failedAsyncCallbacks.TryDequeue(out failedAsyncCall))
            {
                failedCalls.Add(failedAsyncCall);
            }

            foreach (string failedCall in failedCalls)
            {
                // The key may already be gone: the reader unregistered, or failed more than once.
                if (readerClientCallbacks.ContainsKey(failedCall))
                {
                    readerClientCallbacks.Remove(failedCall);
                }
            }
        }

        /// <summary>
        /// Stamps the frame with the current sequence number before sending it. The same frame
        /// object goes to every StreamingData reader, and the number advances even when no reader
        /// is registered.
        /// </summary>
        private void NotifyOnDataFrameWritten(CfmDataFrame frameToWrite)
        {
            List<string> failedCalls = new List<string>();

            /*
             * An ordinal number is inserted into the data blocks. A uint is perfectly enough,
             * wrapping around is unlikely. Should it happen, it is alright to use a non-ordinal wrap around
             * value in this identifier, so there is no further check for the case.
             */
            frameToWrite.SequenceNumber = cfmDataFrameSequenceNumber;
            // Frames are numbered 0, 1, 2 and so on from sampling start. After a frame stamped
            // uint.MaxValue, the next one gets 1, not 0, so 0 appears only as the first number
            // after SamplingStarted.
            if (cfmDataFrameSequenceNumber == uint.MaxValue)
            {
                log.Debug("data frame sequence number wrapped around");
                cfmDataFrameSequenceNumber = 1;
            }
            else
            {
                cfmDataFrameSequenceNumber++;
            }

            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    // Only readers whose subscription includes every bit of StreamingData receive
                    // frames. A reader subscribed only to other types still gets alert, study info
                    // and connection count notifications.
                    if ((callbackStoreItem.Value.SubscriptionTypes & ECfmStudyDataSubscriptionType.StreamingData) ==
                        ECfmStudyDataSubscriptionType.StreamingData)
                    {
                        callbackStoreItem.Value.StudyCallback.BeginOnDataFrameWritten(frameToWrite, NotifyOnDataFrameWrittenAsyncCallback, callbackStoreItem);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call OnDataFrameWritten  failed - removing. <<{0}>>", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnDataFrameWrittenAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnDataFrameWritten(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnDataFrameWritten  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Resets numbering, lets each alert react to the new configuration, restamps the header
        /// and only then tells streaming readers that sampling started. Readers therefore receive
        /// the changed alerts and the new study version before the start event.
        /// </summary>
        internal void SamplingStarted(byte savedConfigurationId, string configurationXml)
        {
            cfmDataFrameSequenceNumber = 0;

            foreach (CfmAlertItem alert in alertsRegistry.Values)
            {
                // OnSamplingStarted returns true when the alert changed. Only changed alerts are
                // sent, and each goes to all readers.
                if (alert.OnSamplingStarted(savedConfigurationId, configurationXml))
                {
                    NotifyOnAlertChanged(alert);
                }
            }

            // The study is restamped after the initial alert notifications, so all clients see the same state.
            RestampStudy();

            NotifyOnSamplingStarted(savedConfigurationId, configurationXml);
        }

        /// <summary>
        /// Only readers whose flags include all bits of StreamingData receive the start event.
        /// </summary>
        private void NotifyOnSamplingStarted(byte savedConfigurationId, string configurationXml)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    if ((callbackStoreItem.Value.SubscriptionTypes & ECfmStudyDataSubscriptionType.StreamingData) == ECfmStudyDataSubscriptionType.StreamingData)
                    {
                        callbackStoreItem.Value.StudyCallback.BeginOnSamplingStarted(savedConfigurationId, configurationXml, NotifyOnSamplingStartedAsyncCallback, callbackStoreItem);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call OnSamplingStarted failed - removing. <<{0}>>", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnSamplingStartedAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnSamplingStarted(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnSamplingDataStarted terminated. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Order matters here. Alerts are evaluated first, discrete items are stored (and
        /// restamped) next, continuous streams are written after that, and only then does the frame
        /// go out with its sequence number. Commit notices follow the frame, so a reader sees a
        /// frame before learning that the buffer holding it was committed.
        /// </summary>
        internal void WriteDataFrame(string sessionId, CfmDataFrame frameToWrite)
        {
            // Process the data streams here (for example, check for alert conditions, etc.)
            ProcessDataForAlerts(sessionId, frameToWrite);

            // Create study items we find here
            CreateDiscreteStreamItems(frameToWrite);

            // Save the pure data
            List<string> commitedStreams = DoWriteDataFrame(frameToWrite);

            // And notify clients
            NotifyOnDataFrameWritten(frameToWrite);
            // DoWriteDataFrame returns null when no writer committed, so no commit notice is sent
            // for most frames.
            if ((commitedStreams != null) && (commitedStreams.Count > 0))
            {
                NotifyOnBuffersCommited(commitedStreams.ToArray());
            }
        }

        /// <summary>
        /// Sends the ids of streams whose buffers were committed to disk, only to readers
        /// subscribed to WriterBufferCommited. The array may be empty when it comes from
        /// DoCloseStreamWriters.
        /// </summary>
        private void NotifyOnBuffersCommited(string[] commitedStreams)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    // Commit notifications go only to readers subscribed to WriterBufferCommited.
                    // StreamingData alone is not enough.
                    if ((callbackStoreItem.Value.SubscriptionTypes & ECfmStudyDataSubscriptionType.WriterBufferCommited) ==
                         ECfmStudyDataSubscriptionType.WriterBufferCommited)
                    {
                        callbackStoreItem.Value.StudyCallback.BeginOnBuffersCommited(commitedStreams, NotifyOnBuffersCommitedAsyncCallback, callbackStoreItem);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call OnBuffersCommited  failed - removing. <<{0}>>", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnBuffersCommitedAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnBuffersCommited(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnBuffersCommitedAsyncCallback  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Restamps the header, closes all writers (which sends a commit notice), lets alerts react
        /// to the stop, and finally tells streaming readers that sampling stopped.
        /// </summary>
        internal void SamplingStopped()
        {
            RestampStudy();

            CloseWritersAndSetAlertsOnStop();

            NotifyOnSamplingStopped();
        }

        private void NotifyOnSamplingStopped()
        {
            List<string> callsToRemove = new List<string>();
            foreach (var callback in readerClientCallbacks)
            {
                try
                {
                    if ((callback.Value.SubscriptionTypes & ECfmStudyDataSubscriptionType.StreamingData) ==
                        ECfmStudyDataSubscriptionType.StreamingData)
                    {
                        callback.Value.StudyCallback.BeginOnSamplingStopped(NotifyOnSamplingStoppedAsyncCallback, callback);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Attempt to Async call OnSamplingStopped  failed - removing. Exception message: \n\t {0}", e.Message);
                    callsToRemove.Add(callback.Key);
                }
            }

            CleanupFailedProxies(callsToRemove);
        }

        private void NotifyOnSamplingStoppedAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnSamplingStopped(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnSamplingStopped terminated. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// This function is responsible for processing data frames handling the study alerts as needed.
        /// </summary>
        /// <param name="sessionId">The session identifier of the client writing this data</param>
        /// <param name="frame">The data frame to be processed for the alerts.</param>
        private void ProcessDataForAlerts(string sessionId, CfmDataFrame frame)
        {
            foreach (CfmAlertItem alert in alertsRegistry.Values)
            {
                // ProcessDataFrame returns true when the alert's state changed because of this
                // frame. Only those alerts are sent to readers, one notification per changed
                // alert.
                if (alert.ProcessDataFrame(frame))
                {
                    NotifyOnAlertChanged(alert);
                }
            }
        }

        /// <summary>
        /// Returns a new array of the registered alert objects. The array is a snapshot of
        /// membership, but its elements are the same instances that later frames will update.
        /// </summary>
        internal CfmAlertItem[] GetAlerts()
        {
            CfmAlertItem[] alerts = new CfmAlertItem[alertsRegistry.Count];
            alertsRegistry.Values.CopyTo(alerts, 0);
            return alerts;
        }

        /// <summary>
        /// Sets every alert back to Information without notifying readers. Clients learn of the
        /// reset only through a later change or GetAlerts.
        /// </summary>
        internal void ClearAlerts()
        {
            foreach (CfmAlertItem alert in alertsRegistry.Values)
            {
                alert.AlertLevel = ECfmAlertLevel.Information;
            }
        }

        /// <summary>
        /// Inserts or replaces by AlertId, so a later SetAlert with the same id overwrites the
        /// earlier item. All readers are notified in both cases.
        /// </summary>
        internal void SetAlert(CfmAlertItem newAlertItem)
        {
            if (alertsRegistry.ContainsKey(newAlertItem.AlertId))
            {
                alertsRegistry[newAlertItem.AlertId] = newAlertItem;
            }
            else
            {
                alertsRegistry.Add(newAlertItem.AlertId, newAlertItem);
            }

            NotifyOnAlertChanged(newAlertItem);
        }

        /// <summary>
        /// Alert changes go to every reader, whatever its subscription flags.
        /// </summary>
        private void NotifyOnAlertChanged(CfmAlertItem alert)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    callbackStoreItem.Value.StudyCallback.BeginOnAlertChanged(alert, NotifyOnAlertChangedAsyncCallback, callbackStoreItem);
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call OnAlertChanged  failed - removing. Exception message: \n\t {0}", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnAlertChangedAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnAlertChanged(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnAlertChangedAsyncCallback  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Stores each storable discrete stream in the frame as its own file, and announces each
        /// item to all readers. The study is restamped once at the end, but only if at least one
        /// item was stored.
        /// </summary>
        internal void CreateDiscreteStreamItems(CfmDataFrame container)
        {
            bool createdDiscreteItems = false;

            foreach (CfmStream stream in container)
            {
                // Continuous storable streams are skipped here and handled by DoWriteDataFrame.
                // Non-storable streams are handled by neither.
                if (stream.Nature == ECfmStreamNature.Discrete && stream.IsStorable)
                {
                    createdDiscreteItems = true;

                    CfmStreamDiscrete discreteStream = (CfmStreamDiscrete)stream;
                    CfmDataFrame previousVersionOfItems;

                    // Remove the previous version of the item and merge its content into the new one.
                    bool deletedPreviousVersion = CfmFileSystemUtilities.DeletePreviousVersionOfDiscreteStreamItem(
                        locationRootDirectory, StudyInfo, discreteStream.StreamId, discreteStream.Guid, discreteStream.UpdatePolicy == ECfmStreamUpdatePolicy.Merge,
                        out previousVersionOfItems);

                    // Any earlier versions handed back are merged into the new item before it is
                    // written, so the file on disk holds the merged content.
                    if (previousVersionOfItems != null)
                    {
                        foreach (CfmStreamDiscrete previousVersion in previousVersionOfItems)
                        {
                            discreteStream.Merge(previousVersion);
                        }
                    }

                    // Write them as study items
                    string streamFullFileName = CfmFileSystemUtilities.GetStreamFilePathInRegularStudy(locationRootDirectory, StudyInfo, discreteStream.StreamId, discreteStream.StartTime, discreteStream.BufferInterval, discreteStream.Guid.ToString());

                    // Create the actual directory if it does not exists yet.
                    string pathToDirectory = Path.GetDirectoryName(streamFullFileName);
                    // The stream file's directory may not exist yet, for example for the first
                    // item of a stream, so it is created before the file is opened.
                    if (!Directory.Exists(pathToDirectory))
                    {
                        Directory.CreateDirectory(pathToDirectory);
                    }

                    // Writes the item uncompressed. The using block closes the file before any
                    // compression work is queued for it.
                    using (BinaryWriter writer = CfmStream.PrepareForSavingData(streamFullFileName, stream))
                    {
                        stream.WriteData(writer);
                    }

                    // Compression runs on a thread-pool thread after this method moves on, so the
                    // file can still be changing on disk when readers are notified.
                    if ((ECfmDataCompressionAlgorithm)stream.PreferedDataCompressionAlgorithm != ECfmDataCompressionAlgorithm.NoCompression)
                    {
                        // Start compression in separate thread
                        ThreadPool.QueueUserWorkItem(CfmStream.CompressStream, new CfmStream.CompressionParameters(streamFullFileName, (ECfmDataCompressionAlgorithm)stream.PreferedDataCompressionAlgorithm, stream.LowCompressionTreshold));
                    }

                    // Each item is sent in its own single-stream frame carrying the original frame
                    // time, not the whole incoming container.
                    CfmDataFrame itemContainer = new CfmDataFrame(container.FrameTime);
                    itemContainer.AddStreamBuffer(discreteStream);

                    // And notify all about the items found
                    if (deletedPreviousVersion)
                    {
                        // An item that replaced a previous version is reported as changed.
                        // Otherwise, it is reported as created.
                        NotifyOnDiscreteStreamElementChanged(itemContainer);
                    }
                    else
                    {
                        NotifyOnDiscreteStreamElementCreated(itemContainer, discreteStream.Guid);
                    }
                }
            }

            // Now restamp the study so any reader clients can see the new items.
            if (createdDiscreteItems)
            {
                // A failed restamp here is only logged, so the item files stay written and the
                // notifications already sent stand, while the header version is not bumped.
                try
                {
                    RestampStudy();
                }
                catch (Exception ex)
                {
                    log.Error("Couldn't restamp the study after adding a discrete stream item. The directory/file might be readonly. <<{0}>>", ex.Message);
                }
            }
        }

        private void NotifyOnDiscreteStreamElementCreated(CfmDataFrame frameToWrite, Guid elementGuid)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    callbackStoreItem.Value.StudyCallback.BeginOnDiscreteStreamElementCreated(frameToWrite, NotifyOnDiscreteStreamElementCreatedAsyncCallback, callbackStoreItem);
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call OnDiscreteStreamElementCreated  failed - removing. Exception message: \n\t {0}", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnDiscreteStreamElementCreatedAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnDiscreteStreamElementCreated(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnDiscreteStreamElementCreated  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Overwrites each storable discrete stream's file in place, with no merging, and sends a
        /// changed notification per stream. Unlike CreateDiscreteStreamItems, each of those
        /// notifications carries the whole incoming container.
        /// </summary>
        internal void UpdateDiscreteStreamItems(CfmDataFrame container)
        {
            bool modfiedDiscreteItems = false;
            foreach (CfmStream stream in container)
            {
                if (stream.Nature == ECfmStreamNature.Discrete && stream.IsStorable)
                {
                    modfiedDiscreteItems = true;
                    CfmStreamDiscrete discreteStream = (CfmStreamDiscrete)stream;

                    string streamFullFileName = CfmFileSystemUtilities.GetStreamFilePathInRegularStudy(locationRootDirectory, StudyInfo, discreteStream.StreamId, discreteStream.StartTime, discreteStream.BufferInterval, discreteStream.Guid.ToString());

                    // Create the actual directory if it does not exists yet
                    string pathToDirectory = Path.GetDirectoryName(streamFullFileName);
                    if (!Directory.Exists(pathToDirectory))
                    {
                        Directory.CreateDirectory(pathToDirectory);
                    }

                    // An existing file is deleted first, so the writer starts from an empty file
                    // rather than from the old content.
                    if (File.Exists(streamFullFileName))
                    {
                        File.Delete(streamFullFileName);
                    }

                    using (BinaryWriter writer = CfmStream.PrepareForSavingData(streamFullFileName, stream))
                    {
                        stream.WriteData(writer);
                    }

                    if ((ECfmDataCompressionAlgorithm)stream.PreferedDataCompressionAlgorithm != ECfmDataCompressionAlgorithm.NoCompression)
                    {
                        // Start compression in separate thread
                        ThreadPool.QueueUserWorkItem(CfmStream.CompressStream, new CfmStream.CompressionParameters(streamFullFileName, (ECfmDataCompressionAlgorithm)stream.PreferedDataCompressionAlgorithm, stream.LowCompressionTreshold));
                    }

                    // And notify all about the items found
                    NotifyOnDiscreteStreamElementChanged(container);
                }
            }

            // Now restamp the study so any reader clients can see the new items.
            if (modfiedDiscreteItems)
            {
                try
                {
                    RestampStudy();
                }
                catch (Exception ex)
                {
                    log.Error("Couldn't restamp the study after changing a discrete stream item. The directory/file might be readonly. <<{0}>>", ex.Message);
                }
            }
        }

        private void NotifyOnDiscreteStreamElementChanged(CfmDataFrame frameToWrite)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    callbackStoreItem.Value.StudyCallback.BeginOnDiscreteStreamElementChanged(frameToWrite, NotifyOnDiscreteStreamElementChangedAsyncCallback, callbackStoreItem);
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call OnDiscreteStreamElementChanged  failed - removing. Exception message: \n\t {0}", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnDiscreteStreamElementChangedAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnDiscreteStreamElementChanged(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnDiscreteStreamElementChangedAsyncCallback  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Deletes the file of each storable discrete stream in the container. A file that is
        /// already absent is not an error, and a deleted notification carrying the whole container
        /// is still sent for it.
        /// </summary>
        internal void DeleteDiscreteStreamItems(CfmDataFrame container)
        {
            bool deletedDiscreteItems = false;
            foreach (CfmStream stream in container)
            {
                if (stream.Nature == ECfmStreamNature.Discrete && stream.IsStorable)
                {
                    deletedDiscreteItems = true;

                    CfmStreamDiscrete discreteStream = (CfmStreamDiscrete)stream;

                    string streamFullFileName = CfmFileSystemUtilities.GetStreamFilePathInRegularStudy(locationRootDirectory, StudyInfo, discreteStream.StreamId, discreteStream.StartTime, discreteStream.BufferInterval, discreteStream.Guid.ToString());

                    // Create the actual directory if it does not exists yet
                    string pathToDirectory = Path.GetDirectoryName(streamFullFileName);
                    if (!Directory.Exists(pathToDirectory))
                    {
                        Directory.CreateDirectory(pathToDirectory);
                    }

                    if (File.Exists(streamFullFileName))
                    {
                        File.Delete(streamFullFileName);
                    }

                    // And notify all about the items found
                    NotifyOnDiscreteStreamElementDeleted(container);
                }
            }

            // Now restamp the study so any reader clients can see the new items.
            if (deletedDiscreteItems)
            {
                try
                {
                    RestampStudy();
                }
                catch (Exception ex)
                {
                    log.Error("Couldn't restamp the study after changing a discrete stream item. The directory/file might be readonly. <<{0}>>", ex.Message);
                }
            }
        }

        private void NotifyOnDiscreteStreamElementDeleted(CfmDataFrame frameToWrite)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    callbackStoreItem.Value.StudyCallback.BeginOnDiscreteStreamElementDeleted(frameToWrite, NotifyOnDiscreteStreamElementDeletedAsyncCallback, callbackStoreItem);
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call NotifyOnDiscreteStreamElementDeleted  failed - removing. Exception message: \n\t {0}", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnDiscreteStreamElementDeletedAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnDiscreteStreamElementDeleted(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnDiscreteStreamElementDeletedAsyncCallback  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Bumps the version on the held StudyInfo and pushes it through UpdateStudyInfo. That call
        /// persists it and notifies all readers. Exceptions from persistence propagate to the
        /// caller.
        /// </summary>
        internal void RestampStudy()
        {
            StudyInfo.IncrementVersion();
            UpdateStudyInfo(StudyInfo);
        }

        /// <summary>
        /// Counts registered readers. This can include readers whose asynchronous calls have failed
        /// but have not yet been cleaned up.
        /// </summary>
        internal int GetNumberOfClientCallbacks()
        {
            return readerClientCallbacks.Count;
        }

        /// <summary>
        /// Follows the same sequence as SamplingStopped, but ends with an unexpected-stop
        /// notification carrying the configuration id and data path.
        /// </summary>
        internal void SamplingStoppedUnexpectedly(string sessionId, byte savedConfigurationId, string dataPathConfiguration)
        {
            // For cleanliness we close the stream writers (althrough it is unlikely there is something left buffered)
            RestampStudy();

            CloseWritersAndSetAlertsOnStop();

            NotifyOnSamplingStoppedUnexpectedly(savedConfigurationId, dataPathConfiguration);
        }

        /// <summary>
        /// Shared by both stop paths. Writers are closed before the alerts react, so the commit
        /// notice reaches readers before any stop-related alert changes.
        /// </summary>
        private void CloseWritersAndSetAlertsOnStop()
        {
            DoCloseStreamWriters();

            foreach (CfmAlertItem alert in alertsRegistry.Values)
            {
                // OnSamplingStopped returns true when the alert changed, and only then are readers
                // notified.
                if (alert.OnSamplingStopped())
                {
                    NotifyOnAlertChanged(alert);
                }
            }
        }

        private void NotifyOnSamplingStoppedUnexpectedly(byte savedConfigurationId, string configurationXml)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    // Unexpected-stop notifications, like normal start and stop, go only to
                    // StreamingData subscribers.
                    if ((callbackStoreItem.Value.SubscriptionTypes & ECfmStudyDataSubscriptionType.StreamingData) ==
                        ECfmStudyDataSubscriptionType.StreamingData)
                    {
                        callbackStoreItem.Value.StudyCallback.BeginOnUnexpectedStopSampling(savedConfigurationId, configurationXml, NotifyOnSamplingStoppedUnexpectedlyAsyncCallback, callbackStoreItem);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call OnUnexpectedStopSampling  failed - removing. Exception message: \n\t {0}", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnSamplingStoppedUnexpectedlyAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnUnexpectedStopSampling(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnSamplingStoppedUnexpectedly terminated. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        // Closes all stream writers and notifies the clients about the commited streams.
        private void DoCloseStreamWriters()
        {
            // Each writer's stream id is reported as committed once the writer is closed.
            List<string> commitedStreams = new List<string>();
            foreach (CfmStreamWriter streamWriter in streamWriters.Values)
            {
                streamWriter.Close();
                commitedStreams.Add(streamWriter.StreamId);
            }

            // Clearing the dictionary means the next frame after a restart gets fresh writers from
            // DoWriteDataFrame.
            streamWriters.Clear();

            // The notice is sent even when no writers were open, in which case
            // WriterBufferCommited readers receive an empty array.
            NotifyOnBuffersCommited(commitedStreams.ToArray());
        }

        /// <summary>
        /// Writes each storable continuous stream to its own lazily created writer. It returns the
        /// ids of the streams whose writers reported a commit for this frame, or null if none did.
        /// </summary>
        private List<string> DoWriteDataFrame(CfmDataFrame frameToWrite)
        {
            List<string> commitedStreams = null;

            foreach (CfmStream stream in frameToWrite)
            {
                if (stream.IsStorable && stream.Nature != ECfmStreamNature.Discrete)
                {
                    CfmStreamWriter streamWriter;
                    // A writer is created once per stream id. Its compression settings come from
                    // the first frame that carried that stream, and later frames do not change
                    // them.
                    if (!streamWriters.TryGetValue(stream.StreamId, out streamWriter))
                    {
                        streamWriter = new CfmStreamWriter(locationRootDirectory, StudyInfo, stream.StreamId,
                            (ECfmDataCompressionAlgorithm)stream.PreferedDataCompressionAlgorithm, stream.LowCompressionTreshold);
                        streamWriters.Add(stream.StreamId, streamWriter);
                    }

                    // WriteStream returns true when this write committed a buffer. The list is
                    // created only on the first such stream, which is why the caller must handle
                    // null.
                    if (streamWriter.WriteStream(stream, frameToWrite.FrameTime))
                    {
                        if (commitedStreams == null)
                        {
                            commitedStreams = new List<string>();
                        }

                        commitedStreams.Add(stream.StreamId);
                    }
                }
            }

            return commitedStreams;
        }

        /// <summary>
        /// Firmware upload progress is forwarded unchanged, and only to StreamingData subscribers.
        /// </summary>
        internal void FirmwareUploadEvent(int totalsize, int readbytes, bool okstatus, bool finished)
        {
            NotifyOnFirmwareUploadEvent(totalsize, readbytes, okstatus, finished);
        }

        /// <summary>
        /// Headbox check results are forwarded unchanged, and only to StreamingData subscribers.
        /// </summary>
        internal void HeadboxCheckEvent(bool okstatus, bool finished)
        {
            NotifyOnHeadboxCheckEvent(okstatus, finished);
        }

        /// <summary>
        /// Firmware upload progress goes only to readers whose subscription includes all bits of
        /// StreamingData.
        /// </summary>
        private void NotifyOnFirmwareUploadEvent(int totalsize, int readbytes, bool okstatus, bool finished)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    if ((callbackStoreItem.Value.SubscriptionTypes & ECfmStudyDataSubscriptionType.StreamingData) ==
                        ECfmStudyDataSubscriptionType.StreamingData)
                    {
                        callbackStoreItem.Value.StudyCallback.BeginOnFirmwareUploadEvent(totalsize, readbytes, okstatus, finished, NotifyOnFirmwareUploadEventAsyncCallback, callbackStoreItem);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call NotifyOnFirmwareUploadEvent  failed - removing. <<{0}>>", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnFirmwareUploadEventAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnFirmwareUploadEvent(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnFirmwareUploadEventAsyncCallback  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }

        /// <summary>
        /// Headbox check results go only to readers whose subscription includes all bits of
        /// StreamingData.
        /// </summary>
        private void NotifyOnHeadboxCheckEvent(bool okstatus, bool finished)
        {
            List<string> failedCalls = new List<string>();
            foreach (var callbackStoreItem in readerClientCallbacks)
            {
                try
                {
                    if ((callbackStoreItem.Value.SubscriptionTypes & ECfmStudyDataSubscriptionType.StreamingData) ==
                        ECfmStudyDataSubscriptionType.StreamingData)
                    {
                        callbackStoreItem.Value.StudyCallback.BeginOnHeadboxCheckEvent(okstatus, finished, NotifyOnHeadboxCheckEventAsyncCallback, callbackStoreItem);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Attempt to Async call NotifyOnHeadboxCheckEvent  failed - removing. <<{0}>>", ex.Message);
                    failedCalls.Add(callbackStoreItem.Key);
                }
            }

            CleanupFailedProxies(failedCalls);
        }

        private void NotifyOnHeadboxCheckEventAsyncCallback(IAsyncResult result)
        {
            KeyValuePair<string, ReaderCallbackStore> asyncState = (KeyValuePair<string, ReaderCallbackStore>)result.AsyncState;
            ICfmStudyCallback callback = asyncState.Value.StudyCallback;

            try
            {
                callback.EndOnHeadboxCheckEvent(result);
            }
            catch (Exception ex)
            {
                log.Error("Async call OnFirmwareHeadboxCheckAsyncCallback  terminated - removing. <<{0}>>", ex.Message);
                failedAsyncCallbacks.Enqueue(asyncState.Key);
            }
        }
    }
}
