// Stand-in for the maker's common library (Unicon.Common), not in the tree: the exchange log, kept in memory
// until SaveLog writes it to Logs/ in the current folder.
using System;
using System.IO;
using System.Text;

namespace Unicon.Common.Logging
{
    public static class Logger
    {
        private static readonly StringBuilder Log = new StringBuilder();

        public static bool LogIsEmpty
        {
            get { lock (Log) return Log.Length == 0; }
        }

        public static void AddMessageToLog(string message)
        {
            lock (Log)
                Log.AppendLine(DateTime.Now.ToString("HH:mm:ss.fff ") + message);
        }

        public static void GetQuery(byte[] frame, string name, object deviceObj, string dir, bool isAnswer) =>
            AddMessageToLog(string.Format("{0} {1} [{2}]: {3}", dir, name, deviceObj,
                frame == null ? "нет ответа" : BitConverter.ToString(frame).Replace('-', ' ')));

        public static void ErrorQuery(Exception exception) => AddMessageToLog("Ошибка: " + exception.Message);

        /// <summary>Writes the log to Logs/log_yyyyMMdd_HHmmss.txt and empties it; gives the file's path.</summary>
        public static string SaveLog()
        {
            lock (Log)
            {
                Directory.CreateDirectory("Logs");
                string path = Path.Combine("Logs", DateTime.Now.ToString("'log_'yyyyMMdd_HHmmss_fff'.txt'"));
                File.WriteAllText(path, Log.ToString(), Encoding.UTF8);
                Log.Clear();
                return path;
            }
        }
    }
}
