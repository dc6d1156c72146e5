using System;
using System.IO;
using System.Reflection;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Materializes winget metadata (Microsoft.Management.Deployment.winmd) that is embedded as a
    /// managed resource into an adjacent file.
    /// </summary>
    internal static class WinGetWinmdProvider
    {
        /// <summary>
        /// Must match the manifest resource name that the build gives the embedded file.
        /// </summary>
        private const string ResourceName = "QuareFen.AppCenter.Microsoft.Management.Deployment.winmd";
        private const string FileName = "Microsoft.Management.Deployment.winmd";

        /// <summary>
        /// Ensures the winget metadata file is present next to the application, extracting it from
        /// embedded resources on first use.
        /// </summary>
        public static void EnsurePresent()
        {
            string destinationPath = Path.Combine(AppContext.BaseDirectory, FileName);
            EnsurePresentAt(destinationPath);
        }

        private static void EnsurePresentAt(string destinationPath)
        {
            // An existing file is kept as it is, and its content is not compared with the
            // resource.
            if (File.Exists(destinationPath))
            {
                return;
            }

            Assembly assembly = typeof(WinGetWinmdProvider).Assembly;

            using Stream winmdStream = assembly.GetManifestResourceStream(ResourceName)
                ?? throw new InvalidOperationException($"WinGet metadata resource '{ResourceName}' was not found.");

            string directory = Path.GetDirectoryName(destinationPath)
                ?? throw new InvalidOperationException($"Could not determine destination directory for '{destinationPath}'.");

            Directory.CreateDirectory(directory);

            // A unique temporary name keeps concurrent extractions from writing the same file. The
            // move then makes the final file appear only once it is fully written.
            string tempFile = destinationPath + "." + Guid.NewGuid().ToString("N") + ".tmp";
            try
            {
                using (FileStream fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    winmdStream.CopyTo(fileStream);
                }

                // Throws if the destination appeared in the meantime. The catch below removes the
                // temporary file, and rethrows unless another process has put the file in place.
                File.Move(tempFile, destinationPath);
            }
            catch
            {
                DeleteTempFileQuietly(tempFile);
                if (File.Exists(destinationPath))
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Cleanup errors are ignored so the original exception is the one that propagates.
        /// </summary>
        private static void DeleteTempFileQuietly(string tempPath)
        {
            try
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
            catch
            {
            }
        }
    }
}
