using System;
using System.Runtime.InteropServices;

namespace NORROLIO.Common.Helper
{
    /// <summary>
    /// This is a class that used for plugin detected class.
    /// </summary>
    public class USBDeviceHelper
    {
        /// <summary>
        /// Windows sends this message with DBT_DEVICEARRIVAL or DBT_DEVICEREMOVECOMPLETE as wParam.
        /// </summary>
        public const Int32 WM_DEVICECHANGE = 0x0219;

        public const int DBT_DEVICEARRIVAL = 0x8000;

        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        //Type of notification
        public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        /// <summary>
        /// Flags for RegisterDeviceNotification can be combined with a bitwise OR.
        /// </summary>
        public const int DEVICE_NOTIFY_SERVICE_HANDLE = 0x00000001;
        /// <summary>
        /// With this flag, notifications arrive for every interface class and dbcc_classguid is
        /// ignored.
        /// </summary>
        public const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x00000004;

        /// <summary>
        /// The value that dbcc_devicetype must hold for this structure.
        /// </summary>
        public const int DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;

        /// <summary>
        /// A class GUID for dbcc_classguid that limits notifications to that interface class.
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_HID = new Guid("e2b5183a-99ea-4cc3-ad6b-80ca8d715b80");

        /// <summary>
        /// Device broad cast DE vice interface
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class DEV_BROADCAST_DEVICEINTERFACE
        {
            /// <summary>
            /// Fields are marshalled in declared order. dbcc_size must be set to the marshalled
            /// size before the structure is copied to unmanaged memory and passed as an IntPtr.
            /// </summary>
            public int dbcc_size;

            public int dbcc_devicetype;

            public int dbcc_reserved;

            public Guid dbcc_classguid;

            /// <summary>
            /// Holds only the first character of the variable-length device name that follows the
            /// fixed fields.
            /// </summary>
            public short dbcc_name;

            public DEV_BROADCAST_DEVICEINTERFACE()
            {
                this.dbcc_classguid = Guid.Empty;
            }
        }

        /// <summary>
        /// Register Device Notification
        /// </summary>
        /// <param name="hRecipient">h Recipient</param>
        /// <param name="NotificationFilter">Notification Filter</param>
        /// <param name="Flags">Flags</param>
        /// <returns>int</returns>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, Int32 Flags);

        /// <summary>
        /// Unregister Device Notification
        /// </summary>
        /// <param name="hHandle">h Handle</param>
        /// <returns>uint</returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint UnregisterDeviceNotification(IntPtr hHandle);

        /// <summary>
        /// GetLastError
        /// </summary>
        /// <returns>int</returns>
        [DllImport("Kernel32.dll")]
        public static extern int GetLastError();
    }
}
