/*
 * Builds analytics events and sends them through IAnalytics, either to one default configuration
 * or to every configuration selected by a multi-stream event's stream flags. Each event gets a
 * fixed set of install parameters added to its own parameters. Each request carries the account
 * and analytics ids plus OS properties that are computed once, on first use. The default
 * configuration is resolved from the primary QuareFen nickname and cached once it is found, and
 * Dispose shuts the analytics instance down once.
 */
using Quarefen.GA4Analytics;
using QuareFen.AppCenter.Configuration;
using QuareFen.Configuration;
using QuareFen.Data;
using QuareFen.Windows;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using AnalyticsConstants = QuareFen.Constants.Analytics;

namespace QuareFen.AppCenter.Analytics
{
    internal class AnalyticsClient : IAnalyticsClient, IDisposable
    {
        #region OSInformation

        /// <summary>
        /// OS details attached as properties to every request; GetOSInfo fills them.
        /// </summary>
        private record OSInformation(string Name, string Version, string Architecture, string Language);

        #endregion

        #region Non-Public Members

        private readonly IAnalytics analytics;
        private readonly ITestConfiguration testConfiguration;
        private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;
        private readonly NicknamesToGAConfigurationConverter nicknamesToGAConverter;
        private readonly AnalyticStreamToNicknamesConverter streamToNicknamesConverter;
        private readonly IAppVersionProvider appVersionProvider;
        private readonly string appVersion;
        /// <summary>
        /// Deferred until the first request is built, so the OS and culture are queried at most
        /// once per client. A later change of the current culture is not reflected.
        /// </summary>
        private readonly Lazy<OSInformation> osInfoLazy;

        private AnalyticsConstants.GA4Configuration defaultConfiguration = null;

        /// <summary>
        /// Only a non-null result is cached. When the conversion yields nothing, every later access
        /// calls the converter again.
        /// </summary>
        public AnalyticsConstants.GA4Configuration DefaultConfiguration
        {
            get
            {
                if (defaultConfiguration == null)
                {
                    InstallConfigurationData installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();
                    // Only the first configuration from the primary QuareFen nickname is used. An
                    // empty conversion result leaves the default null.
                    defaultConfiguration = nicknamesToGAConverter.Convert(new[] { installConfigurationData.GA4QuareFenPrimary }).FirstOrDefault();
                }

                return defaultConfiguration;
            }
        }

        private OSInformation OSInfo => osInfoLazy.Value;

        private bool disposed;

        #endregion

        #region Constructor

        public AnalyticsClient(IAnalytics analytics,
            ITestConfiguration testConfiguration,
            IInstallConfigurationDataProvider installConfigurationDataProvider,
            NicknamesToGAConfigurationConverter nicknamesToGAConverter,
            AnalyticStreamToNicknamesConverter streamToNicknamesConverter,
            IAppVersionProvider appVersionProvider)
        {
            this.analytics = analytics;
            this.testConfiguration = testConfiguration;
            this.installConfigurationDataProvider = installConfigurationDataProvider;
            this.nicknamesToGAConverter = nicknamesToGAConverter;
            this.streamToNicknamesConverter = streamToNicknamesConverter;
            this.appVersionProvider = appVersionProvider;
            this.osInfoLazy = new Lazy<OSInformation>(GetOSInfo);

            // Converted to a string once here and reused for every event's app_version parameter.
            this.appVersion = appVersionProvider.AppVersion.ToString();
        }

        #endregion

        #region IAnalyticsClient Member

        /// <summary>
        /// When no default configuration resolves, the event is still built but no request is sent
        /// and no error is raised.
        /// </summary>
        public void SendAnalytic(AnalyticEvent analyticEvent)
        {
            Event myEvent = CreateEventInternal(analyticEvent.Action, analyticEvent.Params);

            if (DefaultConfiguration != null)
            {
                EventRequest request = CreateRequest(DefaultConfiguration, myEvent);

                analytics.TrackRequest(request);
            }
        }

        /// <summary>
        /// One request is sent for each configuration returned, so if no configuration comes back,
        /// nothing is sent. The same Event instance is reused for every request.
        /// </summary>
        public void SendAnalytic(AppCenterEvents.MultiStreamAnalyticEvent analyticEvent)
        {
            Event myEvent = CreateEventInternal(analyticEvent.Action, analyticEvent.Params);
            string[] nicknames = streamToNicknamesConverter.Convert(analyticEvent.AnalyticStreams);

            IReadOnlyList<AnalyticsConstants.GA4Configuration> configurations = nicknamesToGAConverter.Convert(nicknames);
            foreach (AnalyticsConstants.GA4Configuration configuration in configurations)
            {
                EventRequest request = CreateRequest(configuration, myEvent);

                analytics.TrackRequest(request);
            }
        }

        public Event CreateEventInternal(string action, IReadOnlyDictionary<string, object> eventParameters)
        {
            // Copies the caller's read-only parameters into a new dictionary, so the fixed keys
            // below are added to the copy and not to the caller's data. Dictionary.Add throws if
            // the caller already supplied one of these keys.
            Dictionary<string, object> parameters = eventParameters.ToDictionary(x => x.Key, x => x.Value);

            InstallConfigurationData installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();

            parameters.Add("module", "Installer");
            parameters.Add("device_id", MsDeviceId.GetDeviceId());
            parameters.Add("application_id", "com.quarefen.windows.appx.appcenter");
            parameters.Add("app_version", appVersion);
            parameters.Add("download_web_site", installConfigurationData.DownloadWebSite);
            parameters.Add("download_page_path", installConfigurationData.DownloadPagePath);
            parameters.Add("install_data_auto_generated", installConfigurationData.IsAutoGenerated);
            parameters.Add("iid", installConfigurationData.InstallerId);

            // debug_mode is added only when the test setting exists, reads as a bool and is true.
            // A missing or false setting leaves the key out.
            if (testConfiguration.TryReadValue<bool>("GA4DebugView", out bool debugMode) && debugMode)
            {
                parameters.Add("debug_mode", 1);
            }

            return analytics.CreateEvent(action, parameters);
        }

        private EventRequest CreateRequest(AnalyticsConstants.GA4Configuration ga4Configuration, Event myEvent)
        {
            // The account id becomes the client id and the analytics id becomes the user id of the
            // request.
            InstallConfigurationData installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();

            return new EventRequest(
                ga4Configuration.MeasurementId,
                ga4Configuration.ApiSecret,
                clientId: installConfigurationData.AccountId,
                userId: installConfigurationData.AnalyticsId,
                myEvent).
                AddProperty("language", OSInfo.Language).
                AddProperty("os", OSInfo.Name).
                AddProperty("os_version", OSInfo.Version).
                AddProperty("os_system_type", OSInfo.Architecture);
        }

        #endregion

        #region Non-Public methods

        private OSInformation GetOSInfo()
        {
            // Any platform that is neither Windows nor Linux is reported as "OSX".
            string os = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "Windows" : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "Linux" : "OSX";
            string osVersion = Environment.OSVersion.Version.ToString();
            // X64 and Arm64 are reported as "64-bit", every other architecture as "32-bit".
            string osArchitecture = RuntimeInformation.OSArchitecture is Architecture.X64 or Architecture.Arm64 ? "64-bit" : "32-bit";
            // The culture name, for example "en-US", is empty for the invariant culture.
            string language = CultureInfo.CurrentCulture.Name;

            return new OSInformation(os, osVersion, osArchitecture, language);
        }

        #endregion

        /// <summary>
        /// The disposed flag makes a second Dispose call do nothing, so Shutdown runs once.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                analytics.Shutdown();
                disposed = true;
            }
        }
    }
}
