/*
 * Keeps a list of ready drives that sit on a USB bus. It uses a hidden, borderless window that
 * receives Windows device-change broadcasts. Start creates the window handle and launches a first
 * scan, and each volume arrival or removal triggers another. Each scan enumerates drives on a
 * thread-pool thread and asks each candidate volume for its storage bus type through a device I/O
 * control query. The result is handed back to the window's thread, where UsbDrives is replaced and
 * UsbDeviceListChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

namespace SyreRex.DriveMonitor
{
    public class UsbDriveMonitor : Form
    {
        #region Private constants

        // From Windows.h
        #region const values defined in Windows.h

        private const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Event codes carried in the message's WParam; only completed arrivals and removals lead
        /// to a rescan.
        /// </summary>
        private const UInt32 DBT_DEVICEARRIVAL =        0x00008000;
        private const UInt32 DBT_DEVICEREMOVECOMPLETE = 0x00008004;
        /// <summary>
        /// Device-type codes read from the broadcast header at LParam; only volume notifications
        /// are acted on.
        /// </summary>
        private const UInt32 DBT_DEVTYP_VOLUME =        0x00000002;
        private const UInt32 DBT_DEVTYP_NET =           0x00000004;

        /// <summary>
        /// Volume flags: a volume broadcast with neither bit set is a physical volume, not a media
        /// change in an existing drive or a network volume.
        /// </summary>
        private const ushort DBTF_MEDIA = 0x0001;
        private const ushort DBTF_NET =   0x0002;

        private const uint GENERIC_READ =           0x80000000;
        private const uint GENERIC_WRITE =          0x40000000;
        private const uint FILE_SHARE_READ =        0x00000001;
        private const uint FILE_SHARE_WRITE =       0x00000002;
        private const uint OPEN_EXISTING =          0x00000003;
        private const int INVALID_HANDLE_VALUE =    -1;

        private const uint FILE_DEVICE_MASS_STORAGE = 0x0000002d;
        private const uint IOCTL_STORAGE_BASE =       FILE_DEVICE_MASS_STORAGE;
        private const uint METHOD_BUFFERED =          0;
        private const uint FILE_ANY_ACCESS =          0;

        #endregion
        #endregion

        #region Private pInvoke structures

        /// <summary>
        /// Input to the property query; PropertyId set to StorageDeviceProperty with a standard
        /// query type asks for the device descriptor.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class STORAGE_PROPERTY_QUERY
        {
            public STORAGE_PROPERTY_ID  PropertyId;
            public STORAGE_QUERY_TYPE   QueryType;
            public byte                 AdditionalParameters;
        }

        /// <summary>
        /// Fixed head of the device descriptor that the query fills. Only BusType is read, and the
        /// offset fields, which locate strings past this fixed part, are never followed.
        /// RawDeviceProperties stands only for the first byte of a variable-length tail.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class STORAGE_DEVICE_DESCRIPTOR
        {
            public uint                 Version;
            public uint                 Size;
            public byte                 DeviceType;
            public byte                 DeviceTypeModifier;
            public byte                 RemovableMedia;
            public byte                 CommandQueueing;
            public Int32                VerdorIdOffset;
            public uint                 ProductIdOffset;
            public uint                 ProductRevisionOffset;
            public uint                 SerialNumberOffset;
            public STORAGE_BUS_TYPE     BusType;
            public uint                 RawPropertiesLength;
            public byte                 RawDeviceProperties;
        }

        /// <summary>
        /// Volume broadcast laid out as in the Windows headers: size, device type and reserved
        /// words, then the drive-letter bitmask (bit 0 is A) and the flags. Only dbcv_flags is
        /// inspected; the mask is unused because every event triggers a full rescan.
        /// </summary>
        private struct DEV_BROADCAST_VOLUME
        {
            public UInt32 dbcv_size;
            public UInt32 dbcv_devicetype;
            public UInt32 dbcv_reserved;
            public UInt32 dbcv_unitmask;
            public UInt16 dbcv_flags;
        }

        #endregion

        #region Private pInvoke enumerations

        /// <summary>
        /// Matches FindAllUsbDrives so the scan can run through the delegate's BeginInvoke on a
        /// thread-pool thread and its result be collected with EndInvoke.
        /// </summary>
        private delegate DriveInfo[] FindAllUsbDrivesAsyncCaller();

        #endregion

        #region Private pInvoke extern functions

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr CreateFile(
                        string lpFileName,
                        uint dwDesiredAccess,
                        uint dwShareMode,
                        IntPtr lpSecurityAttributes,
                        uint dwCreationDisposition,
                        uint dwFlagsAndAttributes,
                        IntPtr hTemplateFile);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int DeviceIoControl(
                        IntPtr hDevice,
                        uint dwIoControlCode,
                        STORAGE_PROPERTY_QUERY query,
                        uint nInBufferSize,
                        STORAGE_DEVICE_DESCRIPTOR deviceDescriptor,
                        uint nOutBufferSize,
                        out uint lpBytesReturned,
                        IntPtr lpOverlapped );

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern uint GetLastError();

        /// <summary>
        /// Packs an I/O control code as the Windows headers do: device type in bits 16 and up,
        /// access in bits 14-15, function in bits 2-13 and method in bits 0-1.
        /// </summary>
        private static UInt32 CTL_CODE(UInt32 DeviceType, UInt32 Function, UInt32 Method, UInt32 Access)
        {
            return (((DeviceType) << 16) | ((Access) << 14) | ((Function) << 2) | (Method));
        }

        #endregion

        /// <summary>
        /// Bus types reported in the descriptor; BusTypeUsb is the only value compared.
        /// </summary>
        private enum STORAGE_BUS_TYPE
        {
            BusTypeUnknown =        0x00,
            BusTypeScsi =           0x01,
            BusTypeAtapi =          0x02,
            BusTypeAta =            0x03,
            BusType1394 =           0x04,
            BusTypeSsa =            0x05,
            BusTypeFibre =          0x06,
            BusTypeUsb =            0x07,
            BusTypeRAID =           0x08,
            BusTypeMaxReserved =    0x7F
        }

        private enum STORAGE_PROPERTY_ID
        {
            StorageDeviceProperty =  0,
            StorageAdapterProperty = 1
        }

        private enum STORAGE_QUERY_TYPE
        {
            PropertyStandardQuery =  0,
            PropertyExistedQuery =   1,
            PropertyMaskQuery =      2,
            PropertyQueryMaxDefined= 3
        }

        public delegate void StopDelegate();

        /// <summary>
        /// Raised on the window's thread after every completed scan, whether or not the list
        /// actually differs.
        /// </summary>
        public event System.EventHandler UsbDeviceListChanged;

        /// <summary>
        /// Worked through CTL_CODE: 0x2D &lt;&lt; 16 = 0x2D0000, 0x500 &lt;&lt; 2 = 0x1400, and
        /// method and access are 0, giving 0x2D1400.
        /// </summary>
        private static UInt32 IOCTL_STORAGE_QUERT_PROPERTY = CTL_CODE(IOCTL_STORAGE_BASE, 0x0500, METHOD_BUFFERED, FILE_ANY_ACCESS);

        /// <summary>
        /// Builds a borderless, zero-size window placed off-screen and kept out of the taskbar; it
        /// only needs a handle that receives broadcast messages.
        /// </summary>
        public UsbDriveMonitor()
        {
            this.Text = "UsbDriveMonitorWindow";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Size = System.Drawing.Size.Empty;
            this.Location = new System.Drawing.Point(-1, -1);
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Null until the first scan completes; each scan replaces the whole array on the window's
        /// thread.
        /// </summary>
        public DriveInfo[] UsbDrives { get; private set; }

        /// <summary>
        /// The handle must exist before device messages can arrive and before the scan callback can
        /// post back with BeginInvoke. CreateHandle provides it without showing the form.
        /// </summary>
        public void Start()
        {
            if(!this.IsHandleCreated)
            {
                this.CreateHandle();
            }

            FindAllUsbDrivesAsync();

            System.Diagnostics.Trace.TraceInformation("Start, UsbDriveMonitor started.");
        }

        /// <summary>
        /// A scan still running when the form is disposed is dropped by the IsDisposed check in its
        /// callback.
        /// </summary>
        public void Stop()
        {
            this.Close();
        }

        /// <summary>
        /// Narrows device-change broadcasts down to volume arrival and removal, then passes every
        /// message on to the base handler.
        /// </summary>
        protected override void WndProc(ref Message msg)
        {
            switch (msg.Msg)
            {
                case WM_DEVICECHANGE:
                    {
                        int iEventType = msg.WParam.ToInt32();

                        if (iEventType == DBT_DEVICEARRIVAL || iEventType == DBT_DEVICEREMOVECOMPLETE)
                        {
                            // LParam points to a broadcast header whose second 32-bit field, at
                            // byte offset 4, is the device type. It is read first because only
                            // volume broadcasts have the DEV_BROADCAST_VOLUME layout.
                            int iDeviceType = Marshal.ReadInt32(msg.LParam, 4);
                            if (iDeviceType == DBT_DEVTYP_VOLUME)
                            {
                                DEV_BROADCAST_VOLUME vol = (DEV_BROADCAST_VOLUME)
                                        Marshal.PtrToStructure(msg.LParam, typeof(DEV_BROADCAST_VOLUME));
                                // Zero flags means neither DBTF_MEDIA nor DBTF_NET is set. That is
                                // a volume appearing or disappearing, as when a stick is plugged
                                // or pulled, rather than a disc change or a network share.
                                if (vol.dbcv_flags == 0)
                                {
                                    DeviceChanged(iEventType == DBT_DEVICEARRIVAL);
                                }
                            }
                        }
                        break;
                    }
                default:
                    break;
            }

            base.WndProc(ref msg);

        }

        private void DeviceChanged(bool arrival)
        {
            System.Diagnostics.Trace.TraceInformation("DeviceChanged: {0}", arrival ? "arrival" : "removal");
            // The direction is only logged; arrival and removal both lead to the same full rescan.
            FindAllUsbDrivesAsync();
        }

        /// <summary>
        /// Returns at once while FindAllUsbDrives runs on a thread-pool thread and
        /// FindAllUsbDrivesAsyncCallback receives its completion. Overlapping calls run independent
        /// scans, and whichever callback runs last sets UsbDrives.
        /// </summary>
        private void FindAllUsbDrivesAsync()
        {
            FindAllUsbDrivesAsyncCaller caller = new FindAllUsbDrivesAsyncCaller(FindAllUsbDrives);
            caller.BeginInvoke(FindAllUsbDrivesAsyncCallback, null);
        }

        /// <summary>
        /// First called on the worker thread when the scan ends. It reposts itself to the window's
        /// thread and collects the result only there, so UsbDrives and the event are touched on one
        /// thread.
        /// </summary>
        private void FindAllUsbDrivesAsyncCallback(IAsyncResult asyncResult)
        {
            // Once disposed there is no handle to post to, so the result is discarded.
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                BeginInvoke(new AsyncCallback(FindAllUsbDrivesAsyncCallback), asyncResult);
                return;
            }
            
            // The delegate that started the scan is recovered from the async result because
            // EndInvoke must be called on that same delegate instance.
            FindAllUsbDrivesAsyncCaller caller =
                    (asyncResult as System.Runtime.Remoting.Messaging.AsyncResult).AsyncDelegate as FindAllUsbDrivesAsyncCaller;

            if (caller != null)
            {
                this.UsbDrives = caller.EndInvoke(asyncResult);
                this.OnUsbDeviceListChanged();

                System.Diagnostics.Trace.TraceInformation("FindAllUsbDrivesAsyncCallback, found {0} usb drives", this.UsbDrives.Length);
            }
        }

        private void OnUsbDeviceListChanged()
        {
            if (this.UsbDeviceListChanged != null)
            {
                this.UsbDeviceListChanged(this, System.EventArgs.Empty);
            }
        }
        

        /// <summary>
        /// Runs synchronously and can also be called directly. Drives are kept only if they have a
        /// root path, report Removable or Fixed, sit on a USB bus and are ready; if none match, the
        /// array is empty. Fixed is accepted so USB disks that report as fixed are kept too.
        /// </summary>
        public static DriveInfo[] FindAllUsbDrives()
        {
            List<DriveInfo> usbDrives = new List<DriveInfo>();

            DriveInfo[] drives = DriveInfo.GetDrives();

            foreach (DriveInfo drive in drives)
            {
                if ((drive.RootDirectory != null && !string.IsNullOrEmpty(drive.RootDirectory.FullName))
                    && (drive.DriveType == DriveType.Removable || drive.DriveType == DriveType.Fixed))
                {
                    // IsUsbDrive is checked first, so IsReady is queried only for USB drives. A
                    // drive without media, such as an empty card-reader slot, is left out.
                    if (IsUsbDrive(drive.RootDirectory.FullName) && drive.IsReady)
                    {
                        usbDrives.Add(drive);
                    }
                }
            }

            return usbDrives.ToArray();
        }

        /// <summary>
        /// Opens the volume for the given root and asks its driver for the standard device
        /// descriptor, answering true only when the reported bus is USB. Null or empty input
        /// throws, and failure to open or query logs the error and returns false.
        /// </summary>
        public static bool IsUsbDrive(string driveRoot)
        {
            if (string.IsNullOrEmpty(driveRoot))
            {
                throw new ArgumentNullException();
            }

            // Starts as the invalid value so the finally block can tell whether there is a handle
            // to close.
            IntPtr hDrive = new IntPtr(INVALID_HANDLE_VALUE);

            try
            {
                driveRoot.Trim();
                // Only the first character is used: a root of E:\ gives the path \\?\E:, which
                // opens the volume itself rather than its root directory.
                string devicePath = string.Format(@"\\?\{0}:", driveRoot[0]);

                // Read access with shared read and write lets the volume be opened while other
                // processes are using it.
                hDrive = CreateFile(
                                devicePath,
                                GENERIC_READ,
                                FILE_SHARE_READ | FILE_SHARE_WRITE,
                                IntPtr.Zero,
                                OPEN_EXISTING,
                                0,
                                IntPtr.Zero);

                if (hDrive.ToInt32() == INVALID_HANDLE_VALUE)
                {
                    System.Diagnostics.Trace.TraceError("IsUsbDrive: failed to call CreateFile {0}, error: {1}", devicePath, GetLastError());
                    return false;
                }

                STORAGE_PROPERTY_QUERY query = new STORAGE_PROPERTY_QUERY();
                query.PropertyId = STORAGE_PROPERTY_ID.StorageDeviceProperty;
                query.QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery;

                STORAGE_DEVICE_DESCRIPTOR deviceDescriptor = new STORAGE_DEVICE_DESCRIPTOR();

                UInt32 dwOutBytes = 0;

                if (DeviceIoControl(
                                    hDrive,
                                    IOCTL_STORAGE_QUERT_PROPERTY,
                                    query,
                                    (uint)Marshal.SizeOf(query),
                                    deviceDescriptor,
                                    (uint)Marshal.SizeOf(deviceDescriptor),
                                    out dwOutBytes,
                                    IntPtr.Zero) == 0)
                {
                    System.Diagnostics.Trace.TraceError("IsUsbDrive: failed to call DeviceIoControl for {0}, error: {1}", devicePath, GetLastError());
                    return false;
                }

                // Any bus other than USB, unknown included, gives false.
                return deviceDescriptor.BusType == STORAGE_BUS_TYPE.BusTypeUsb;
            }
            finally
            {
                // Runs on every path, including the early returns above, so an opened handle is
                // always closed.
                if (hDrive.ToInt32() != INVALID_HANDLE_VALUE)
                {
                    CloseHandle(hDrive);
                }
            }
        }

        /// <summary>
        /// Hides the window again after the base load in case it is ever shown, and starts another
        /// scan.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Visible = false;

            this.FindAllUsbDrivesAsync();
        }

        /// <summary>
        /// Tool windows are left out of the Alt+Tab list, which keeps this hidden window out of
        /// task switching.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parms = base.CreateParams;

                // Turn on WS_EX_TOOLWINDOW style bit
                parms.ExStyle |= 0x80;

                return parms;
            }
        }
    }
}
