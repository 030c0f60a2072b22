using System;
using System.IO;
using Windows.Storage;

namespace IXVEVO.PowerManagerClientLibrary.Helpers
{
    /// <summary>
    /// Appends timestamped lines to the log file in the app's local folder. Verbose lines are written
    /// only while the local setting LogLevelset is "Verbose".
    /// </summary>
    public static class FileLogger
    {
        private static readonly object FileLock = new object();

        public static void LogInfo(string message)
        {
            Write("INFO", message);
        }

        public static void LogError(string message)
        {
            Write("ERROR", message);
        }

        public static void LogVerbose(string message)
        {
            if ("Verbose".Equals(ApplicationData.Current.LocalSettings.Values[PowerConstants.Loglevelset] as string))
            {
                Write("VERBOSE", message);
            }
        }

        private static void Write(string level, string message)
        {
            lock (FileLock)
            {
                File.AppendAllText(Path.Combine(ApplicationData.Current.LocalFolder.Path, "PowerManager.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
            }
        }
    }
}
