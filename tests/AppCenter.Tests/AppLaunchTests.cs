/*
 * Deploys a test package that declares a protocol handler, then checks that launching the product
 * through the program's launcher starts that handler and sends the launch analytic event to the
 * local collect listener. The handler writes the URI it was started with into a marker file, which
 * the test polls.
 */
using QuareFen.AppCenter.Installations;
using Windows.Internal;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class AppLaunchTests
    {
        public AppLaunchTests()
        {
            TestEnvironment.Init();
            TestEnvironment.Reset();
        }

        [Fact]
        public async Task LaunchAsync_StartsTheHandlerTheInstalledPackageDeclares_AndSendsTheLaunchAnalytic()
        {
            using var collect = new CollectListener();
            TestEnvironment.WriteSettings(("GA4Endpoint", collect.Endpoint));
            var folder = TestPackages.NewFolder();
            var marker = Path.Combine(folder, "launched.txt");
            var msix = TestPackages.Msix(folder, "QuareFen.MobiPdf", "1.0.0.0", protocol: "mobipdf-protocol", marker: marker);
            // Deploys straight from the local package file, so the package is already installed
            // when the graph is built.
            await PackageDeployer.DeployAsync(new Uri(msix), null, null, false, null, CancellationToken.None);
            using var graph = new ProgramGraph();
            graph.UseAnalyticsStreams();

            await graph.Launcher.LaunchAsync(new AppLaunchContext("MobiPDF"));

            // The marker is polled for up to ten seconds until it exists and has content, because
            // the handler writes it on its own schedule.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(marker) && File.ReadAllText(marker).Length > 0, TimeSpan.FromSeconds(10)));
            // The handler must have been started with a URI in its declared protocol scheme.
            Assert.StartsWith("mobipdf-protocol:", File.ReadAllText(marker));
            Assert.Contains("\"installer_app_launch_mobipdf\"", collect.WaitFor("installer_app_launch_mobipdf"));
        }
    }
}
