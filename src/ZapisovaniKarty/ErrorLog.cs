using System;
using System.IO;

namespace ZapisovaniKarty
{
    static class ErrorLog
    {
        /// <summary>
        /// Appends the time and the exception's full text to ErrorLog.txt beside the program.
        /// </summary>
        public static void WriteException(Exception ex)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog.txt"), DateTime.Now + " " + ex + Environment.NewLine);
        }
    }
}
