/*
 * Keeps an in-memory list of the file names at the top level of a folder, with ".hl7" and ".xml"
 * removed, and answers whether a given name matches one of them. The constructor fills the list
 * through Refresh, which can be called again to rescan the folder. IsStudyExported only reads the
 * cached list and never touches the disk.
 */
using NLog; 
using System; 
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.ClassLibrary.SLDataStore
{
    public class ExportsManager
    {
        public string Folder { get; set; }
        private static readonly Logger DefaultLogger = LogHelper.GetLogger("DefaultLogger");

        private List<string> exportedStudies;

        public ExportsManager(string folder)
        {
            exportedStudies = new List<string>();

            Folder = folder;
            Refresh();
        }

        public void Refresh()
        {
            // If the folder is missing, the method returns without clearing, so entries from an
            // earlier scan stay in the list.
            if (!FileHelper.CheckDirectoryExists(Folder)) return;

            try
            {
                exportedStudies.Clear();
                var di = new DirectoryInfo(Folder);

                // Replace strips these extensions wherever they occur in the name, not only at its
                // end.
                exportedStudies = (from fi in di.EnumerateFiles("*", SearchOption.TopDirectoryOnly) select fi.Name.Replace(".hl7","").Replace(".xml","")).ToList();
            }
            catch (Exception)
            {
                DefaultLogger.Info("There was an issue refreshing the list of exported studies");
                // The failure is logged and then rethrown, so callers, including the constructor,
                // still receive the exception.
                throw;
            }
        }

        public bool IsStudyExported(string fileName)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(fileName))
            {
                int i;
                int j;
                string tokenizedString;

                foreach (var exportedStudy in exportedStudies)
                {
                    // Only the name up to the first underscore after "_ID" is compared. For
                    // example, "Smith_ID123_X" gives i=5, the tail "123_X", j=3+5+3=11, and the
                    // key "Smith_ID123". Names with no later underscore are compared whole, and
                    // names without "_ID" never match.
                    i = exportedStudy.IndexOf("_ID");
                    if (i >= 0)
                    {
                        j = exportedStudy.Length;
                        tokenizedString = exportedStudy.Substring(i + 3);
                        j = tokenizedString.IndexOf("_") >= 0 ? tokenizedString.IndexOf("_") + i + 3 : j;
                        tokenizedString = exportedStudy.Substring(0, j);

                        // The comparison ignores case, and the first match ends the loop.
                        if (string.Equals(tokenizedString, fileName, StringComparison.OrdinalIgnoreCase))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }
    }
}
