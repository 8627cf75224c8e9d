/*
 * Extends DirectoryNotFoundException with the path of the missing directory. Both constructors
 * route the path through one check, so every instance carries a non-blank DirectoryPath.
 */
using System;
using System.IO;

namespace Renrerio.ClassLibrary.SysCoreLib.Exceptions
{
    public class DirectoryNotFoundExtendedException : DirectoryNotFoundException
    {
        public string DirectoryPath { get; private set; }

        public DirectoryNotFoundExtendedException(string directoryPath) : base()
        {
            InitFolderPath(directoryPath);
        }

        public DirectoryNotFoundExtendedException(string message, string directoryPath) : base(message)
        {
            InitFolderPath(directoryPath);
        }

        private void InitFolderPath(string directoryPath)
        {
            // A null, empty or whitespace-only path stops construction with an ArgumentException
            // instead.
            if (string.IsNullOrWhiteSpace(directoryPath)) { throw new ArgumentException("directoryPath"); }

            DirectoryPath = directoryPath;
        }
    }
}
