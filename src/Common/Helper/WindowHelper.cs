using System;
using System.Windows;

namespace NORROLIO.Common.Helper
{
    /// <summary>
    /// This is a class defining window helper extensions.
    /// </summary>
    public static class WindowHelper
    {
          /// <summary>
        /// Drags the window.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="hwnd">The HWND.</param>
        public static void DragMoving(this Window window, IntPtr hwnd)
        {
            // SendMessage waits until the window has processed each message, so the second is sent
            // only after the first returns.
            App.SafeNativeMethods.SendMessage(hwnd, 0x0112, (IntPtr)0xF012, IntPtr.Zero);
            App.SafeNativeMethods.SendMessage(hwnd, 0x0202, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
