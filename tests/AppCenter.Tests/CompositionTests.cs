using System.Reflection;
using CommonServiceLocator;
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.DIConfig;
using QuareFen.AppCenter.Installations;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    /// <summary>The start: the composition as Program.Main builds it.</summary>
    public class CompositionTests
    {
        public CompositionTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void EveryLoadableRootResolvesOnceThroughEachPath()
        {
            using var composition = new Composition();
            var serviceLocator = new PureDiServiceLocator(composition);
            ServiceLocator.SetLocatorProvider(() => serviceLocator);

            // RunApp stores the parsed configuration before anything reads it; do the same through the Bootstrapper's storage.
            var bootstrapper = composition.Resolve<Bootstrapper>();
            var storage = (IConfigurationStorage)typeof(Bootstrapper)
                .GetField("configurationStorage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bootstrapper);
            new ConfigurationParser(new QuareFen.Logging.NullLogger(), composition.Resolve<ITelemetry>())
                .TryParse(["--silent"], new LaunchContext(), out var configuration);
            storage.SetConfiguration(configuration);

            void Check<T>()
                where T : class
            {
                var instance = composition.Resolve<T>();
                Assert.NotNull(instance);
                Assert.Same(instance, composition.Resolve<T>());
                Assert.Same(instance, composition.Resolve(typeof(T)));
                Assert.Same(instance, ServiceLocator.Current.GetInstance<T>());
            }

            Check<Bootstrapper>();
            Check<ILogger>();
            Check<ITelemetry>();
            Check<AnalyticsClient>();
            Check<IAutoInstallationsProvider>();
            Check<IAppVersionProvider>();
            Check<IInstallationSourceUiDescriptorProvider>();
            Check<IInstallationErrorInfoProvider>();
            Check<IUserFlowProvider>();
            Assert.Same(bootstrapper, composition.Resolve<Bootstrapper>());
        }
    }
}
