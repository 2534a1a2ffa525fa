/*
 * Hosts one storage location as a sessionful WCF service. ConnectToMedium reads the study headers
 * of a medium into the studies map. Clients query that map, move studies between trash and archive
 * queue, and write snapshots and report files into the location root. Every client that called
 * Initialize is told of medium, study-list and location-info changes. The medium goes from Absent
 * through Loading to Present on connect and back to Absent in DoDisconnect. A background watcher
 * reports sizes back through LocationInfoChanged. The dictionaries are changed while syncRoot is
 * held, and the notifications are begun from inside that lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CfmServer.Signal;
using CfmServer.Storage;
using CfmShared.Data;
using CfmShared.Exceptions;
using CfmShared.Helpers;
using CfmShared.LocationConfiguration;
using CfmShared.SharedSettings;
using NLog;

namespace CfmServer
{
  /// <summary>
  /// Each client has its own session, and results are pushed back through ICfmLocationCallback.
  /// </summary>
  [ServiceContract(CallbackContract = typeof(ICfmLocationCallback), SessionMode = SessionMode.Required)]
  internal interface ICfmLocation
  {
    /// <summary>
    /// Must be the first call, because it is the only operation allowed to start a session.
    /// </summary>
    [OperationContract(IsInitiating = true, IsTerminating = false)]
    void Initialize();

    /// <summary>
    /// One-way and terminating, so the client gets no fault back and the session ends after it.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = true, IsOneWay = true)]
    void Deinitialize();

    //Operation Contracts
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    ECfmLocationMediumState GetMediumState();

    /// <summary>
    /// Throws the declared read-only medium fault when the medium is read-only, and the write fault
    /// when the file cannot be written.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    [FaultContract(typeof (CfmExceptionErrorWritingFile))]
    String SaveSnapshot(byte[] serializedImage, string description);

    /// <summary>
    /// startIndex and count select the slice of data to write. newFile chooses between starting a
    /// new file and continuing an existing one.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    [FaultContract(typeof(CfmExceptionErrorWritingFile))]
    string SaveReportData(DateTime reportTimeStamp, byte[] data, string description, int startIndex, int count, bool newFile, ECfmReportFileType fileType);

    /// <summary>
    /// Returns the most recent info, which is replaced on connect, disconnect and each watcher
    /// report.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmLocationInfo GetLocationInfo();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyInfo[] GetStudies();

    /// <summary>
    /// Returns only the studies whose archive flag is Queued, out of active and trashed alike.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyInfo[] GetArchiveQueue();

    /// <summary>
    /// Returns null for an unknown guid instead of faulting.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyInfo GetStudyInfoByGuid(Guid studyGuid);

    /// <summary>
    /// Returns 0 when the free-space query fails.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    long GetFreeSpaceBytes();

    /// <summary>
    /// Faults when the access is read-only or the medium is read-only.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    void SendToTrash(Guid studyGuid);

    /// <summary>
    /// Sets the lifetime flag back to Active; the same checks as SendToTrash apply.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    void RestoreFromTrash(Guid studyGuid);

    /// <summary>
    /// Can also fault when the study cannot be deleted.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    [FaultContract(typeof(CfmExceptionCannotDeleteStudy))]
    void DeleteFromTrash(Guid studyGuid);

    /// <summary>
    /// Sets the archive flag to Queued, which renames the study directory like every flag change.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void AddToArchiveQueue(Guid studyGuid);

    /// <summary>
    /// Sets the archive flag back to New.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void RemoveFromArchiveQueue(Guid studyGuid);
  }

  //Callback Contracts

  interface ICfmLocationCallback
  {
    /// <summary>
    /// Each callback is one-way and uses the async pattern, so the server does not wait for the
    /// client to handle it.
    /// </summary>
    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnMediumStateChanged(ECfmLocationMediumState mediumState, AsyncCallback callback, object o);
    /// <summary>
    /// The CfmCallbackChannel wrapper that the server registers completes the call.
    /// </summary>
    void EndOnMediumStateChanged(IAsyncResult iar);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnLocationInfoChanged(CfmLocationInfo locationInfo, AsyncCallback callback, object o);
    void EndOnLocationInfoChanged(IAsyncResult iar);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnStudiesListChanged(CfmStudyInfo[] studiesList, AsyncCallback callback, object o);
    void EndOnStudiesListChanged(IAsyncResult iar);
  }

  /// <summary>
  /// The service of one hosted location: one instance serves every session of its host (both
  /// endpoints, ICfmLocation and ICfmStudy), so all state is kept per session id and guarded by
  /// one lock. Headbox events reach it as ICfmStudyWriter on the device's thread.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
  internal partial class CfmLocation : ICfmLocation, ICfmStudy, ICfmStudyWriter
  {
    /// <summary>
    /// Shared by all instances; used for warnings and errors that are not sent to clients.
    /// </summary>
    private static readonly Logger log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Guards the medium fields, the studies, callbacks and report maps, and the study sessions
    /// declared in the other part of this class.
    /// </summary>
    private readonly object syncRoot = new object();

    private readonly ICfmLocationConfigurationElement locationConfiguration;
    /// <summary>
    /// Passed to each new watcher.
    /// </summary>
    private readonly ManualResetEvent hostingStopEvent;
    /// <summary>
    /// Passed to each headbox data path opened by a study session.
    /// </summary>
    private readonly CultureInfo culture;

    /// <summary>
    /// Set by ConnectToMedium. Study directories, snapshots and report files sit directly under it.
    /// </summary>
    private string locationRootDirectory;
    /// <summary>
    /// GetStudy and the write checks accept only Present, so calls made during Loading or after a
    /// disconnect fault.
    /// </summary>
    private ECfmLocationMediumState mediumState = ECfmLocationMediumState.Absent;
    /// <summary>
    /// True only when the root directory exists and carries the ReadOnly attribute.
    /// </summary>
    private bool isMediumReadonly;
    /// <summary>
    /// Replaced as a whole rather than edited, except for IsMediumReadonly right after the connect
    /// computes it.
    /// </summary>
    private CfmLocationInfo locationInfo;

    /// <summary>
    /// All studies of the connected medium, active and trashed.
    /// </summary>
    private readonly Dictionary<Guid, CfmStudiesStorageItem> studies = new Dictionary<Guid, CfmStudiesStorageItem>();

    /// <summary>
    /// One wrapped callback per session that called Initialize, keyed by session id. Entries whose
    /// Begin throws are removed while notifying.
    /// </summary>
    private readonly Dictionary<string, ICfmLocationCallback> locationCallbacks = new Dictionary<string, ICfmLocationCallback>();

    /// <summary>
    /// The report file last used for each type, so SaveReportData with newFile false appends to it.
    /// Shared by all sessions.
    /// </summary>
    private readonly Dictionary<ECfmReportFileType, string> lastReportFiles = new Dictionary<ECfmReportFileType, string>();

    /// <summary>
    /// Null while no medium is connected. OnStudiesChanged asks it for a refresh when it is set.
    /// </summary>
    private CfmLocationInfoWatcher watcher;
    /// <summary>
    /// Started with the root directory in ConnectToMedium and stopped in DoDisconnect.
    /// </summary>
    private readonly CfmLazyDeleter lazyDeleter = new CfmLazyDeleter();

    internal CfmLocation(ICfmLocationConfigurationElement locationConfiguration, ManualResetEvent hostingStopEvent, CultureInfo culture)
    {
      this.locationConfiguration = locationConfiguration;
      this.hostingStopEvent = hostingStopEvent;
      this.culture = culture;
      // Until a medium connects, the info is built from the configuration alone.
      locationInfo = new CfmLocationInfo(locationConfiguration);

      // The manager connects only USB (drive arrival) and network-share (pinger) locations.
      if (locationConfiguration.LocationType != ECfmLocationType.USB && locationConfiguration.LocationType != ECfmLocationType.NetworkShare)
      {
        // The configured root serves as the medium root. When RootPath is rooted, Path.Combine in
        // ConnectToMedium returns it unchanged.
        ConnectToMedium(locationConfiguration, locationConfiguration.RootPath);
      }
    }

    #region Medium

    /// <summary>
    /// Runs entirely under the lock, so locked client calls wait until loading ends. GetMediumState
    /// takes no lock and can report Loading meanwhile.
    /// </summary>
    internal void ConnectToMedium(ICfmLocationConfigurationElement configuration, string mediumRoot)
    {
      lock (syncRoot)
      {
        // For example, "E:\" combined with "Cfm" gives "E:\Cfm".
        locationRootDirectory = Path.Combine(mediumRoot, configuration.RootPath);
        // A missing root counts as writable here. Listing it below then fails and leaves the map
        // empty.
        isMediumReadonly = Directory.Exists(locationRootDirectory) && (new DirectoryInfo(locationRootDirectory).Attributes & FileAttributes.ReadOnly) != 0;
        mediumState = ECfmLocationMediumState.Loading;

        studies.Clear();
        // The '?' wildcard matches exactly one character, so only names starting with '_' whose
        // extension is 'A' or 'T' plus one character are read.
        foreach (string pattern in new[] { "_*.A?", "_*.T?" })
        {
          string[] studyDirectories;
          try
          {
            studyDirectories = Directory.GetDirectories(locationRootDirectory, pattern);
          }
          catch (Exception ex)
          {
            log.Warn("Cannot list the studies of {0} <<{1}>>", locationRootDirectory, ex.Message);
            // A listing failure skips any remaining pattern too, and the location comes up with
            // whatever was already loaded.
            break;
          }
          foreach (string studyDirectory in studyDirectories)
          {
            try
            {
              CfmStudyInfo studyInfo = CfmFileSystemUtilities.LoadStudyHeader(studyDirectory);
              // A second header carrying the same guid overwrites the earlier entry.
              studies[studyInfo.Guid] = new CfmStudiesStorageItem(locationRootDirectory, studyInfo);
            }
            catch (Exception ex)
            {
              // A directory with an unreadable header is left out, and the others still load.
              log.Warn("Cannot load the study header of {0} <<{1}>>", studyDirectory, ex.Message);
            }
          }
        }

        // The first info comes from the headers just read. The watcher starts instead from a fresh
        // info built from the configuration.
        locationInfo = CfmLocationInfoWatcher.CalculateLocationInfoFromCachedStudies(locationRootDirectory, configuration, studies);
        locationInfo.IsMediumReadonly = isMediumReadonly;
        watcher = new CfmLocationInfoWatcher(this, new CfmLocationInfo(configuration) { IsMediumReadonly = isMediumReadonly }, locationRootDirectory, hostingStopEvent);
        watcher.StartWatching();
        lazyDeleter.Start(locationRootDirectory);
        // The watcher's reports take syncRoot, so they wait until this method returns and then
        // find the state Present.
        mediumState = ECfmLocationMediumState.Present;

        // Clients receive the state first, then the list, then the info.
        NotifyOnMediumStateChanged();
        NotifyOnStudiesListChanged();
        NotifyOnLocationInfoChanged();
      }
    }

    /// <summary>
    /// DoDisconnect runs before the lock is taken, because it releases the lock while ending
    /// headbox sessions and joining the watcher.
    /// </summary>
    internal void DisconnectFromMedium(string description, bool isReadonly)
    {
      DoDisconnect();
      lock (syncRoot)
      {
        // After a disconnect the info holds only the description and the read-only flag.
        locationInfo = new CfmLocationInfo(description) { IsReadonly = isReadonly };
        NotifyOnMediumStateChanged();
        NotifyOnStudiesListChanged();
        NotifyOnLocationInfoChanged();
      }
    }

    internal void OnBeforeHostingStopped()
    {
      // Unlike DisconnectFromMedium, sends no notifications and keeps the last location info.
      DoDisconnect();
    }

    /// <summary>
    /// The watcher is joined outside the lock: its thread reports through LocationInfoChanged,
    /// which takes the lock.
    /// </summary>
    private void DoDisconnect()
    {
      CfmLocationInfoWatcher oldWatcher;
      List<string> headboxSessions;
      lock (syncRoot)
      {
        oldWatcher = watcher;
        watcher = null;
        // Only sessions with an open headbox are ended one by one, so their sampling stops while
        // the study is still bound. The other sessions are dropped by the Clear below.
        headboxSessions = studySessions.Where(s => s.Value.Headbox != null).Select(s => s.Key).ToList();
      }
      // As when the session closes its study: sampling is stopped and the headbox closed.
      foreach (string sessionId in headboxSessions)
      {
        EndStudySession(sessionId);
      }
      if (oldWatcher != null)
      {
        oldWatcher.StopWatching();
      }
      lock (syncRoot)
      {
        // Stopped under the lock, after the watcher has been joined.
        lazyDeleter.Stop();
        studies.Clear();
        // The remaining sessions are discarded without unregistering from their items; those items
        // are discarded in the same step.
        studySessions.Clear();
        mediumState = ECfmLocationMediumState.Absent;
      }
    }

    /// <summary>
    /// Called on the watcher thread. Either dictionary may be null, and statistics for guids no
    /// longer in the map are ignored.
    /// </summary>
    internal void LocationInfoChanged(CfmLocationInfo info, Dictionary<Guid, CfmStudyAddOnStatistics> activeStatisticsByStudy, Dictionary<Guid, CfmStudyAddOnStatistics> trashedStatisticsByStudy)
    {
      lock (syncRoot)
      {
        // A report that arrives while no medium is present is dropped, so a late report cannot
        // restore the info of a disconnected medium.
        if (mediumState != ECfmLocationMediumState.Present)
        {
          return;
        }
        locationInfo = info;
        foreach (Dictionary<Guid, CfmStudyAddOnStatistics> statisticsByStudy in new[] { activeStatisticsByStudy, trashedStatisticsByStudy })
        {
          if (statisticsByStudy == null)
          {
            continue;
          }
          foreach (KeyValuePair<Guid, CfmStudyAddOnStatistics> statistics in statisticsByStudy)
          {
            CfmStudiesStorageItem item;
            if (studies.TryGetValue(statistics.Key, out item))
            {
              // The sizes and periods are written into the stored study info that GetStudies
              // returns.
              item.StudyInfo.ApproximateStudySizeBytes = statistics.Value.ApproximateStudySizeBytes;
              item.StudyInfo.ApproximateTotalStudyPeriod = statistics.Value.ApproximateTotalStudyPeriod;
              item.StudyInfo.ApproximateStudyRecordingPeriod = statistics.Value.ApproximateStudyRecordingPeriod;
            }
          }
        }
        NotifyOnLocationInfoChanged();
      }
    }

    #endregion

    #region ICfmLocation

    private static string SessionId
    {
      // Valid only on a thread running a service operation. Elsewhere OperationContext.Current is
      // null.
      get { return OperationContext.Current.SessionId; }
    }

    public void Initialize()
    {
      lock (syncRoot)
      {
        // Calling Initialize again in the same session replaces the stored callback.
        locationCallbacks[SessionId] = CfmCallbackChannel<ICfmLocationCallback>.Wrap(OperationContext.Current.GetCallbackChannel<ICfmLocationCallback>());
      }
    }

    public void Deinitialize()
    {
      lock (syncRoot)
      {
        locationCallbacks.Remove(SessionId);
      }
    }

    public ECfmLocationMediumState GetMediumState()
    {
      // Read without the lock.
      return mediumState;
    }

    public string SaveSnapshot(byte[] serializedImage, string description)
    {
      // The lock is held only while the path is chosen. The image is decoded and written outside
      // it, so other calls are not held up by the write.
      string filePath;
      lock (syncRoot)
      {
        CheckMediumWritable();
        // Uses local time as yyyyMMdd_HHmmss. GetNewFilePath appends _1, _2 and so on when the
        // name is taken.
        filePath = GetNewFilePath(string.Format("Snapshot_{0:yyyyMMdd_HHmmss}", DateTime.Now), ".png");
      }
      try
      {
        // Any format Image.FromStream can decode is accepted and saved again as PNG, with the
        // description set as metadata first.
        using (Image image = Image.FromStream(new MemoryStream(serializedImage)))
        {
          CfmSnapshotImageHelper.SetSnapshotMetadata(image, description);
          using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            image.Save(stream, ImageFormat.Png);
        }
      }
      catch (Exception ex)
      {
        log.Error("Cannot write the snapshot {0} <<{1}>>", filePath, ex.Message);
        // Decode, metadata and I/O failures all reach the client as the declared write fault; the
        // message goes only to the log.
        throw Fault(new CfmExceptionErrorWritingFile());
      }
      // Only the file name is returned, not the full path.
      return Path.GetFileName(filePath);
    }

    public string SaveReportData(DateTime reportTimeStamp, byte[] data, string description, int startIndex, int count, bool newFile, ECfmReportFileType fileType)
    {
      // The whole write is done under the lock, so chunks from concurrent calls are appended one
      // at a time.
      lock (syncRoot)
      {
        CheckMediumWritable();
        string filePath;
        // A new file is started when the caller asks for one, when this type has no remembered
        // file, or when that file has vanished. For example, a call with newFile true followed by
        // two with false produces one file holding all three chunks.
        if (newFile || !lastReportFiles.TryGetValue(fileType, out filePath) || !File.Exists(filePath))
        {
          // The extension is the enum member's name in lower case.
          filePath = GetNewFilePath(string.Format("Report_{0:yyyyMMdd_HHmmss}", reportTimeStamp), "." + fileType.ToString().ToLowerInvariant());
          // Remembered before writing, so it stays remembered even if the write below fails.
          lastReportFiles[fileType] = filePath;
        }
        try
        {
          using (FileStream stream = new FileStream(filePath, FileMode.Append, FileAccess.Write))
          {
            // Stream.Write throws for a startIndex/count range outside data, and that also becomes
            // the write fault.
            stream.Write(data, startIndex, count);
          }
        }
        catch (Exception ex)
        {
          log.Error("Cannot write the report {0} <<{1}>>", filePath, ex.Message);
          throw Fault(new CfmExceptionErrorWritingFile());
        }
        return Path.GetFileName(filePath);
      }
    }

    public CfmLocationInfo GetLocationInfo()
    {
      // Read without the lock.
      return locationInfo;
    }

    public CfmStudyInfo[] GetStudies()
    {
      lock (syncRoot)
      {
        // Lists active and trashed studies together, in dictionary order.
        return studies.Values.Select(item => item.StudyInfo).ToArray();
      }
    }

    public CfmStudyInfo[] GetArchiveQueue()
    {
      lock (syncRoot)
      {
        return studies.Values.Select(item => item.StudyInfo).Where(info => info.StudyFlags.ArchiveFlag == ECfmStudyFlagArchive.Queued).ToArray();
      }
    }

    public CfmStudyInfo GetStudyInfoByGuid(Guid studyGuid)
    {
      lock (syncRoot)
      {
        CfmStudiesStorageItem item;
        return studies.TryGetValue(studyGuid, out item) ? item.StudyInfo : null;
      }
    }

    public long GetFreeSpaceBytes()
    {
      ulong freeBytesAvailableToUser, totalNumberOfBytes, totalNumberOfFreeBytes;
      // The per-user figure is returned, which can be lower than the total free bytes under disk
      // quotas.
      return CfmFileSystemUtilities.GetDiskFreeSpaceEx(locationRootDirectory, out freeBytesAvailableToUser, out totalNumberOfBytes, out totalNumberOfFreeBytes)
        ? (long)freeBytesAvailableToUser : 0;
    }

    public void SendToTrash(Guid studyGuid)
    {
      lock (syncRoot)
      {
        CheckLocationWritable();
        // The study stays in the map, so GetStudies still lists it with the Trashed flag.
        ChangeStudyFlags(GetStudy(studyGuid), flags => flags.LifetimeFlag = ECfmStudyFlagLifetime.Trashed);
      }
    }

    public void RestoreFromTrash(Guid studyGuid)
    {
      lock (syncRoot)
      {
        CheckLocationWritable();
        ChangeStudyFlags(GetStudy(studyGuid), flags => flags.LifetimeFlag = ECfmStudyFlagLifetime.Active);
      }
    }

    /// <summary>
    /// Only a trashed study that no session holds is deleted: its directory is renamed to "~..."
    /// and the lazy deleter removes it.
    /// </summary>
    public void DeleteFromTrash(Guid studyGuid)
    {
      lock (syncRoot)
      {
        CheckLocationWritable();
        CfmStudiesStorageItem item = GetStudy(studyGuid);
        // The delete is refused unless all of these hold: the study is trashed, no session has it
        // open, and its directory could be renamed. In every refused case the study stays listed.
        if (item.StudyInfo.StudyFlags.LifetimeFlag != ECfmStudyFlagLifetime.Trashed || item.CurrentAccessLevel != ECfmStudyAccessLevel.NoConnections ||
            !MoveToLazyDeleter(CfmFileSystemUtilities.GetStudyDirectory(locationRootDirectory, item.StudyInfo, ECfmStudyPersistenceTarget.RegularStudy)))
        {
          throw Fault(new CfmExceptionCannotDeleteStudy());
        }
        // Removed only after the rename succeeded.
        studies.Remove(studyGuid);
        OnStudiesChanged();
      }
    }

    public void AddToArchiveQueue(Guid studyGuid)
    {
      lock (syncRoot)
      {
        ChangeStudyFlags(GetStudy(studyGuid), flags => flags.ArchiveFlag = ECfmStudyFlagArchive.Queued);
      }
    }

    public void RemoveFromArchiveQueue(Guid studyGuid)
    {
      lock (syncRoot)
      {
        ChangeStudyFlags(GetStudy(studyGuid), flags => flags.ArchiveFlag = ECfmStudyFlagArchive.New);
      }
    }

    #endregion

    #region Helpers

    private static FaultException<T> Fault<T>(T detail) where T : Exception
    {
      // The detail's message becomes the fault reason, and the typed detail matches the
      // operation's FaultContract.
      return new FaultException<T>(detail, detail.Message);
    }

    private static FaultException Fault(string reason)
    {
      // Used where no fault type is declared; the client receives only the reason text.
      return new FaultException(reason);
    }

    private CfmStudiesStorageItem GetStudy(Guid studyGuid)
    {
      CfmStudiesStorageItem item;
      // Callers hold syncRoot. An unknown guid and an absent or loading medium both give this same
      // untyped fault.
      if (mediumState != ECfmLocationMediumState.Present || !studies.TryGetValue(studyGuid, out item))
      {
        throw Fault(string.Format("Study {0} is not on this location", studyGuid));
      }
      return item;
    }

    /// <summary>
    /// A location configured read-only refuses the access; a write-protected medium refuses as
    /// the medium.
    /// </summary>
    private void CheckLocationWritable()
    {
      if (locationConfiguration.IsReadonly)
      {
        throw Fault(new CfmExceptionReadonlyAccessError());
      }
      CheckMediumWritable();
    }

    private void CheckMediumWritable()
    {
      // Also refuses unless the state is Present, so writes during Loading or after a disconnect
      // fault as a read-only medium.
      if (isMediumReadonly || locationConfiguration.IsReadonly || mediumState != ECfmLocationMediumState.Present)
      {
        throw Fault(new CfmExceptionReadonlyMedium());
      }
    }

    /// <summary>
    /// The flags are part of the study directory's name, so the directory is renamed with them.
    /// </summary>
    private void ChangeStudyFlags(CfmStudiesStorageItem item, Action<CfmStudyFlags> change)
    {
      CfmStudyInfo studyInfo = item.StudyInfo;
      // The old flags are copied before change edits the live object, so they can be put back.
      CfmStudyFlags oldFlags = new CfmStudyFlags(studyInfo.StudyFlags.LifetimeFlag, studyInfo.StudyFlags.ArchiveFlag);
      // Computed before the change because the directory name depends on the flags.
      string oldDirectory = CfmFileSystemUtilities.GetStudyDirectory(locationRootDirectory, studyInfo, ECfmStudyPersistenceTarget.RegularStudy);
      change(studyInfo.StudyFlags);
      string newDirectory = CfmFileSystemUtilities.GetStudyDirectory(locationRootDirectory, studyInfo, ECfmStudyPersistenceTarget.RegularStudy);
      try
      {
        // When the change leaves the flags as they were, the name is unchanged and nothing is
        // moved.
        if (oldDirectory != newDirectory)
        {
          Directory.Move(oldDirectory, newDirectory);
        }
      }
      catch (Exception ex)
      {
        // On a failed move the in-memory flags are restored so they still match the directory name
        // on disk.
        studyInfo.StudyFlags = oldFlags;
        throw Fault(ex.Message);
      }
      // Reached only after a successful move.
      item.UpdateStudyInfo(studyInfo);
      OnStudiesChanged();
    }

    private bool MoveToLazyDeleter(string directory)
    {
      try
      {
        // A directory that is already gone counts as handed over.
        if (Directory.Exists(directory))
        {
          // For <root>\<name> the new path is <root>\~<32 hex digits><name>. The fresh "N"-format
          // guid has no dashes and keeps repeated hand-offs of the same name apart.
          Directory.Move(directory, Path.Combine(Path.GetDirectoryName(directory), "~" + Guid.NewGuid().ToString("N") + Path.GetFileName(directory)));
        }
        return true;
      }
      catch (Exception ex)
      {
        log.Error("Cannot hand {0} to the lazy deleter <<{1}>>", directory, ex.Message);
        return false;
      }
    }

    private string GetNewFilePath(string baseName, string extension)
    {
      string filePath = Path.Combine(locationRootDirectory, baseName + extension);
      // For example, if Snapshot_X.png and Snapshot_X_1.png exist, the loop returns
      // Snapshot_X_2.png.
      for (int i = 1; File.Exists(filePath); i++)
      {
        filePath = Path.Combine(locationRootDirectory, string.Format("{0}_{1}{2}", baseName, i, extension));
      }
      return filePath;
    }

    private void OnStudiesChanged()
    {
      // Clients get the new list at once. Sizes follow after the watcher's refresh, through
      // LocationInfoChanged.
      NotifyOnStudiesListChanged();
      if (watcher != null)
      {
        watcher.EnforceRefresh();
      }
    }

    /// <summary>
    /// The callbacks are CfmCallbackChannel wrappers, which finish each call themselves; a dead
    /// channel throws from Begin and is dropped.
    /// </summary>
    private void NotifyOnMediumStateChanged()
    {
      ECfmLocationMediumState state = mediumState;
      NotifyLocationCallbacks(callback => callback.BeginOnMediumStateChanged(state, null, null));
    }

    private void NotifyOnLocationInfoChanged()
    {
      CfmLocationInfo info = locationInfo;
      NotifyLocationCallbacks(callback => callback.BeginOnLocationInfoChanged(info, null, null));
    }

    private void NotifyOnStudiesListChanged()
    {
      // The list is built once, and the same array goes to every client.
      CfmStudyInfo[] studiesList = studies.Values.Select(item => item.StudyInfo).ToArray();
      NotifyLocationCallbacks(callback => callback.BeginOnStudiesListChanged(studiesList, null, null));
    }

    private void NotifyLocationCallbacks(Action<ICfmLocationCallback> begin)
    {
      // Iterates over a copy because failing entries are removed from the dictionary inside the
      // loop.
      foreach (KeyValuePair<string, ICfmLocationCallback> callback in locationCallbacks.ToList())
      {
        try
        {
          begin(callback.Value);
        }
        catch (Exception ex)
        {
          log.Error("Attempt to Async call a location callback failed - removing. <<{0}>>", ex.Message);
          locationCallbacks.Remove(callback.Key);
        }
      }
    }

    #endregion
  }
}
