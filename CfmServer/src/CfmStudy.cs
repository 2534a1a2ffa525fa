/*
 * Serves the study sessions of a location. In each session a client creates, opens or copies one
 * study, reads its stream files back, edits discrete items and alerts, and drives the headbox that
 * records into it. Each session is a StudySession kept in studySessions by session id, under the
 * same syncRoot as the location's studies map. An explicit close, a channel close and a channel
 * fault all lead to EndStudySession. Headbox events arrive through ICfmStudyWriter carrying the
 * session id the headbox was opened with, and go to the study that session holds. Device calls are
 * made with the lock released.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CfmServer.Signal;
using CfmServer.Storage;
using CfmShared.Data;
using CfmShared.Exceptions;
using System.ServiceModel.Channels;

namespace CfmServer
{
  /// <summary>
  /// Each session is tied to one study, and notifications go back through ICfmStudyCallback.
  /// </summary>
  [ServiceContract(CallbackContract = typeof(ICfmStudyCallback), SessionMode = SessionMode.Required)]
  internal interface ICfmStudy
  {
    //Session initializing operations
    [OperationContract(IsInitiating = true, IsTerminating = false)]
    CfmStudyInfo CreateStudy(CfmStudyInfo studyInformation);

    /// <summary>
    /// Faults with access denied when the requested access cannot join the study's current
    /// connections.
    /// </summary>
    [OperationContract(IsInitiating = true, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionSuccessiveAccessDenied))]
    CfmStudyInfo OpenStudy(Guid studyToOpen, ECfmStudyDataSubscriptionType subscriptionTypes);

    /// <summary>
    /// Fails with the same fault when the requested access level cannot share the study.
    /// </summary>
    [OperationContract(IsInitiating = true, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionSuccessiveAccessDenied))]
    CfmStudyInfo OpenSourceStudy(Guid studyToOpen, ECfmStudyAccessLevel access);

    /// <summary>
    /// May fault if the destination study cannot be written, cannot overwrite an existing study, or
    /// cannot be deleted.
    /// </summary>
    [OperationContract(IsInitiating = true, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionErrorWritingFile))]
    [FaultContract(typeof(CfmExceptionCannotOverrideExistingStudy))]
    [FaultContract(typeof(CfmExceptionCannotDeleteStudy))]
    CfmStudyInfo CreateDestinationStudy(CfmStudyInfo original, ECfmStudyOrigin destinationOrigin, bool isAsIs, bool deidentify);

    //Session terminating operations
    [OperationContract(IsInitiating = false, IsTerminating = true, IsOneWay = true)]
    void CloseStudy();

    /// <summary>
    /// setArchivingFlag is passed to the server when the source study is closed.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = true, IsOneWay = true)]
    void CloseSourceStudy(bool setArchivingFlag);

    /// <summary>
    /// operationSucceeded reports to the server whether the work on the destination study
    /// succeeded.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = true, IsOneWay = true)]
    void CloseDestinationStudy(bool operationSucceeded);

    //Operation Contracts
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyInfo MarkSourceArchivingStarted(CfmStudyInfo destinationArchive);

    /// <summary>
    /// Counts the study's other client callbacks, not the caller's own.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    int GetNumberOfExternalConnections();

    /// <summary>
    /// Returned in UTC.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    DateTime GetServerTime();

    /// <summary>
    /// True when the location configuration names a headbox implementation.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    bool IsHeadboxConfigured();

    /// <summary>
    /// Can fault with access denied when the headbox is already held elsewhere.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionSuccessiveAccessDenied))]
    bool OpenHeadbox();

    /// <summary>
    /// This and the other headbox operations below fault unless OpenHeadbox succeeded earlier in
    /// this session.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    bool IsFirmwareUpdateRequired();

    /// <summary>
    /// Progress and the outcome arrive as OnFirmwareUploadEvent callbacks.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void UploadFirmware();

    /// <summary>
    /// The outcome arrives as OnHeadboxCheckEvent callbacks.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void HeadboxCheck();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void StartSampling(byte savedConfigurationId, string dataPathConfiguration);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void StopSampling();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void CloseHeadbox();

    /// <summary>
    /// For a destination session, returns the copy's info.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyInfo GetStudyInfo();

    /// <summary>
    /// Returns the study information as stored, and faults on read-only access or a read-only
    /// medium.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    CfmStudyInfo UpdateStudyInfo(CfmStudyInfo updatedInfo);

    /// <summary>
    /// A null or empty filter keeps every stream, and only files ending at or after startFromTime
    /// are listed.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyContent GetStudyContent(string[] streamFilter, DateTime startFromTime);

    /// <summary>
    /// Returns one frame per stream file whose interval overlaps the given one.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmDataFrame[] GetStudyDataForTimeFrame(string streamId, CfmTimeInterval streamTimeFrame);

    /// <summary>
    /// Only the file name of the given path is used.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmDataFrame GetStudyDataForFile(string streamId, CfmDataStreamFileInfo fileInfo);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionErrorReadingFile))]
    byte[] ReadFile(string streamId, CfmDataStreamFileInfo fileInfo);

    /// <summary>
    /// Accepted only in a session holding a destination study.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionErrorWritingFile))]
    void WriteFile(string streamId, CfmDataStreamFileInfo fileInfo, byte[] fileContent);

    /// <summary>
    /// True when the stream's directory exists in the session's study.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    bool StreamExists(string streamId);

    /// <summary>
    /// The create, update and delete calls for discrete items share the same faults for read-only
    /// access and read-only media.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    void CreateDiscreteStreamItems(CfmDataFrame container);

    /// <summary>
    /// Needs writer or clinical access and a regular study.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    void UpdateDiscreteStreamItems(CfmDataFrame container);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    void DeleteDiscreteStreamItems(CfmDataFrame container);

    /// <summary>
    /// This and the other alert operations need a session holding a regular study, at any access
    /// level.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmAlertItem[] GetAlerts();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void ClearAlerts();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void SetAlert(CfmAlertItem alert);
  }

  //Callback Contracts

  interface ICfmStudyCallback
  {
    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnStudyInfoChanged(CfmStudyInfo updatedStudyInfo, AsyncCallback callback, object state);

    /// <summary>
    /// Completed by the CfmCallbackChannel wrapper stored with the study's reader callbacks.
    /// </summary>
    void EndOnStudyInfoChanged(IAsyncResult iAsyncResult);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnDataFrameWritten(CfmDataFrame dataFrame, AsyncCallback callback, object state);

    void EndOnDataFrameWritten(IAsyncResult iAsyncResult);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnDiscreteStreamElementCreated(CfmDataFrame dataFrame, AsyncCallback callback, object state);

    void EndOnDiscreteStreamElementCreated(IAsyncResult iAsyncResult);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnDiscreteStreamElementChanged(CfmDataFrame dataFrame, AsyncCallback callback, object state);

    void EndOnDiscreteStreamElementChanged(IAsyncResult iAsyncResult);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnDiscreteStreamElementDeleted(CfmDataFrame dataFrame, AsyncCallback callback, object state);

    void EndOnDiscreteStreamElementDeleted(IAsyncResult iAsyncResult);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnAlertChanged(CfmAlertItem alertItem, AsyncCallback callback, object state);

    void EndOnAlertChanged(IAsyncResult iAsyncResult);

    /// <summary>
    /// commitedForStreams names the streams whose buffers were committed.
    /// </summary>
    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnBuffersCommited(string[] commitedForStreams, AsyncCallback callback, object state);

    void EndOnBuffersCommited(IAsyncResult iAsyncResult);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnNumberOfExternalConnectionsChanged(int newNumber, AsyncCallback callback, object state);

    void EndOnNumberOfExternalConnectionsChanged(IAsyncResult iAsyncResult);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnSamplingStarted(byte savedConfigurationId, string dataPathConfiguration, AsyncCallback callback, object state);
    void EndOnSamplingStarted(IAsyncResult iar);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnUnexpectedStopSampling(byte savedConfigurationId, string dataPathConfiguration, AsyncCallback callback, object state);
    void EndOnUnexpectedStopSampling(IAsyncResult iar);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnSamplingStopped(AsyncCallback callback, object state);
    void EndOnSamplingStopped(IAsyncResult iar);

    /// <summary>
    /// The upload reports progress with readbytes out of totalsize. finished marks the final event,
    /// and okstatus shows whether it succeeded.
    /// </summary>
    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnFirmwareUploadEvent(int totalsize, int readbytes, bool okstatus, bool finished, AsyncCallback callback, object state);
    void EndOnFirmwareUploadEvent(IAsyncResult iar);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnHeadboxCheckEvent(bool okstatus, bool finished, AsyncCallback callback, object state);
    void EndOnHeadboxCheckEvent(IAsyncResult iar);
  }

  /// <summary>
  /// Carries sampling and headbox events, keyed by session id, to the study session that should
  /// receive them.
  /// </summary>
  internal interface ICfmStudyWriter
  {
    /// <summary>
    /// The session id is the one the headbox data path was created with. Events for a session that
    /// has ended are dropped.
    /// </summary>
    void ProcessOnSamplingDataArrived(string sessionId, CfmDataFrame frameToWrite);
    void ProcessOnSamplingStarted(string sessionId, byte savedConfigurationId, string dataPathConfiguration);
    void ProcessOnUnexpectedStopSampling(string sessionId, byte savedConfigurationId, string dataPathConfiguration);
    void ProcessOnSamplingStopped(string sessionId);
    void ProcessOnFirmwareUploadEvent(string sessionId, int totalsize, int readbytes, bool okstatus, bool finished);
    void ProcessOnHeadboxCheckEvent(string sessionId, bool okstatus, bool finished);
  }

  /// <summary>
  /// The ICfmStudy and ICfmStudyWriter part of the location's service: each study session holds
  /// one study (or one destination study written aside) and, for a writer, the headbox.
  /// </summary>
  internal partial class CfmLocation
  {
    /// <summary>
    /// Holds exactly one of Item, for a study in the location's map, or DestinationInfo, for a copy
    /// being written.
    /// </summary>
    private class StudySession
    {
      public CfmStudiesStorageItem Item;
      /// <summary>
      /// Decides what GetWritableSession allows. Destination sessions are Writer.
      /// </summary>
      public ECfmStudyAccessLevel AccessLevel;
      public CfmStudyInfo DestinationInfo;
      /// <summary>
      /// At most one session across the location holds a headbox.
      /// </summary>
      public CfmHeadboxDataPath Headbox;
      /// <summary>
      /// Set before StartSampling reaches the device, and cleared by the stop paths.
      /// EndStudySession uses it to stop sampling before closing the headbox.
      /// </summary>
      public bool IsSampling;

      public CfmStudyInfo StudyInfo
      {
        // A destination session has no Item, so its info comes from DestinationInfo.
        get { return DestinationInfo ?? Item.StudyInfo; }
      }

      public ECfmStudyPersistenceTarget Target
      {
        // Selects which directory the file-system helpers resolve for this session.
        get { return DestinationInfo != null ? ECfmStudyPersistenceTarget.DestinationStudy : ECfmStudyPersistenceTarget.RegularStudy; }
      }
    }

    /// <summary>
    /// Keyed by WCF session id and shared with DoDisconnect, which ends the headbox sessions and
    /// clears the rest.
    /// </summary>
    private readonly Dictionary<string, StudySession> studySessions = new Dictionary<string, StudySession>();

    #region Session initializing operations

    public CfmStudyInfo CreateStudy(CfmStudyInfo studyInformation)
    {
      lock (syncRoot)
      {
        CheckMediumWritable();
        // The study's creation time is taken from the server rather than from the client.
        studyInformation.AdjustStudyCreationTimeToServiceTime();
        // A new study always starts Active and New, whatever flags the client sent.
        studyInformation.StudyFlags = new CfmStudyFlags(ECfmStudyFlagLifetime.Active, ECfmStudyFlagArchive.New);
        // The header is persisted first, and the returned info is what gets stored. If persisting
        // throws, nothing is added to the map.
        CfmStudiesStorageItem item = new CfmStudiesStorageItem(locationRootDirectory,
          CfmFileSystemUtilities.PersistStudyHeader(locationRootDirectory, studyInformation, ECfmStudyPersistenceTarget.RegularStudy));
        studies[item.StudyGuid] = item;
        // The creator holds Writer access and receives streaming data and buffer-commit events.
        RegisterStudySession(item, ECfmStudyAccessLevel.Writer, ECfmStudyDataSubscriptionType.StreamingData | ECfmStudyDataSubscriptionType.WriterBufferCommited);
        OnStudiesChanged();
        return item.StudyInfo;
      }
    }

    /// <summary>
    /// A plain open is a review (clinical) connection.
    /// </summary>
    public CfmStudyInfo OpenStudy(Guid studyToOpen, ECfmStudyDataSubscriptionType subscriptionTypes)
    {
      lock (syncRoot)
      {
        // Faults as not present for an unknown guid, and as access denied when Clinical cannot
        // join the study's current connections.
        return RegisterStudySession(GetStudy(studyToOpen), ECfmStudyAccessLevel.Clinical, subscriptionTypes).StudyInfo;
      }
    }

    public CfmStudyInfo OpenSourceStudy(Guid studyToOpen, ECfmStudyAccessLevel access)
    {
      lock (syncRoot)
      {
        // Source sessions subscribe to no data events.
        return RegisterStudySession(GetStudy(studyToOpen), access, ECfmStudyDataSubscriptionType.None).StudyInfo;
      }
    }

    /// <summary>
    /// The copy is written aside ("+..." directory) and becomes a study of this location only when
    /// it is closed successfully. An as-is copy keeps the original's identity and version.
    /// </summary>
    public CfmStudyInfo CreateDestinationStudy(CfmStudyInfo original, ECfmStudyOrigin destinationOrigin, bool isAsIs, bool deidentify)
    {
      lock (syncRoot)
      {
        // The same conditions as CheckMediumWritable, reported as the write fault because that is
        // the fault this operation declares.
        if (isMediumReadonly || locationConfiguration.IsReadonly || mediumState != ECfmLocationMediumState.Present)
        {
          throw Fault(new CfmExceptionErrorWritingFile());
        }

        // An as-is copy keeps the original's guid, so it can meet an existing study below.
        CfmStudyInfo destination = original.Copy(isAsIs, destinationOrigin, deidentify);
        if (!isAsIs)
        {
          destination.AdjustVersioning(original);
        }
        // The copy always starts Active and New.
        destination.StudyFlags = new CfmStudyFlags(ECfmStudyFlagLifetime.Active, ECfmStudyFlagArchive.New);

        // Only an older version that nobody holds may be replaced.
        CfmStudiesStorageItem existing;
        // For example, an existing study with no connections and an earlier LastModified is
        // replaced at close. One that is open, or is newer than the copy, blocks the copy here.
        if (studies.TryGetValue(destination.Guid, out existing) &&
            (existing.CurrentAccessLevel != ECfmStudyAccessLevel.NoConnections || existing.StudyInfo.LastModified > destination.LastModified))
        {
          throw Fault(new CfmExceptionCannotOverrideExistingStudy());
        }

        // A destination left by an earlier attempt goes first.
        foreach (string leftOver in Directory.GetDirectories(locationRootDirectory, "+" + destination.Guid + ".*"))
        {
          // The copy does not start while any earlier "+" directory for this guid remains.
          if (!MoveToLazyDeleter(leftOver))
          {
            throw Fault(new CfmExceptionCannotDeleteStudy());
          }
        }

        try
        {
          // The returned info, as persisted, becomes the session's DestinationInfo.
          destination = CfmFileSystemUtilities.PersistStudyHeader(locationRootDirectory, destination, ECfmStudyPersistenceTarget.DestinationStudy);
        }
        catch (Exception ex)
        {
          log.Error("Cannot write the destination study {0} <<{1}>>", destination.Guid, ex.Message);
          throw Fault(new CfmExceptionErrorWritingFile());
        }

        // No Item is set, so the copy stays out of the studies map and off clients' lists until
        // CloseDestinationStudy.
        studySessions[SessionId] = new StudySession { DestinationInfo = destination, AccessLevel = ECfmStudyAccessLevel.Writer };
        WatchSessionEnd();
        return destination;
      }
    }

    private StudySession RegisterStudySession(CfmStudiesStorageItem item, ECfmStudyAccessLevel accessLevel, ECfmStudyDataSubscriptionType subscriptionTypes)
    {
      // The requested level is checked against the levels already registered on the item. On
      // refusal nothing is registered.
      if (!CfmStudyAccessMatrix.CanConnect(item.CurrentAccessLevel, accessLevel))
      {
        throw Fault(new CfmExceptionSuccessiveAccessDenied());
      }
      string sessionId = SessionId;
      item.RegisterSessionAccessLevel(sessionId, accessLevel);
      // The caller's channel is registered even for source sessions, so it counts in
      // GetNumberOfExternalConnections.
      item.AddReaderCallback(sessionId, CfmCallbackChannel<ICfmStudyCallback>.Wrap(OperationContext.Current.GetCallbackChannel<ICfmStudyCallback>()), subscriptionTypes);
      StudySession session = new StudySession { Item = item, AccessLevel = accessLevel };
      studySessions[sessionId] = session;
      WatchSessionEnd();
      return session;
    }

    /// <summary>
    /// A client that goes away without closing its study must not hold it (or the headbox).
    /// </summary>
    private void WatchSessionEnd()
    {
      string sessionId = SessionId;
      // The id is captured now while OperationContext.Current is set. The Closed and Faulted
      // events fire outside any operation.
      EventHandler onEnd = (sender, e) => EndStudySession(sessionId);
      // Both events may fire, and the close operations also end the session. EndStudySession
      // returns at once when the session is already gone.
      OperationContext.Current.Channel.Closed += onEnd;
      OperationContext.Current.Channel.Faulted += onEnd;
    }

    #endregion

    #region Session terminating operations

    public void CloseStudy()
    {
      EndStudySession(SessionId);
    }

    public void CloseSourceStudy(bool setArchivingFlag)
    {
      lock (syncRoot)
      {
        StudySession session;
        // The archive flag is set only for a session holding a regular study. The call is one-way,
        // so a failed rename is not seen by the client.
        if (setArchivingFlag && studySessions.TryGetValue(SessionId, out session) && session.Item != null)
        {
          ChangeStudyFlags(session.Item, flags => flags.ArchiveFlag = ECfmStudyFlagArchive.Archived);
        }
      }
      // Called after the lock is released. EndStudySession exits syncRoot once to stop sampling,
      // and that exit would not release a lock held by an outer lock statement.
      EndStudySession(SessionId);
    }

    /// <summary>
    /// A good copy replaces the older version of the study (handed to the lazy deleter) and joins
    /// the location's studies; a failed one is handed to the lazy deleter.
    /// </summary>
    public void CloseDestinationStudy(bool operationSucceeded)
    {
      lock (syncRoot)
      {
        StudySession session;
        if (studySessions.TryGetValue(SessionId, out session) && session.DestinationInfo != null)
        {
          CfmStudyInfo destination = session.DestinationInfo;
          string destinationDirectory = CfmFileSystemUtilities.GetStudyDirectory(locationRootDirectory, destination, ECfmStudyPersistenceTarget.DestinationStudy);
          try
          {
            CfmStudiesStorageItem existing;
            // On success, an existing study with no connections is handed to the lazy deleter and
            // dropped from the map.
            if (operationSucceeded && studies.TryGetValue(destination.Guid, out existing) && existing.CurrentAccessLevel == ECfmStudyAccessLevel.NoConnections &&
                MoveToLazyDeleter(CfmFileSystemUtilities.GetStudyDirectory(locationRootDirectory, existing.StudyInfo, ECfmStudyPersistenceTarget.RegularStudy)))
            {
              studies.Remove(destination.Guid);
            }
            // If the old study is still in the map because it is open or its rename failed, the
            // copy is discarded instead. The same happens when the operation failed.
            if (operationSucceeded && !studies.ContainsKey(destination.Guid))
            {
              // Renaming from the "+" name to the regular name turns the copy into an ordinary
              // study.
              Directory.Move(destinationDirectory, CfmFileSystemUtilities.GetStudyDirectory(locationRootDirectory, destination, ECfmStudyPersistenceTarget.RegularStudy));
              studies[destination.Guid] = new CfmStudiesStorageItem(locationRootDirectory, destination);
              OnStudiesChanged();
            }
            else
            {
              MoveToLazyDeleter(destinationDirectory);
            }
          }
          catch (Exception ex)
          {
            log.Error("Cannot close the destination study {0} <<{1}>>", destination.Guid, ex.Message);
            // Any failure here also discards the copy. The log is the only trace, because the call
            // is one-way.
            MoveToLazyDeleter(destinationDirectory);
          }
        }
      }
      EndStudySession(SessionId);
    }

    private void EndStudySession(string sessionId)
    {
      CfmHeadboxDataPath headbox = null;
      lock (syncRoot)
      {
        StudySession session;
        if (!studySessions.TryGetValue(sessionId, out session))
        {
          return;
        }
        if (session.Headbox != null)
        {
          headbox = session.Headbox;
          // Detached under the lock, so no other path takes the same headbox afterwards.
          session.Headbox = null;
          if (session.IsSampling)
          {
            // The stop reaches the study through ProcessOnSamplingStopped while it is still bound.
            session.IsSampling = false;
            // The session is still in studySessions while the lock is released, so the
            // ProcessOnSamplingStopped that the device sends can take the lock and reach the
            // study.
            Monitor.Exit(syncRoot);
            try
            {
              headbox.StopSampling();
            }
            catch (Exception ex)
            {
              log.Warn("Stopping the sampling of a closed session failed <<{0}>>", ex.Message);
            }
            finally
            {
              // Re-taken even when StopSampling throws, so the lock statement's release stays
              // balanced.
              Monitor.Enter(syncRoot);
            }
          }
        }
        // Removed before unregistering, so device events from now on find no study.
        studySessions.Remove(sessionId);
        if (session.Item != null)
        {
          session.Item.UnRegisterSessionAccessLevel(sessionId);
          session.Item.RemoveReaderCallback(sessionId);
        }
      }
      if (headbox != null)
      {
        // Closed outside the lock, after the session has been removed.
        CloseHeadbox(headbox);
      }
    }

    #endregion

    #region Study info

    public CfmStudyInfo MarkSourceArchivingStarted(CfmStudyInfo destinationArchive)
    {
      lock (syncRoot)
      {
        StudySession session = GetRegularSession();
        // The archive entry is added to the live study info before the flag change.
        session.Item.StudyInfo.AddNewArchive(destinationArchive);
        // Sets the archive flag to Processing, renaming the directory.
        ChangeStudyFlags(session.Item, flags => flags.ArchiveFlag = ECfmStudyFlagArchive.Processing);
        return session.Item.StudyInfo;
      }
    }

    public int GetNumberOfExternalConnections()
    {
      lock (syncRoot)
      {
        StudySession session = GetSession();
        // For example, with three callbacks on the study, one of them this session's, the result
        // is 2. A destination session has no Item and gets 0.
        return session.Item != null ? Math.Max(0, session.Item.GetNumberOfClientCallbacks() - 1) : 0;
      }
    }

    public DateTime GetServerTime()
    {
      return DateTime.UtcNow;
    }

    public CfmStudyInfo GetStudyInfo()
    {
      lock (syncRoot)
      {
        return GetSession().StudyInfo;
      }
    }

    /// <summary>
    /// The server keeps the study's flags (they name its directory) and connection state.
    /// </summary>
    public CfmStudyInfo UpdateStudyInfo(CfmStudyInfo updatedInfo)
    {
      lock (syncRoot)
      {
        StudySession session = GetWritableSession();
        // Flags and connection state are copied from the stored info, so the client cannot change
        // them through this call.
        updatedInfo.StudyFlags = session.StudyInfo.StudyFlags;
        updatedInfo.StudyConnectionState = session.StudyInfo.StudyConnectionState;
        if (session.DestinationInfo != null)
        {
          // A copy is written again into its "+" directory at once. A regular study is updated
          // through its storage item.
          session.DestinationInfo = CfmFileSystemUtilities.PersistStudyHeader(locationRootDirectory, updatedInfo, ECfmStudyPersistenceTarget.DestinationStudy);
        }
        else
        {
          session.Item.UpdateStudyInfo(updatedInfo);
        }
        // Returns the info as now stored on the server, not the object the client sent.
        return session.StudyInfo;
      }
    }

    #endregion

    #region Reading back

    public CfmStudyContent GetStudyContent(string[] streamFilter, DateTime startFromTime)
    {
      lock (syncRoot)
      {
        StudySession session = GetSession();
        // The session's target picks the regular or the "+" directory.
        string studyDirectory = CfmFileSystemUtilities.GetStudyDirectory(locationRootDirectory, session.StudyInfo, session.Target);
        List<CfmDataStreamContentItemInfo> streams = new List<CfmDataStreamContentItemInfo>();
        // Each subdirectory of the study directory counts as a stream, and its name is the stream
        // id.
        foreach (string streamDirectory in Directory.GetDirectories(studyDirectory))
        {
          string streamId = Path.GetFileName(streamDirectory);
          if (streamFilter != null && streamFilter.Length > 0 && !streamFilter.Contains(streamId))
          {
            continue;
          }
          // ToUniversalTime treats an Unspecified kind as local time. For example, a file covering
          // 10:00–10:05 UTC is kept for a start of 10:03 UTC and dropped for 10:06 UTC.
          streams.Add(new CfmDataStreamContentItemInfo(streamId, GetStreamFiles(streamDirectory)
            .Where(file => file.FileTimeInterval.End >= startFromTime.ToUniversalTime()).ToArray()));
        }
        return new CfmStudyContent(streams.ToArray());
      }
    }

    private static IEnumerable<CfmDataStreamFileInfo> GetStreamFiles(string streamDirectory)
    {
      List<CfmDataStreamFileInfo> files = new List<CfmDataStreamFileInfo>();
      foreach (string filePath in Directory.GetFiles(streamDirectory))
      {
        DateTime start;
        TimeSpan duration;
        // Files whose names do not parse as stream files are skipped.
        if (CfmFileSystemUtilities.TryParseStreamFileName(filePath, out start, out duration))
        {
          files.Add(new CfmDataStreamFileInfo(filePath, new CfmTimeInterval(start, duration)));
        }
      }
      // Ordered by start time.
      return files.OrderBy(file => file.FileTimeInterval.Start);
    }

    public CfmDataFrame[] GetStudyDataForTimeFrame(string streamId, CfmTimeInterval streamTimeFrame)
    {
      lock (syncRoot)
      {
        StudySession session = GetSession();
        string streamDirectory = CfmFileSystemUtilities.GetStreamDirectory(locationRootDirectory, session.StudyInfo, streamId, session.Target);
        if (!Directory.Exists(streamDirectory))
        {
          // A missing stream gives an empty array rather than a fault.
          return new CfmDataFrame[0];
        }
        DateTime start = streamTimeFrame.Start.ToUniversalTime();
        DateTime end = start + streamTimeFrame.Period;
        // Both bounds are inclusive. For a start of 10:00 and a 5-minute period, a file from 09:58
        // to 10:01 is read, and so is one starting exactly at 10:05.
        return GetStreamFiles(streamDirectory)
          .Where(file => file.FileTimeInterval.Start <= end && file.FileTimeInterval.End >= start)
          .Select(ReadDataFrame).ToArray();
      }
    }

    public CfmDataFrame GetStudyDataForFile(string streamId, CfmDataStreamFileInfo fileInfo)
    {
      lock (syncRoot)
      {
        StudySession session = GetSession();
        // Only the file name of the client's path is kept. The directory comes from this session's
        // study and the stream id.
        string filePath = Path.Combine(CfmFileSystemUtilities.GetStreamDirectory(locationRootDirectory, session.StudyInfo, streamId, session.Target),
          Path.GetFileName(fileInfo.FullFilePath));
        DateTime start;
        TimeSpan duration;
        // A name that does not parse gives an untyped fault.
        if (!CfmFileSystemUtilities.TryParseStreamFileName(filePath, out start, out duration))
        {
          throw Fault("Not a stream file: " + fileInfo.FullFilePath);
        }
        return ReadDataFrame(new CfmDataStreamFileInfo(filePath, new CfmTimeInterval(start, duration)));
      }
    }

    private static CfmDataFrame ReadDataFrame(CfmDataStreamFileInfo fileInfo)
    {
      CfmDataFrame frame = new CfmDataFrame(fileInfo.FileTimeInterval.Start);
      // Each call reads the whole file while the lock is held.
      frame.AddStreamBuffer(CfmStream.FromFile(fileInfo.FullFilePath, fileInfo.FileTimeInterval.Period, false, true));
      return frame;
    }

    public bool StreamExists(string streamId)
    {
      lock (syncRoot)
      {
        StudySession session = GetSession();
        return Directory.Exists(CfmFileSystemUtilities.GetStreamDirectory(locationRootDirectory, session.StudyInfo, streamId, session.Target));
      }
    }

    public byte[] ReadFile(string streamId, CfmDataStreamFileInfo fileInfo)
    {
      lock (syncRoot)
      {
        StudySession session = GetSession();
        try
        {
          // Resolved the same way as in GetStudyDataForFile. Any failure becomes the declared
          // reading fault.
          return File.ReadAllBytes(Path.Combine(CfmFileSystemUtilities.GetStreamDirectory(locationRootDirectory, session.StudyInfo, streamId, session.Target),
            Path.GetFileName(fileInfo.FullFilePath)));
        }
        catch (Exception ex)
        {
          throw Fault(new CfmExceptionErrorReadingFile());
        }
      }
    }

    public void WriteFile(string streamId, CfmDataStreamFileInfo fileInfo, byte[] fileContent)
    {
      lock (syncRoot)
      {
        StudySession session = GetSession();
        try
        {
          // A regular session, or a read-only medium, is refused with an IOException that the
          // catch turns into the declared write fault.
          if (session.DestinationInfo == null || isMediumReadonly)
          {
            throw new IOException("Files are written only into a destination study on a writable medium");
          }
          string streamDirectory = CfmFileSystemUtilities.GetStreamDirectory(locationRootDirectory, session.StudyInfo, streamId, session.Target);
          // Creates the stream directory when the first file arrives.
          Directory.CreateDirectory(streamDirectory);
          // An existing file of the same name is overwritten.
          File.WriteAllBytes(Path.Combine(streamDirectory, Path.GetFileName(fileInfo.FullFilePath)), fileContent);
        }
        catch (Exception ex)
        {
          throw Fault(new CfmExceptionErrorWritingFile());
        }
      }
    }

    #endregion

    #region Discrete items and alerts

    public void CreateDiscreteStreamItems(CfmDataFrame container)
    {
      lock (syncRoot)
      {
        // Requires writer or clinical access, a writable medium and a regular study.
        GetWritableRegularSession().Item.CreateDiscreteStreamItems(container);
      }
    }

    public void UpdateDiscreteStreamItems(CfmDataFrame container)
    {
      lock (syncRoot)
      {
        GetWritableRegularSession().Item.UpdateDiscreteStreamItems(container);
      }
    }

    public void DeleteDiscreteStreamItems(CfmDataFrame container)
    {
      lock (syncRoot)
      {
        GetWritableRegularSession().Item.DeleteDiscreteStreamItems(container);
      }
    }

    public CfmAlertItem[] GetAlerts()
    {
      lock (syncRoot)
      {
        // Any access level may read alerts.
        return GetRegularSession().Item.GetAlerts();
      }
    }

    public void ClearAlerts()
    {
      lock (syncRoot)
      {
        GetRegularSession().Item.ClearAlerts();
      }
    }

    public void SetAlert(CfmAlertItem alert)
    {
      lock (syncRoot)
      {
        GetRegularSession().Item.SetAlert(alert);
      }
    }

    #endregion

    #region Headbox

    public bool IsHeadboxConfigured()
    {
      return !string.IsNullOrEmpty(locationConfiguration.LogicalHeadboxImplementation);
    }

    /// <summary>
    /// One session at a time owns the headbox.
    /// </summary>
    public bool OpenHeadbox()
    {
      StudySession session;
      string sessionId = SessionId;
      lock (syncRoot)
      {
        session = GetRegularSession();
        if (session.Headbox != null)
        {
          // A second open in the same session reports the existing connection's state instead of
          // opening another headbox.
          return session.Headbox.IsConnected;
        }
        if (studySessions.Values.Any(s => s.Headbox != null))
        {
          // Denied while any other session holds a headbox.
          throw Fault(new CfmExceptionSuccessiveAccessDenied());
        }
        // Stored under the lock before connecting, so a concurrent open in another session already
        // sees it and is denied.
        session.Headbox = new CfmHeadboxDataPath(this, sessionId, locationConfiguration.LogicalHeadboxImplementation, culture);
      }
      CfmHeadboxDataPath headbox = session.Headbox;
      // The connection is opened outside the lock, and the stored reference reserves the headbox
      // meanwhile.
      if (headbox.OpenConnection())
      {
        return true;
      }
      lock (syncRoot)
      {
        // On failure the reservation is cleared before the headbox is closed and disposed.
        session.Headbox = null;
      }
      CloseHeadbox(headbox);
      return false;
    }

    public bool IsFirmwareUpdateRequired()
    {
      // The session is checked under the lock, and the device is called outside it.
      return GetHeadbox().IsFirmwareUpdateRequired();
    }

    public void UploadFirmware()
    {
      GetHeadbox().UploadFirmware();
    }

    public void HeadboxCheck()
    {
      GetHeadbox().HeadboxCheck();
    }

    public void StartSampling(byte savedConfigurationId, string dataPathConfiguration)
    {
      // Fetched first, so a session without a headbox faults before IsSampling is touched.
      CfmHeadboxDataPath headbox = GetHeadbox();
      lock (syncRoot)
      {
        // Marked before starting, so a session that ends meanwhile stops the sampling.
        GetSession().IsSampling = true;
      }
      headbox.StartSampling(savedConfigurationId, dataPathConfiguration);
    }

    public void StopSampling()
    {
      CfmHeadboxDataPath headbox = GetHeadbox();
      lock (syncRoot)
      {
        GetSession().IsSampling = false;
      }
      headbox.StopSampling();
    }

    public void CloseHeadbox()
    {
      string sessionId = SessionId;
      CfmHeadboxDataPath headbox = GetHeadbox();
      bool wasSampling;
      lock (syncRoot)
      {
        StudySession session = GetSession();
        // The flag is read and cleared together, so only this call issues the stop.
        wasSampling = session.IsSampling;
        session.IsSampling = false;
      }
      if (wasSampling)
      {
        headbox.StopSampling();
      }
      lock (syncRoot)
      {
        StudySession session;
        // Looked up again because the session may have ended between the two locks.
        if (studySessions.TryGetValue(sessionId, out session))
        {
          session.Headbox = null;
        }
      }
      CloseHeadbox(headbox);
    }

    /// <summary>
    /// Called outside the lock: the device may report on its own thread while it closes.
    /// </summary>
    private static void CloseHeadbox(CfmHeadboxDataPath headbox)
    {
      try
      {
        headbox.CloseConnection();
      }
      catch (Exception ex)
      {
        log.Warn("Closing the headbox failed <<{0}>>", ex.Message);
      }
      // Disposed even when CloseConnection threw.
      headbox.Dispose();
    }

    private CfmHeadboxDataPath GetHeadbox()
    {
      lock (syncRoot)
      {
        CfmHeadboxDataPath headbox = GetSession().Headbox;
        if (headbox == null)
        {
          // Untyped fault: no headbox fault type is declared for this case.
          throw Fault("The headbox is not open in this session");
        }
        return headbox;
      }
    }

    #endregion

    #region Sessions

    private StudySession GetSession()
    {
      StudySession session;
      // Untyped fault when this session opened no study or has already ended.
      if (!studySessions.TryGetValue(SessionId, out session))
      {
        throw Fault("No study is open in this session");
      }
      return session;
    }

    private StudySession GetRegularSession()
    {
      StudySession session = GetSession();
      if (session.Item == null)
      {
        // Operations that need the study's storage item refuse a copy.
        throw Fault("The session holds a destination study");
      }
      return session;
    }

    /// <summary>
    /// Only a writer or a clinical (review) session changes a study; source sessions (export,
    /// archiving) read it.
    /// </summary>
    private StudySession GetWritableSession()
    {
      StudySession session = GetSession();
      if (session.AccessLevel != ECfmStudyAccessLevel.Writer && session.AccessLevel != ECfmStudyAccessLevel.Clinical)
      {
        throw Fault(new CfmExceptionReadonlyAccessError());
      }
      // Access is checked before the medium, so a source session on a read-only medium gets the
      // access fault.
      if (isMediumReadonly || locationConfiguration.IsReadonly)
      {
        throw Fault(new CfmExceptionReadonlyMedium());
      }
      return session;
    }

    private StudySession GetWritableRegularSession()
    {
      StudySession session = GetWritableSession();
      if (session.Item == null)
      {
        // A destination session passes the access check as Writer but is refused here with the
        // access fault.
        throw Fault(new CfmExceptionReadonlyAccessError());
      }
      return session;
    }

    #endregion

    #region ICfmStudyWriter

    private CfmStudiesStorageItem GetWriterStudy(string sessionId)
    {
      StudySession session;
      // Null for an ended session or one holding a copy, so device events for those are dropped.
      return studySessions.TryGetValue(sessionId, out session) ? session.Item : null;
    }

    public void ProcessOnSamplingDataArrived(string sessionId, CfmDataFrame frameToWrite)
    {
      lock (syncRoot)
      {
        CfmStudiesStorageItem item = GetWriterStudy(sessionId);
        // Each device event waits for the lock, so frames are written between client calls, never
        // during one.
        if (item != null) item.WriteDataFrame(sessionId, frameToWrite);
      }
    }

    public void ProcessOnSamplingStarted(string sessionId, byte savedConfigurationId, string dataPathConfiguration)
    {
      lock (syncRoot)
      {
        CfmStudiesStorageItem item = GetWriterStudy(sessionId);
        if (item != null) item.SamplingStarted(savedConfigurationId, dataPathConfiguration);
      }
    }

    public void ProcessOnUnexpectedStopSampling(string sessionId, byte savedConfigurationId, string dataPathConfiguration)
    {
      lock (syncRoot)
      {
        CfmStudiesStorageItem item = GetWriterStudy(sessionId);
        // The session id is passed on with the configuration, along with the stop.
        if (item != null) item.SamplingStoppedUnexpectedly(sessionId, savedConfigurationId, dataPathConfiguration);
      }
    }

    public void ProcessOnSamplingStopped(string sessionId)
    {
      lock (syncRoot)
      {
        CfmStudiesStorageItem item = GetWriterStudy(sessionId);
        if (item != null) item.SamplingStopped();
      }
    }

    public void ProcessOnFirmwareUploadEvent(string sessionId, int totalsize, int readbytes, bool okstatus, bool finished)
    {
      lock (syncRoot)
      {
        CfmStudiesStorageItem item = GetWriterStudy(sessionId);
        if (item != null) item.FirmwareUploadEvent(totalsize, readbytes, okstatus, finished);
      }
    }

    public void ProcessOnHeadboxCheckEvent(string sessionId, bool okstatus, bool finished)
    {
      lock (syncRoot)
      {
        CfmStudiesStorageItem item = GetWriterStudy(sessionId);
        if (item != null) item.HeadboxCheckEvent(okstatus, finished);
      }
    }

    #endregion
  }
}

namespace CfmServer.Storage
{
  /// <summary>
  /// Says whether data is stored as an ordinary study or as a destination study.
  /// </summary>
  internal enum ECfmStudyPersistenceTarget
  {
    /// <summary>
    /// Stored under the study's regular directory name.
    /// </summary>
    RegularStudy,
    /// <summary>
    /// Stored under a "+"-prefixed directory until CloseDestinationStudy renames or discards it.
    /// </summary>
    DestinationStudy,
  }
}
