/*
 * Appends timestamped lines to a text file, keeping one Logger per path in a static dictionary so
 * repeated GetInstance calls for a path return the same object. Each Info call opens the file for
 * appending, creating it if absent, writes one line and closes it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Renrerio.ClassLibrary.InstallerCustomAction
{
    public sealed class Logger
    {
        private readonly string path;
        private const string FORMAT_DATE = "yyyy/MM/dd hh:mm:ss.fff";
        private static readonly Dictionary<string, Logger> Loggers = new Dictionary<string, Logger>();

        private Logger(string path)
        {
            this.path = path;
        }

        public static Logger GetInstance(string path)
        {
            Logger myLogger;

            Loggers.TryGetValue(path, out myLogger);
            if (myLogger == null)
            {
                myLogger = new Logger(path);
                Loggers.Add(path, myLogger);
            }

            return myLogger;
        }

        public void Info(string message)
        {
            using (StreamWriter sw = new StreamWriter(path, true))
            {
                sw.WriteLine(
                    Environment.MachineName.ToLower() + "; " +
                    DateTime.Now.ToString(FORMAT_DATE) + "; " +
                    Environment.UserDomainName + "\\" + Environment.UserName + "; " +
                    message);
            }
        }
    }
}
