using QuareFen.Utils;
using System;

namespace QuareFen.AppCenter
{
    /// <summary>
    /// This class provides the app version.
    /// </summary>
    internal class AppVersionProvider : IAppVersionProvider
    {
        private Version appVersion;
        /// <summary>
        /// The version is read once per instance. A null result is not cached, so the lookup would
        /// run again on the next read.
        /// </summary>
        public Version AppVersion
        {
            get
            {
                // Cache the value for this instance.
                if (appVersion == null)
                {
                    appVersion = ApplicationVersion.GetCurrentApplicationVersion();
                }

                return appVersion;
            }
        }
    }
}
