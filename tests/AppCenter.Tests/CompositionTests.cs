/*
 * Builds the composition as the program's start builds it, with --silent, and checks that each
 * root resolves to one shared instance however it is asked for. The paths checked are the generic
 * Resolve, the Type overload and the CommonServiceLocator ServiceLocator. It then reads the
 * composition's private disposables array to check that no object is held in it twice.
 */
using System.Reflection;
using CommonServiceLocator;
using QuareFen.AppCenter.Analytics;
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
            using var graph = new ProgramGraph("--silent");
            var composition = graph.Composition;

            // All four lookups must return the same non-null object, so a root resolved as a new
            // instance on any path fails here.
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
            // The graph's own Bootstrapper must be the composition's instance, not a second one.
            Assert.Same(graph.Bootstrapper, composition.Resolve<Bootstrapper>());

            // Each disposable singleton is registered once, so it is disposed once.
            var disposables = ((object[])composition.GetType().GetField("_disposablesM05D04di", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(composition)).Where(x => x != null).ToList();
            // The distinct count equals the total only when no instance appears twice.
            Assert.Equal(disposables.Distinct().Count(), disposables.Count);
        }
    }
}
