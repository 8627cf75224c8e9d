/*
 * Caches NLog loggers by name and masks log file names. Names starting with "DPN_" keep their
 * first two underscore-separated parts and their extension. Every other character except
 * underscores becomes '@'.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NLog;

namespace Renrerio.ClassLibrary.SysCoreLib
{
    public static class LogHelper
    {
        /// <summary>
        /// Shared by all callers; GetLogger locks it so each name is fetched from NLog only once
        /// and then reused.
        /// </summary>
        private static Dictionary<string, Logger> loggers = new Dictionary<string, Logger>();

        public static Logger GetLogger(string name)
        {
            lock (loggers)
            {
                if (loggers.TryGetValue(name, out Logger logger))
                {
                    return logger;
                }

                logger = NLog.LogManager.GetLogger(name);
                loggers.Add(name, logger);
                return logger;
            }
        }

        public static string EncryptFilePath(string path)
        {
            // A path with no backslash is returned as is, without masking. Otherwise only the part
            // after the last backslash is masked, and the directory part is kept.
            if (path.LastIndexOf('\\') == -1)
            {
                return path;
            }

            var fileNameEncrypt = EncryptFileName(path.Substring(path.LastIndexOf('\\') + 1));
            return path.Substring(0, path.LastIndexOf('\\')) + '\\' + fileNameEncrypt;
        }

        public static string EncryptFileName(string filename)
        {
            if (string.IsNullOrWhiteSpace(filename) || !filename.StartsWith("DPN_"))
            {
                return filename;
            }

            //DPN_0503_07033335_N0003404_20191018_074009.csv
            var extension = filename.Substring(filename.LastIndexOf('.'));
            var parts = filename.Substring(0, filename.LastIndexOf('.')).Split('_');
            // Example: "DPN_12_AB_CD.csv" gives start 3+2+1 = 6 and toEncrypt 16-6-4 = 6. So
            // "_AB_CD" becomes "_@@_@@", and the result is "DPN_12_@@_@@.csv".
            var start = parts[0].Length + parts[1].Length + 1;
            var toEncrypt = filename.Length - start - extension.Length;
            var toEncryptStr = filename.Substring(start, toEncrypt);
            toEncryptStr = Regex.Replace(toEncryptStr, "[^_]", "@");
            return filename.Remove(start, toEncrypt).Insert(start, toEncryptStr);
        }
    }
}
