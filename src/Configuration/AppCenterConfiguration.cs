/*
 * Holds the launch settings fixed at construction: launch type, tracking id and silent flag.
 */
using QuareFen.AppCenter.Analytics;

namespace QuareFen.AppCenter.Configuration
{
    public class AppCenterConfiguration
    {
        internal AppCenterConfiguration(AppCenterEvents.LaunchType launchType, string trackingId, bool isSilent)
        {
            LaunchType = launchType;
            TrackingId = trackingId;
            IsSilent = isSilent;
        }

        internal AppCenterEvents.LaunchType LaunchType { get; }

        public string TrackingId { get; }

        public bool IsSilent { get; }

        /// <summary>
        /// True for every launch type except Manual, so an AutoInitial launch enables auto-install.
        /// </summary>
        public bool AutoInstallEnabled => LaunchType != AppCenterEvents.LaunchType.Manual;
    }
}
