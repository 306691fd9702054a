using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace IXVEVO.SureRun.Ready.Logging
{
    /// <summary>
    /// The library's log. Each entry is written to System.Diagnostics.Trace with its Level, so the
    /// program that uses the library decides where the entries go by adding trace listeners.
    /// </summary>
    public class HpLogger
    {
        public static readonly HpLogger Log = new HpLogger();

        private HpLogger()
        {
        }

        public void TraceIn(string message = "", [CallerMemberName] string caller = "")
        {
            Write(Level.TraceIn, string.IsNullOrEmpty(message) ? caller : $"{caller}: {message}");
        }

        public void TraceOut([CallerMemberName] string caller = "")
        {
            Write(Level.TraceOut, caller);
        }

        public void Verbose(string message) => Write(Level.Verbose, message);

        public void Information(string message) => Write(Level.Information, message);

        public void Warning(string message) => Write(Level.Warning, message);

        public void Error(string message) => Write(Level.Error, message);

        public void Exception(Exception ex, string message)
        {
            Write(Level.Error, $"{message}{Environment.NewLine}{ex}");
        }

        private static void Write(Level level, string message)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}");
        }
    }
}
