/*
 * Event arguments holding a drive list; a null list becomes an empty array, otherwise a shallow
 * copy of the array is kept.
 */
using System;
using System.IO;

namespace CfmServer.Storage {
    internal class CfmEventArgsUsbDriveList : EventArgs {
        public readonly DriveInfo[] UsbDriveList;

        public CfmEventArgsUsbDriveList(DriveInfo[] usbDriveList) {
            UsbDriveList = (null == usbDriveList) ? new DriveInfo[0] : (DriveInfo[])usbDriveList.Clone();
        }
    }
}
