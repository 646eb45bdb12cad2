// Stand-in for the maker's CommonService.LogHelper: writes each entry as one line to standard error.
using System;

namespace CommonService
{
    public static class LogHelper
    {
        public static void Info(string msg) => Write("INFO", msg);

        public static void Info(string title, string msg) => Write("INFO", title + msg);

        public static void InfoInterface(string msg) => Write("INTERFACE", msg);

        public static void InfoInterface(string title, string msg) => Write("INTERFACE", title + msg);

        public static void Error(string msg) => Write("ERROR", msg);

        public static void Error(string msg, Exception ex) => Write("ERROR", msg + " " + ex);

        private static void Write(string level, string msg)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + msg);
        }
    }
}
