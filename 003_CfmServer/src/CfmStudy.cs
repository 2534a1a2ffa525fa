using System;
using System.ServiceModel;
using CfmShared.Data;
using CfmShared.Exceptions;
using CfmShared.Errors;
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

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    int GetNumberOfExternalConnections();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    DateTime GetServerTime();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    bool IsHeadboxConfigured();

    /// <summary>
    /// Can fault with access denied when the headbox is already held elsewhere.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionSuccessiveAccessDenied))]
    bool OpenHeadbox();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    bool IsFirmwareUpdateRequired();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void UploadFirmware();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void HeadboxCheck();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void StartSampling(byte savedConfigurationId, string dataPathConfiguration);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void StopSampling();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void CloseHeadbox();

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

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyContent GetStudyContent(string[] streamFilter, DateTime startFromTime);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmDataFrame[] GetStudyDataForTimeFrame(string streamId, CfmTimeInterval streamTimeFrame);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmDataFrame GetStudyDataForFile(string streamId, CfmDataStreamFileInfo fileInfo);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionErrorReadingFile))]
    byte[] ReadFile(string streamId, CfmDataStreamFileInfo fileInfo);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionErrorWritingFile))]
    void WriteFile(string streamId, CfmDataStreamFileInfo fileInfo, byte[] fileContent);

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

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    void UpdateDiscreteStreamItems(CfmDataFrame container);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    void DeleteDiscreteStreamItems(CfmDataFrame container);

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
    void ProcessOnSamplingDataArrived(string sessionId, CfmDataFrame frameToWrite);
    void ProcessOnSamplingStarted(string sessionId, byte savedConfigurationId, string dataPathConfiguration);
    void ProcessOnUnexpectedStopSampling(string sessionId, byte savedConfigurationId, string dataPathConfiguration);
    void ProcessOnSamplingStopped(string sessionId);
    void ProcessOnFirmwareUploadEvent(string sessionId, int totalsize, int readbytes, bool okstatus, bool finished);
    void ProcessOnHeadboxCheckEvent(string sessionId, bool okstatus, bool finished);
  }
}

namespace CfmServer.Storage
{
  /// <summary>
  /// Says whether data is stored as an ordinary study or as a destination study.
  /// </summary>
  internal enum ECfmStudyPersistenceTarget
  {
    RegularStudy,
    DestinationStudy,
  }
}
