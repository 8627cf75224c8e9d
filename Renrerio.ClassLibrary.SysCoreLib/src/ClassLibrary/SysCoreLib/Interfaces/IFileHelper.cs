/*
 * Instance entry points for a timed file-existence check and directory creation.
 */
using System;

namespace Renrerio.ClassLibrary.SysCoreLib.Interfaces
{
    public interface IFileHelper
    {
        bool DoesFileExist(string folderPath, TimeSpan? timeout = null);
        void DoCreateDirectoryIfNotExists(string path);
    }
}
