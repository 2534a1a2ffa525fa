/*
 * Wraps a headbox implementation loaded at run time and connects its output to a study writer for
 * one study session. The constructor loads the implementation assembly from beside the calling
 * assembly and casts the created object to its control and event interfaces. It then builds a
 * chain in which each stage listens to the one before it: headbox, physiology adaptor, Laplacian
 * preprocessor, server-side processor. Processor events, and the headbox's firmware-upload and
 * headbox-check events, are forwarded to the study writer along with the stored session id.
 * Control calls go straight to the headbox, and Dispose releases the headbox control.
 */
using System;
using System.IO;
using System.Reflection;

using CfmShared;
using CfmShared.Data;
using CfmShared.Headbox;
using CfmShared.Processor;

using NLog;

namespace CfmServer.Signal
{
    /// <summary>
    /// Class encapsulates interaction with headbox and the processing of acquired samples.
    /// </summary>
    /// <remarks>
    /// Headbox is the piece of hardware that connects to the electrodes on the patient and
    /// acquires sampled data. This class created an internal pipeline / data path that
    /// represents how the signal data travels from the headbox to its final destination (ex. local device).
    /// </remarks>
    public class CfmHeadboxDataPath : ICfmDataPathControl, IDisposable
    {
        #region Members

        private static readonly NLog.Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The single object created from the headbox DLL; the two control fields and the adaptor
        /// and extra-event subscriptions all reach it through different interfaces.
        /// </summary>
        private object logicalHeadbox;
        private ICfmInternalLogicalHeadboxControl internalLogicalHeadboxControl;
        private ICfmDataPathControl samplingControl;

        private CfmLaplacianPreprocessor laplacianPreprocessor;
        private CfmPhysiologyAdaptor physiologyAdaptor;
        private CfmProcessor processor;

        /// <summary>
        /// End of the processing chain; the study writer receives its events, not the raw headbox
        /// events.
        /// </summary>
        private ICfmDataPathEvents dataevents;
        /// <summary>
        /// Firmware-upload and headbox-check events come straight from the headbox and bypass the
        /// processing chain.
        /// </summary>
        private ICfmExtraEvents extraevents;

        private String logicalHeadboxImplementationDll;

        private ICfmStudyWriter studyWriter;
        /// <summary>
        /// Passed with every study writer call so the writer can tell which session the data
        /// belongs to.
        /// </summary>
        private String studySessionId;

        #endregion

        #region Class methods

        internal CfmHeadboxDataPath(ICfmStudyWriter studyWriter, String studySessionId, 
            String logicalHeadboxImplementationDll, System.Globalization.CultureInfo messageCulture)
        {
            this.studyWriter = studyWriter;
            this.studySessionId = studySessionId;
            this.logicalHeadboxImplementationDll = logicalHeadboxImplementationDll;

            // The created object must implement ICfmInternalLogicalHeadboxControl,
            // ICfmDataPathControl, ICfmDataPathEvents and ICfmExtraEvents; otherwise a cast below
            // throws InvalidCastException.
            this.logicalHeadbox = CreateLogicalHeadbox(this.logicalHeadboxImplementationDll);
            this.internalLogicalHeadboxControl = (ICfmInternalLogicalHeadboxControl)this.logicalHeadbox;
            this.samplingControl = (ICfmDataPathControl)this.logicalHeadbox;
            // Stages are built upstream first and each one receives the stage before it, so the
            // chain is wired outwards from the headbox.
            this.physiologyAdaptor = new CfmPhysiologyAdaptor((ICfmDataPathEvents)this.logicalHeadbox);
            this.laplacianPreprocessor = new CfmLaplacianPreprocessor(this.physiologyAdaptor);

            // The processor receives the message culture and sits last in the chain, after the
            // Laplacian stage.
            this.processor = new CfmProcessorServerSide(this.laplacianPreprocessor, messageCulture);

            this.dataevents = this.processor;

            // Subscribed during construction, before StartSampling can be called on this object,
            // so the writer receives every event from the start.
            this.dataevents.SamplingDataStarted += new EventHandler<CfmEventArgsSamplingStarted>(ProcessorEvents_SamplingDataStarted);
            this.dataevents.SamplingDataArrived += new EventHandler<CfmEventArgsDataFrame>(ProcessorEvents_SamplingDataArrived);
            this.dataevents.UnexpectedStopSampling += new EventHandler<CfmEventArgsSamplingStarted>(ProcessorEvents_UnexpectedStopSampling);
            this.dataevents.SamplingDataStopped += new EventHandler<EventArgs>(ProcessorEvents_SamplingDataStopped);

            this.extraevents = (ICfmExtraEvents)this.logicalHeadbox;

            this.extraevents.FirmwareUploadEvent += new EventHandler<CfmEventArgsFirmwareUpload>(ExtraEvents_FirmwareUploadEvent);
            this.extraevents.HeadboxCheckEvent += new EventHandler<CfmEventArgsHeadboxCheck>(ExtraEvents_HeadboxCheckEvent);
        }

        private void ProcessorEvents_SamplingDataStarted(object sender, CfmEventArgsSamplingStarted e)
        {
            this.studyWriter.ProcessOnSamplingStarted(this.studySessionId, e.SavedConfigurationId, e.DataPathConfigurationXml);
        }

        private void ProcessorEvents_SamplingDataArrived(object sender, CfmEventArgsDataFrame e)
        {
            this.studyWriter.ProcessOnSamplingDataArrived(this.studySessionId, e.EventPayload);
        }

        private void ProcessorEvents_UnexpectedStopSampling(object sender, CfmEventArgsSamplingStarted e)
        {
            this.studyWriter.ProcessOnUnexpectedStopSampling(this.studySessionId, e.SavedConfigurationId, e.DataPathConfigurationXml);
        }

        private void ProcessorEvents_SamplingDataStopped(object sender, EventArgs e)
        {
            this.studyWriter.ProcessOnSamplingStopped(this.studySessionId);
        }

        private void ExtraEvents_FirmwareUploadEvent(object sender, CfmEventArgsFirmwareUpload e)
        {
            this.studyWriter.ProcessOnFirmwareUploadEvent(this.studySessionId, e.totalsize, e.readbytes, e.okstatus, e.finished);
        }

        private void ExtraEvents_HeadboxCheckEvent(object sender, CfmEventArgsHeadboxCheck e)
        {
            this.studyWriter.ProcessOnHeadboxCheckEvent(this.studySessionId, e.okstatus, e.finished);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Resolves the DLL name against the folder of the calling assembly's file and loads it
        /// with LoadFrom. It then creates the fixed type CfmLogicalHeadbox.CfmLogicalHeadbox
        /// through its public parameterless constructor; Assembly.CreateInstance returns null if
        /// that type is not found.
        /// </summary>
        private object CreateLogicalHeadbox(String logicalHeadboxAssemblyName)
        {
            String logicalHeadboxDllPath = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), logicalHeadboxAssemblyName);

            Assembly logicalHeadboxAssembly = Assembly.LoadFrom(logicalHeadboxDllPath);

            return logicalHeadboxAssembly.CreateInstance("CfmLogicalHeadbox.CfmLogicalHeadbox");
        }

        #endregion

        #region ICfmHeadboxController members

        public Boolean IsConnected
        {
            get { return this.internalLogicalHeadboxControl.IsConnected; }
        }

        public Boolean OpenConnection()
        {
            return this.internalLogicalHeadboxControl.OpenConnection();
        }

        public void CloseConnection()
        {
            this.internalLogicalHeadboxControl.CloseConnection();
        }

        public Boolean IsFirmwareUpdateRequired()
        {
            return this.internalLogicalHeadboxControl.IsFirmwareRequired();
        }

        public void UploadFirmware()
        {
            this.internalLogicalHeadboxControl.DoFirmwareUpdate();
        }

        public void HeadboxCheck()
        {
            this.internalLogicalHeadboxControl.DoHeadboxCheck();
        }

        /// <summary>
        /// Only tells the headbox to start; the handlers above receive whatever the end of the
        /// chain raises.
        /// </summary>
        public void StartSampling(Byte savedConfigurationId, String dataPathConfiguration)
        {
            this.samplingControl.StartSampling(savedConfigurationId, dataPathConfiguration);
        }

        public void StopSampling()
        {
            this.samplingControl.StopSampling();
        }

        #endregion

        #region IDisposable members
        #region Disposal flag

        private bool disposed = false;
        #endregion

        #region Public interface

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Protected members

        /// <summary>
        /// Managed cleanup runs only when called from Dispose, not from the finalizer; the flag is
        /// set either way, so later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // get rid of managed resources
                    // call Dispose of member variables
                    this.DisposeCleanup();
                }
            }
            this.disposed = true;
        }
        #endregion

        #region Finalizer

        ~CfmHeadboxDataPath()
        {
            Dispose(false);
        }
        #endregion

        #region Private helpers

        /// <summary>
        /// Only the headbox control is released, and only if it implements IDisposable; the field
        /// is cleared afterwards.
        /// </summary>
        private void DisposeCleanup()
        {
            log.Debug("Dispose");

            IDisposable disposableLogicalHeadboxControl = this.internalLogicalHeadboxControl as IDisposable;
            if (disposableLogicalHeadboxControl != null)
            {
                disposableLogicalHeadboxControl.Dispose();
            }
            this.internalLogicalHeadboxControl = null;
        }
        #endregion
        #endregion
    }
}
