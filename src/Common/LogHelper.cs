/*
 * Logging stays off until Init switches the destination to file appending, and UnLoad switches it
 * off again. Every other member builds a string and hands it to Write(string). That method stamps
 * the line and appends it under one lock.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace NORROLIO.Common
{
    /// <summary>
    /// Appends time-stamped lines to one log file under the user's temporary folder. Timers log
    /// from pool threads, so writes are serialised; logging never throws.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object sync = new object();
        /// <summary>
        /// Starts at None, so every Write returns at once until Init has run.
        /// </summary>
        private static LogDest dest = LogDest.None;
        private static string logFile = Path.Combine(Path.GetTempPath(), "NORROLIO.log");

        public static void Init()
        {
            dest = LogDest.FileAppend;
        }

        public static void UnLoad()
        {
            dest = LogDest.None;
        }

        public static void Write(string message)
        {
            if (dest == LogDest.None)
            {
                return;
            }
            try
            {
                lock (sync)
                {
                    // Each line holds the local date and the time to milliseconds, then the
                    // managed thread id in brackets, then the message and a newline.
                    File.AppendAllText(logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, System.Threading.Thread.CurrentThread.ManagedThreadId, message, Environment.NewLine));
                }
            }
            catch (Exception)
            {
            }
        }

        public static void Write(string format, params object[] args)
        {
            try
            {
                // A message with stray braces, such as "{x}" passed without arguments, throws
                // FormatException. In that case the raw format string is logged instead.
                Write(string.Format(format, args));
            }
            catch (FormatException)
            {
                Write(format);
            }
        }

        public static void WriteException(Exception ex)
        {
            WriteException(ex, string.Empty);
        }

        public static void WriteException(Exception ex, string message)
        {
            // With the empty message the line reads "Exception : " followed by ex.ToString().
            Write(string.Format("Exception {0}: {1}", message, ex));
        }

        public static void WriteWithMethod()
        {
            WriteWithCaller(string.Empty);
        }

        public static void WriteWithMethod(string message)
        {
            WriteWithCaller(message);
        }

        /// <summary>
        /// Prefixes the name of the method that called WriteWithMethod.
        /// </summary>
        private static void WriteWithCaller(string message)
        {
            // Frame 0 is WriteWithCaller and frame 1 is a WriteWithMethod overload, so frame 2 is
            // the method that called WriteWithMethod. Both overloads therefore call
            // WriteWithCaller directly rather than through each other.
            Write(string.Format("<{0}> {1}", new StackFrame(2).GetMethod().Name, message));
        }
    }
}
