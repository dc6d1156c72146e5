/*
 * Checks install prerequisites for the Bootstrapper. The Windows check logs, reports telemetry and
 * shows a blocking error box on an unsupported version, returning false. The .NET Framework check
 * reads the Release value under the NDP v4 Full registry key and logs the matching version text.
 * It returns true whether or not the value was found.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Windows;
using Sentry;
using System;
using System.Windows;

namespace QuareFen.AppCenter
{
    internal class BootstrapperPrerequisiteChecker
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public BootstrapperPrerequisiteChecker(ILogger logger, ITelemetry telemetry)
        {
            this.logger = logger;
            this.telemetry = telemetry;
        }

        public bool CheckWindowsVersionSupported()
        {
            var result = true;
            if (!WindowsVersion.IsCurrentWindowsVersionSupportedForInstall())
            {
                string message = "Unsupported Windows version";
                logger.LogError($"{nameof(Bootstrapper)}:" + message);
                // The same failure goes to three places: log, telemetry at Error severity, then a
                // modal box that blocks until the user clicks OK.
                telemetry.SendMessage(message, SeverityLevel.Error);

                // The box shows the minimum supported version so the user knows what to update to.
                MessageBox.Show("The current Windows version is not supported by the application. You need to update your Windows version to run this application." + "\n" + "Min Windows version required" + " " + WindowsVersion.MinSupportedVersionForInstall.ToString()
                    ,
                    "An Error Has Occurred",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                result = false;
            }

            return result;
        }

        public bool CheckNetFrameworkVersionSupported()
        {
            if (TryFindInstalledNetFrameworkVersion(out var releaseKey))
            {
                logger.LogInfo($"{nameof(Bootstrapper)}:" + string.Format(".NET Framework Registry Release Key Value: {0}", releaseKey));
                logger.LogInfo($"{nameof(Bootstrapper)}:" +  ".NET Framework " + ConvertReleaseKeyToVersion(releaseKey) + " is installed");
            }
            else
            {
                logger.LogError($"{nameof(Bootstrapper)}:" + "Unable to read .NET Framework Release key from Registry");
            }

            // Only the Windows check can stop the launch; this one only logs.
            return true;
        }
        

        /// <summary>
        /// Checking the version using >= enables forward compatibility.
        /// </summary>
        private string ConvertReleaseKeyToVersion(int releaseKey)
        {
            // Arms are tested from top to bottom and the first match wins. Example: 461900 fails
            // the 528040 test but passes 461808, giving "4.7.2". Any key below 378389, including
            // the 0 left when the lookup fails, gives the no-version text.
            return releaseKey switch
            {
                >= 528040 => "4.8 or later",
                >= 461808 => "4.7.2",
                >= 461308 => "4.7.1",
                >= 460798 => "4.7",
                >= 394802 => "4.6.2",
                >= 394254 => "4.6.1",
                >= 393295 => "4.6",
                >= 379893 => "4.5.2",
                >= 378675 => "4.5.1",
                >= 378389 => "4.5",
                _ => "No 4.5 or later version detected"
            };
        }

        /// <summary>
        /// Docs: https://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx 
        /// </summary>
        private bool TryFindInstalledNetFrameworkVersion(out int releaseKey)
        {
            // The key stays 0 whenever false is returned.
            releaseKey = 0;
            try
            {
                using (Microsoft.Win32.RegistryKey ndpKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    if (ndpKey != null && ndpKey.GetValue("Release") != null)
                    {
                        // The cast throws if Release is not stored as an integer value. The catch
                        // below logs that and returns false.
                        releaseKey = (int)ndpKey.GetValue("Release");
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any registry or cast error is logged with its inner messages and turned into a
                // false result.
                logger.LogError($"{nameof(Bootstrapper)}:" + exception.RecursiveMessageDump());
            }

            return false;
        }
    }
}
