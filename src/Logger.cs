/*
 * Writes timestamped messages to a file opened on first use of the class, keeping only those whose
 * level does not exceed Logger.level and flushing after each.
 */
using System;
using System.IO;
using Sytavia.OAL;

namespace SpaceTactics35
{
    static class Logger
    {
        static public string fileName = "log.$$$";
        static StreamWriter s = new StreamWriter(fileName);
        static public int level = -1;

        static Logger()
        {
            // Always records the initial -1, since this runs before outside code can assign level.
            s.WriteLine("Up to level {0}", level);            
        }

        public static void logMessage(int level, string str)
        {
            if (level > Logger.level) return;
            DateTime d = DateTime.Now;
            string newstr = string.Format("{0}: (level {1}) {2}", d, level, str);
            s.WriteLine(newstr);
            s.Flush();
        }
    }
}
