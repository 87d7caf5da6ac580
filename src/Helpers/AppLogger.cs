using System;
using System.IO;
using System.Diagnostics;

namespace Ultimate_SEO_Checker.Helpers
{
    /// <summary>
    /// Simple file-based logger for app debugging and triage.
    /// Solves the issue where WinExe apps without a console cannot log to the console.
    /// </summary>
    public static class AppLogger
    {
        /// <summary>
        /// Both fields are set once in the static constructor and never change afterwards.
        /// </summary>
        private static readonly string _logDir;
        private static readonly string _logFile;
        private static readonly object _lock = new object();

        /// <summary>
        /// If the exe-relative folder can't be created, falls back to per-user
        /// LocalApplicationData. The fallback itself is not guarded, and an exception there would
        /// make AppLogger unusable for the rest of the process.
        /// </summary>
        static AppLogger()
        {
            try
            {
                // Prefer logging next to the app executable first
                _logDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                // This throws only when CreateDirectory fails. Errors from icacls are swallowed
                // inside, so they never trigger the fallback.
                EnsureDirectoryWritable(_logDir);
                _logFile = Path.Combine(_logDir, "app.log");
            }
            catch
            {
                // Fallback to LocalApplicationData if running in a restricted directory
                var fallback = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UltimateSEOChecker", "logs");
                Directory.CreateDirectory(fallback);
                _logDir   = fallback;
                _logFile  = Path.Combine(fallback, "app.log");
            }
        }

        /// <summary>
        /// Appends a log message with timestamp.
        /// </summary>
        public static void Log(string message)
        {
            try
            {
                // Uses local time, unlike HistoryEntry, which stores UTC.
                string line = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}{Environment.NewLine}";
                // The lock serializes writes within this process only. Other processes writing the
                // same file are not coordinated.
                lock (_lock)
                {
                    // Opens and closes the file for every line. Any I/O error is swallowed so
                    // logging never throws to callers.
                    File.AppendAllText(_logFile, line);
                }
            }
            catch
            {
                // Ignore logging exceptions
            }
        }

        /// <summary>
        /// Logs an exception with stack trace.
        /// </summary>
        public static void LogError(string context, Exception ex)
        {
            // Only the top exception's message and stack trace are written. Inner exceptions are
            // not logged.
            Log($"[ERROR] {context}: {ex.Message}{Environment.NewLine}{ex.StackTrace}");
        }

        /// <summary>
        /// Ensures the logging directory exists and has write permissions by granting the current
        /// user access.
        /// </summary>
        private static void EnsureDirectoryWritable(string dir)
        {
            try
            {
                // Create directory if it doesn't exist
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Grant the current user full access to the logs directory to avoid log blind spots;
                // other local users keep only what the folder inherits.
                var psi = new ProcessStartInfo("icacls")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                // ArgumentList passes each argument separately, so a directory path with spaces
                // needs no manual quoting.
                psi.ArgumentList.Add(dir);
                psi.ArgumentList.Add("/grant");
                psi.ArgumentList.Add($"{Environment.UserDomainName}\\{Environment.UserName}:(OI)(CI)F");
                psi.ArgumentList.Add("/t");
                psi.ArgumentList.Add("/q");
                using (var p = Process.Start(psi))
                {
                    // Blocks until icacls exits, so the static constructor waits on it the first
                    // time the logger is used.
                    p?.WaitForExit();
                }
            }
            catch when (Directory.Exists(dir))
            {
                // Ignore ICACLS exceptions. A folder that could not be created goes back to the
                // caller, which falls back.
            }
        }
    }
}
