/*
 * Abstraction over file creation and replacing moves, implemented by FileWrapper.
 */
using System.IO;

namespace Renrerio.AppLib.SysCoreLib.Interfaces
{
    public interface IFileWrapper
    {
        void Move(string sourceFileName, string destFileName);

        FileStream Create(string path, int bufferSize, FileOptions options);
    }
}
