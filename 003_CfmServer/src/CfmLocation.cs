using System;
using System.ServiceModel;
using CfmShared.Data;
using CfmShared.Errors;
using CfmShared.Exceptions;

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

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmLocationInfo GetLocationInfo();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyInfo[] GetStudies();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyInfo[] GetArchiveQueue();

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    CfmStudyInfo GetStudyInfoByGuid(Guid studyGuid);

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    long GetFreeSpaceBytes();

    /// <summary>
    /// Faults when the access is read-only or the medium is read-only.
    /// </summary>
    [OperationContract(IsInitiating = false, IsTerminating = false)]
    [FaultContract(typeof(CfmExceptionReadonlyAccessError))]
    [FaultContract(typeof(CfmExceptionReadonlyMedium))]
    void SendToTrash(Guid studyGuid);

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

    [OperationContract(IsInitiating = false, IsTerminating = false)]
    void AddToArchiveQueue(Guid studyGuid);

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
    void EndOnMediumStateChanged(IAsyncResult iar);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnLocationInfoChanged(CfmLocationInfo locationInfo, AsyncCallback callback, object o);
    void EndOnLocationInfoChanged(IAsyncResult iar);

    [OperationContract(AsyncPattern = true, IsOneWay = true)]
    IAsyncResult BeginOnStudiesListChanged(CfmStudyInfo[] studiesList, AsyncCallback callback, object o);
    void EndOnStudiesListChanged(IAsyncResult iar);
  }


}
