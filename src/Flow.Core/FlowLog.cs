/*
 * Writes the log through System.Diagnostics.Trace, one line an entry: severity, source, message
 * and the exception's type and text.
 */
using System;
using System.Diagnostics;

namespace Flow.Core
{
    public enum Severity
    {
        Info,
        Error
    }

    public static class FlowLog
    {
        public static void Log(string source, Severity severity, string message)
        {
            Log(source, severity, message, null);
        }

        public static void Log(string source, Severity severity, Exception ex)
        {
            Log(source, severity, string.Empty, ex);
        }

        public static void Log(string source, Severity severity, string message, Exception ex)
        {
            string exceptionText = (ex == null) ? string.Empty : " (" + ex.GetType().Name + ": " + ex.Message + ")";
            Trace.WriteLine(severity + " " + source + ": " + message + exceptionText);
        }
    }
}
