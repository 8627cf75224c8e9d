/*
 * Wraps file creation and a move that replaces an existing destination. The old destination is
 * first renamed aside. The source is then moved in, and the aside copy is deleted on success. If
 * the move fails and leaves no destination, the aside copy is put back.
 */
using Renrerio.AppLib.SysCoreLib.Interfaces;
using System;
using System.IO;

namespace Renrerio.AppLib.SysCoreLib
{
    public class FileWrapper : IFileWrapper
    {
        public FileWrapper()
        {
            
        }

        public FileStream Create(string path, int bufferSize, FileOptions options)
        {
            return File.Create(path, bufferSize, options);
        }

        public void Move(string sourceFileName, string destFileName)
        {
            // The aside name is the destination plus ".tmp", so "a.csv" is parked as "a.csv.tmp"
            // while the source is moved in.
            string tempFile = destFileName + ".tmp";
            if (File.Exists(destFileName))
            {
                File.Move(destFileName, tempFile);
            }  

            try
            {
                File.Move(sourceFileName, destFileName);
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
            }
            catch(Exception)
            {
                // Restores the renamed original only when the move left no destination; the
                // exception is then passed on to the caller.
                if (File.Exists(tempFile) && (!File.Exists(destFileName)))
                {
                    File.Move(tempFile, destFileName);
                }
                throw;
            } 

        }      
    }
}
