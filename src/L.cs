using System;
using System.IO;

namespace LikeMe
{
    /// <summary>
    /// Log writer: every entry goes, with its time, to log.txt beside the program.
    /// </summary>
    class L
    {
        static readonly object locker = new object();

        public static void LW(string text)
        {
            lock (locker)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"), DateTime.Now + " " + text + "\r\n");
            }
        }

        public static void LW(Exception ex)
        {
            LW(ex.ToString());
        }
    }
}
