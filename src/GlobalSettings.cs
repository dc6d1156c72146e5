/*
 * Derives the app's data and log paths lazily from the local app data folder. Each property caches
 * its value on first read and builds on the next one up. Example: if the base folder is X,
 * MainLogFilePath becomes X\AppCenter\Logs\AppCenter.log. A cached value that is null or
 * whitespace is rebuilt on the next read.
 */
using Windows.Storage;

using System.Diagnostics.CodeAnalysis;
using QuareFen.Windows;

namespace QuareFen.AppCenter
{
    public sealed class GlobalSettings
    {
        #region Private variables
        
        private const string MainLogFileName = "AppCenter.log";

        private const string ApplicationDirectoryName = "AppCenter";

        private const string ApplicationLogsDirectoryName = "Logs";

        private string applicationLogsDirectory;
        private string mainLogFilePath;
        private string applicationDataDirectory;
        private string quarefenDataDirectory;

        #endregion

        #region Public properties

        public string ApplicationLogsDirectory
        {
            get
            {
                if (string.IsNullOrWhiteSpace(applicationLogsDirectory))
                {
                    applicationLogsDirectory = System.IO.Path.Combine(ApplicationDataDirectory, ApplicationLogsDirectoryName);
                }

                return applicationLogsDirectory;
            }
        }

        /// <summary>
        /// Reading this property resolves and caches the whole chain of directories above it.
        /// </summary>
        public string MainLogFilePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mainLogFilePath))
                {
                    mainLogFilePath = System.IO.Path.Combine(ApplicationLogsDirectory, MainLogFileName);
                }

                return mainLogFilePath;
            }
        }

        public string ApplicationDataDirectory
        {
            get
            {
                if (string.IsNullOrWhiteSpace(applicationDataDirectory))
                {
                    applicationDataDirectory = System.IO.Path.Combine(QuarefenDataDirectory, ApplicationDirectoryName);
                }

                return applicationDataDirectory;
            }
        }

        public string QuarefenDataDirectory
        {
            get
            {
                // This base value feeds every other path, so it decides where the log file ends
                // up.
                if (string.IsNullOrWhiteSpace(quarefenDataDirectory))
                {
                    //MultiInstall detects if we run as UAP and returns the correct folder path.
                    quarefenDataDirectory = MSEnvironment.GetLocalAppDataFolderPath();
                }

                return quarefenDataDirectory;
            }
        }

        /// <summary>
        /// This overwrites the cached base directory. Later reads of QuarefenDataDirectory return
        /// the new value, but directories already derived from the old one keep their cached paths.
        /// </summary>
        private string GetLocalCacheFolderPathForWin10(Platform.DeploymentType deploymentType)
        {
            string localAppDataPath = System.IO.Path.Combine(ApplicationData.Current.LocalCacheFolder.Path, "Local");
            string quareFenFolderName = MsAppDataPathProvider.GetQuareFenFolderName(deploymentType);

            quarefenDataDirectory = System.IO.Path.Combine(localAppDataPath, quareFenFolderName);

            return quarefenDataDirectory;
        }
        #endregion
    }
}
