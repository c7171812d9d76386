/*
 * Writes one timestamped line per call to System.Diagnostics.Trace, so the text reaches whatever
 * trace listeners are configured. Entry and exit calls bracket a method's work, and each line
 * names the calling method.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    /// <summary>
    /// Writes entry, exit, info and exception lines to System.Diagnostics.Trace. The method name
    /// comes from CallerMemberName unless the caller passes it.
    /// </summary>
    internal static class LoggerUtil
    {
        public static void LogEntry(object message = null, [CallerMemberName] string memberName = "")
        {
            Write("Entry", memberName, message);
        }

        public static void LogExit(object message = null, [CallerMemberName] string memberName = "")
        {
            Write("Exit", memberName, message);
        }

        public static void LogInfo(string message, [CallerMemberName] string memberName = "")
        {
            Write("Info", memberName, message);
        }

        public static void LogException(Exception exception, [CallerMemberName] string memberName = "")
        {
            // Concatenation calls the exception's ToString, so the line holds its type, message
            // and stack trace.
            Write("Exception", memberName, exception);
        }

        private static void Write(string kind, string memberName, object message)
        {
            // Example: "14:03:07.512 Entry GetHardwareId: queueName=Office". A null message leaves
            // nothing after the colon.
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + kind + " " + memberName + ": " + message);
        }
    }
}
