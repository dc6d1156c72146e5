/*
 * Checks ConfigurationParser and ConfigurationManager: silent mode may come from a plain argument
 * or from inside a protocol URI, each parse gets its own tracking id, and the manager refuses to
 * replace a configuration once it has been set.
 */
using QuareFen.AppCenter.Configuration;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class ConfigurationTests
    {
        public ConfigurationTests() => TestEnvironment.Init();

        /// <summary>
        /// The rows are a plain --silent argument, the same switch inside the protocol URI, and no
        /// arguments at all, which must not be silent.
        /// </summary>
        [Theory]
        [InlineData(true, "--silent")]
        [InlineData(true, "quarefen-appcenter-protocol:--silent")]
        [InlineData(false)]
        public void TryParse_ReadsSilentFromTheArgumentOrTheProtocolUri(bool expectedSilent, params string[] args)
        {
            using var graph = new ProgramGraph();
            var parser = new ConfigurationParser(graph.Logger, graph.Telemetry);

            Assert.True(parser.TryParse(args, new LaunchContext(), out var configuration));
            Assert.True(parser.TryParse(args, new LaunchContext(), out var secondConfiguration));

            Assert.Equal(expectedSilent, configuration.IsSilent);
            Assert.True(configuration.AutoInstallEnabled);
            // Each parse makes a new tracking id, so two parses of identical input must differ.
            Assert.NotEqual(configuration.TrackingId, secondConfiguration.TrackingId);
        }

        [Fact]
        public void SetConfiguration_RefusesASecondConfiguration_AndKeepsTheFirst()
        {
            var manager = new ConfigurationManager();
            // Before any configuration is set, GetConfiguration throws rather than returning null.
            Assert.Throws<InvalidOperationException>(() => manager.GetConfiguration());
            using var graph = new ProgramGraph();
            var parser = new ConfigurationParser(graph.Logger, graph.Telemetry);
            parser.TryParse(new string[0], new LaunchContext(), out var first);
            parser.TryParse(new[] { "--silent" }, new LaunchContext(), out var second);

            manager.SetConfiguration(first);

            // The second set throws and must leave the first configuration in place.
            Assert.Throws<InvalidOperationException>(() => manager.SetConfiguration(second));
            Assert.Same(first, manager.GetConfiguration());
        }
    }
}
