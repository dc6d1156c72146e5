/*
 * Holds one AppCenterConfiguration for the process, set once and read afterwards; setting it a
 * second time or reading it before it is set throws InvalidOperationException, so SetConfiguration
 * must run before any GetConfiguration.
 */
using System;

namespace QuareFen.AppCenter.Configuration
{
    internal class ConfigurationManager : IConfigurationProvider, IConfigurationStorage
    {
        private AppCenterConfiguration configuration;

        public AppCenterConfiguration GetConfiguration()
        {
            if (configuration is null)
            {
                throw new InvalidOperationException($"{nameof(AppCenterConfiguration)} not set.");
            }

            return configuration;
        }

        public void SetConfiguration(AppCenterConfiguration configuration)
        {
            // Checked before the null test, so a second call reports already set even when it
            // passes null.
            if (this.configuration is not null)
            {
                throw new InvalidOperationException($"{nameof(AppCenterConfiguration)} already set.");
            }

            if (configuration is null)
            {
                throw new InvalidOperationException($"Cannot set {nameof(AppCenterConfiguration)} to null.");
            }

            this.configuration = configuration;
        }
    }
}
