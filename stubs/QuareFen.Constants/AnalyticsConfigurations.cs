// Stand-in for the maker's QuareFen.Constants.Analytics (not available here): the GA4 data streams, by the stream
// nicknames that the install configuration data names, for production and for the other build types. The measurement
// ids and API secrets here are placeholders of GA4's form, not real keys.
using QuareFen.Constants.Environment;

namespace QuareFen.Constants.Analytics
{
    public class GA4Configuration
    {
        public GA4Configuration(string measurementId, string apiSecret)
        {
            MeasurementId = measurementId;
            ApiSecret = apiSecret;
        }

        public string MeasurementId { get; }

        public string ApiSecret { get; }
    }

    /// <summary>A table from stream nickname (case-insensitive) to GA4 configuration, for each build type.</summary>
    public class DefaultAnalyticsConfiguration
    {
        private readonly IReadOnlyDictionary<string, GA4Configuration> production;
        private readonly IReadOnlyDictionary<string, GA4Configuration> test;

        /// <param name="production">The streams of the Production build.</param>
        /// <param name="test">The streams of every other build type (Test, Experimental, Night, Development).</param>
        public DefaultAnalyticsConfiguration(
            IReadOnlyDictionary<string, GA4Configuration> production,
            IReadOnlyDictionary<string, GA4Configuration> test)
        {
            this.production = new Dictionary<string, GA4Configuration>(production.ToDictionary(p => p.Key, p => p.Value), StringComparer.OrdinalIgnoreCase);
            this.test = new Dictionary<string, GA4Configuration>(test.ToDictionary(p => p.Key, p => p.Value), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The GA4 configuration of the nickname for the build type; false for an empty or unknown nickname.</summary>
        public bool TryGetConfiguration(BuildType buildType, string nickname, out GA4Configuration configuration)
        {
            configuration = null;
            if (string.IsNullOrEmpty(nickname))
            {
                return false;
            }

            var table = buildType == BuildType.Production ? production : test;
            return table.TryGetValue(nickname, out configuration);
        }
    }

    public static class DefaultAnalyticsConfigurations
    {
        /// <summary>
        /// The AppCenter's streams. Nicknames: quarefen, appcenter, mobioffice, mobipdf, mobidrive (each may fill a
        /// primary or a secondary slot of the install configuration data).
        /// </summary>
        public static DefaultAnalyticsConfiguration AppCenter { get; } = new DefaultAnalyticsConfiguration(
            production: new Dictionary<string, GA4Configuration>
            {
                ["quarefen"] = new GA4Configuration("G-QFPRODQF01", "placeholder-prod-quarefen-secret"),
                ["appcenter"] = new GA4Configuration("G-QFPRODAC01", "placeholder-prod-appcenter-secret"),
                ["mobioffice"] = new GA4Configuration("G-QFPRODMO01", "placeholder-prod-mobioffice-secret"),
                ["mobipdf"] = new GA4Configuration("G-QFPRODMP01", "placeholder-prod-mobipdf-secret"),
                ["mobidrive"] = new GA4Configuration("G-QFPRODMD01", "placeholder-prod-mobidrive-secret"),
            },
            test: new Dictionary<string, GA4Configuration>
            {
                ["quarefen"] = new GA4Configuration("G-QFTESTQF01", "placeholder-test-quarefen-secret"),
                ["appcenter"] = new GA4Configuration("G-QFTESTAC01", "placeholder-test-appcenter-secret"),
                ["mobioffice"] = new GA4Configuration("G-QFTESTMO01", "placeholder-test-mobioffice-secret"),
                ["mobipdf"] = new GA4Configuration("G-QFTESTMP01", "placeholder-test-mobipdf-secret"),
                ["mobidrive"] = new GA4Configuration("G-QFTESTMD01", "placeholder-test-mobidrive-secret"),
            });
    }
}
