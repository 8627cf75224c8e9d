using Renrerio.AppLib.SysCoreLib.Interfaces;
using Renrerio.ClassLibrary.SysCoreLib.Exceptions;
using Renrerio.ClassLibrary.SysCoreLib.Interfaces;
using Renrerio.ClassLibrary.SysCoreLib.Resources.Localization;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Renrerio.ClassLibrary.SysCoreLib.Helpers
{
    public class FileHelper : IFileHelper
    {
        private IFileWrapper fileWrapper;

        public FileHelper(IFileWrapper fileWrapper)
        {
            this.fileWrapper = fileWrapper;
        }

        public static bool CheckWritePermissionsForDirectory(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    // A random name avoids colliding with existing files; DeleteOnClose removes
                    // the probe when disposed.
                    string fileName = Path.Combine(path, Path.GetRandomFileName());
                    using (File.Create(fileName, 1, FileOptions.DeleteOnClose))
                    {
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Does a quick check to read the file contents and close file access
        /// </summary>
        /// <param name="path"></param>
        /// <returns>boolean; true if write access is available</returns>
        public static bool CheckFileWriteAccess(string path)
        {
            if (CheckFileExists(path))
            {
                //lock the file to prevent it from executing the package
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {                    
                    //using the file here lowers the chances someone else is using the file.
                    return fs.CanWrite;
                }
            }
            return false;
        }

        public static void CreateDirectoryIfNotExists(string path)
        {
            if (!CheckDirectoryExists(path))
            {
                // The creation runs under the timeout, so a slow network path gives up after the
                // default five seconds.
                var task = Task.Run(async () => await PerformTaskWithTimeout(path, null, p =>
                {
                    try
                    {
                        Directory.CreateDirectory(p);
                    }
                    catch
                    {
                        return false;
                    }
                    return true;
                }).ConfigureAwait(false));

                // Blocking here on a pool task avoids deadlocking a caller's synchronization
                // context.
                task.Wait();

                // False means the creation failed or timed out; both become an IOException with
                // the path.
                if (!task.Result)
                {
                    throw new IOException(string.Format(Language.s_CannotCreateDirectory, path));
                }
            }
        }

        /// <summary>
        /// Check if folder exists instead of dealing with long timeout exceptions
        /// See this thread for more details: https://social.msdn.microsoft.com/Forums/vstudio/en-US/dec155b4-df45-4edb-9d00-da4cd5e3c7af/how-to-check-whether-a-shared-folder-exists-or-not-in-c?forum=csharpgeneral
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="timeout">optional TimeSpan param</param>
        /// <returns>boolean</returns>
        public static bool CheckDirectoryExists(string folderPath, TimeSpan? timeout = null)
        {
            // Synchronous wrapper; the call blocks for up to the timeout.
            var task = Task.Run(async () => await CheckDirectoryExistsAsync(folderPath, timeout).ConfigureAwait(false));
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Check if folder exists with async
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="timeout">optional TimeSpan param</param>
        /// <returns>boolean</returns>
        public static async Task<bool> CheckDirectoryExistsAsync(string folderPath, TimeSpan? timeout = null)
        {
            // Defaults to five seconds when no timeout is given.
            timeout = timeout ?? TimeSpan.FromSeconds(5);
            return await PerformTaskWithTimeout(folderPath, timeout, Directory.Exists).ConfigureAwait(false);
        }

        /// <summary>
        /// Check if file exists instead of dealing with long timeout exceptions
        /// See this thread for more details: https://social.msdn.microsoft.com/Forums/vstudio/en-US/dec155b4-df45-4edb-9d00-da4cd5e3c7af/how-to-check-whether-a-shared-folder-exists-or-not-in-c?forum=csharpgeneral
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="timeout">optional TimeSpan param</param>
        /// <returns>boolean</returns>
        public static bool CheckFileExists(string folderPath, TimeSpan? timeout = null)
        {
            var task = Task.Run(async () => await CheckFileExistsAsync(folderPath, timeout).ConfigureAwait(false));
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Check if file exists with async
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="timeout">optional TimeSpan param</param>
        /// <returns>boolean</returns>
        public static async Task<bool> CheckFileExistsAsync(string folderPath, TimeSpan? timeout = null)
        {
            timeout = timeout ?? TimeSpan.FromSeconds(5);

            return await PerformTaskWithTimeout(folderPath, timeout, File.Exists).ConfigureAwait(false);
        }

        public static string RemoveInvalidSymbol(string name)
        {
            var invalidChars = System.IO.Path.GetInvalidFileNameChars()
                        .Concat(new char[] { '¿', '¡' });
            foreach (char invalidChar in invalidChars)
            {
                name = name.Replace(invalidChar.ToString(), string.Empty);
            }
            return name;
        }

        /// <summary>
        /// Races the check against a delay; a timeout yields false, never an exception.
        /// </summary>
        private static async Task<bool> PerformTaskWithTimeout(string folderPath, TimeSpan? timeout, Func<string, bool> existsAction)
        {
            timeout = timeout ?? TimeSpan.FromSeconds(5);
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;

            var checkTask = Task.Run(() =>
            {
                // Checks only before starting; cancellation cannot interrupt existsAction once it
                // runs.
                cancellationToken.ThrowIfCancellationRequested();
                return existsAction(folderPath);

            }, cancellationToken);

            var timeoutTask = Task.Run(async () =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                await Task.Delay(timeout.Value, cancellationToken).ConfigureAwait(false);
                return false;
            }, cancellationToken);

            // If the check wins, its value is returned; otherwise the delay's false.
            var resultTask = await Task.WhenAny(checkTask, timeoutTask).ConfigureAwait(false);

            // cancel task to stop checking if folder exists, otherwise it attempts to continually connnect to a bogus location and fails with long timeout
            cancellationTokenSource.Cancel();

            // A check that finishes later keeps running in the background and its result is
            // discarded.
            return resultTask.Result;
        }

        /// <summary>
        /// Instance forward to the static check so callers can depend on IFileHelper.
        /// </summary>
        public bool DoesFileExist(string folderPath, TimeSpan? timeout = null)
        {
            return CheckFileExists(folderPath, timeout);
        }

        public void DoCreateDirectoryIfNotExists(string path)
        {
            CreateDirectoryIfNotExists(path);
        }
    }
}
