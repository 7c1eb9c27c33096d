using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Quavilor.SecondScreen.Diagnostics
{
    /// <summary>
    /// Appends a line per call to a file named after the channel in the log folder. Lines written
    /// while no log is started are dropped.
    /// </summary>
    public static class Log
    {
        public static readonly string FolderPath = Path.Combine(Path.GetTempPath(), "SecondScreenLogs");

        private static readonly object sync = new object();
        private static string filePath;
        private static string tag;

        public static void Start(string channel, string tag)
        {
            lock (sync)
            {
                Directory.CreateDirectory(FolderPath);
                filePath = Path.Combine(FolderPath, channel + ".log");
                Log.tag = tag;
            }
        }

        public static void Write(string message, [CallerMemberName] string caller = "")
        {
            lock (sync)
            {
                if (filePath == null)
                {
                    return;
                }

                File.AppendAllText(filePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{tag}] {caller} : {message}{Environment.NewLine}");
            }
        }

        public static void Stop()
        {
            lock (sync)
            {
                filePath = null;
            }
        }
    }
}
