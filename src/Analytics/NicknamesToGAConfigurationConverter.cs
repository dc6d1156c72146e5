using QuareFen.Constants.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using System.Collections.Generic;

namespace QuareFen.AppCenter.Analytics
{
    /// <summary>
    /// Resolves GA4 stream nicknames to the GA4 configurations of the default analytics table, for
    /// the build type the program runs as.
    /// </summary>
    internal class NicknamesToGAConfigurationConverter
    {
        private readonly IEnvironmentContext environmentContext;
        private readonly ILogger logger;
        private readonly DefaultAnalyticsConfiguration defaultAnalyticsConfiguration;

        public NicknamesToGAConfigurationConverter(IEnvironmentContext environmentContext,
            ILogger logger,
            DefaultAnalyticsConfiguration defaultAnalyticsConfiguration)
        {
            this.environmentContext = environmentContext;
            this.logger = logger;
            this.defaultAnalyticsConfiguration = defaultAnalyticsConfiguration;
        }

        /// <summary>
        /// One configuration per known nickname, in the order given. Null or empty nicknames are
        /// skipped silently; unknown ones are skipped and logged. A null array gives an empty list.
        /// </summary>
        public IReadOnlyList<GA4Configuration> Convert(string[] nicknames)
        {
            var configurations = new List<GA4Configuration>();
            if (nicknames == null)
            {
                return configurations;
            }

            // The build type is read once per call, so one conversion never mixes tables.
            var buildType = environmentContext.BuildType;

            foreach (string nickname in nicknames)
            {
                if (string.IsNullOrEmpty(nickname))
                {
                    continue;
                }

                if (defaultAnalyticsConfiguration.TryGetConfiguration(buildType, nickname, out GA4Configuration configuration))
                {
                    configurations.Add(configuration);
                }
                else
                {
                    logger.LogWarn($"NicknamesToGAConfigurationConverter: Unknown GA4 stream nickname '{nickname}' for build type {buildType}");
                }
            }

            return configurations;
        }
    }
}
