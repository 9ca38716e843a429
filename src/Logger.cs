using System;
using System.IO;

namespace BLECustomerFWUNew
{
    public enum Level
    {
        Information
    }

    /// <summary>
    /// Appends lines to a plain log file in the program's folder.
    /// </summary>
    public class Logger
    {
        static readonly Logger instance = new Logger();

        readonly string path = Path.Combine(Common.appfolder, "BLECustomerFWUNew.log");

        public static Logger getInstance()
        {
            return instance;
        }

        public void writeLog(string message, Level level)
        {
            lock (this)
            {
                File.AppendAllText(path, level + ": " + message + Environment.NewLine);
            }
        }
    }
}
