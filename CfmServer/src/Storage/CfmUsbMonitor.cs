/*
 * Hosts a USB drive monitor form in a message loop on its own lowest-priority thread and
 * republishes its device-list changes as drive-list events. Stopping waits for the form's handle,
 * runs Stop on that thread, and WaitForStop then joins it.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using SyreRex.DriveMonitor;
using ZalrorioWinApiHelpers;
using NLog;

namespace CfmServer.Storage
{
  internal class CfmUsbMonitor
  {
    public event EventHandler<CfmEventArgsUsbDriveList> UsbDriveListChanged;

    public CfmUsbMonitor()
    {
      //Empty constructor 
    }

    public void StartWatching()
    {
      // Reset before the thread starts so that a later StopWatching cannot pass on a signal left
      // over from an earlier run.
      monitorReady.Reset();
      watcherThread = new Thread(WatcherThreadEntry);
      watcherThread.Priority = ThreadPriority.Lowest;
      watcherThread.Start();
    }

    public void StopWatching()
    {
      // Waits until the watcher thread has created the monitor and its handle.
      if (watcherThread != null)
        monitorReady.WaitOne();
      if (usbDriveMonitor != null)
      {
        try
        {
          UsbDriveMonitor.StopDelegate stopMonitor = () =>
          {
            usbDriveMonitor.Stop();
          };
          // Invoke runs Stop on the thread that owns the form's handle rather than on the caller's
          // thread.
          usbDriveMonitor.Invoke(stopMonitor);
        }
        catch (Exception e)
        {
          log.Error("CfmUsbMonitor.StopWatching threw an exception. <<{0}>>", e.Message);
        }
      }
    }

    public void WaitForStop()
    {
      if (watcherThread != null)
        watcherThread.Join();
    }

    private void WatcherThreadEntry()
    {
      LogManager.GetCurrentClassLogger().Debug("@@@@@@@@@@@@@ Thread from {0} id {1} started",
        "CfmUsbMonitor, WatcherThreadEntry", WinApi.GetCurrentThreadId());

      usbDriveMonitor = new UsbDriveMonitor();
      usbDriveMonitor.UsbDeviceListChanged += usbDriveMonitor_UsbDeviceListChanged;
      // Either this event or the check below signals readiness, so StopWatching is released
      // whether the handle appears before or after subscription.
      usbDriveMonitor.HandleCreated += (sender, e) => monitorReady.Set();
      if (usbDriveMonitor.IsHandleCreated)
        monitorReady.Set();

      // Blocks here while the form's message loop runs; the finished log line and WaitForStop's
      // Join return only after the loop exits.
      Application.Run(usbDriveMonitor);
      LogManager.GetCurrentClassLogger().Debug("@@@@@@@@@@@@@ Thread from {0} id {1} finished",
        "CfmUsbMonitor, WatcherThreadEntry", WinApi.GetCurrentThreadId());
    }

    private void usbDriveMonitor_UsbDeviceListChanged(object sender, EventArgs e)
    {
      // Copied to a local so that a subscriber removed between the null check and the call cannot
      // cause a null invocation.
      EventHandler<CfmEventArgsUsbDriveList> handler = UsbDriveListChanged;
      if (handler != null)
        handler(this, new CfmEventArgsUsbDriveList(usbDriveMonitor.UsbDrives));
    }

    private Thread watcherThread;
    private UsbDriveMonitor usbDriveMonitor;
    private readonly ManualResetEvent monitorReady = new ManualResetEvent(false);
    private static readonly Logger log = LogManager.GetCurrentClassLogger();
  }
}
