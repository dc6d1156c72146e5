/*
 * Runs installs, updates and cancellations end to end against locally served packages. Each test
 * writes settings so the update service base URI points at a folder holding an app installer
 * manifest, builds a ProgramGraph, then drives an item view model or the package installer
 * directly. StalledServer holds a package download open, so cancellation arrives while the
 * deployment is still running. The InstallationCompleted handlers sample command state at the
 * moment the install finishes.
 */
using QuareFen.AppCenter.Installations;
using Windows.Internal;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class InstallTests
    {
        public InstallTests()
        {
            TestEnvironment.Init();
            TestEnvironment.Reset();
        }

        [Fact]
        public async Task InstallingAnItem_DeploysTheManifestsPackage_RaisesCompletedAndSendsTheSuccessAnalytic()
        {
            using var collect = new CollectListener();
            var folder = TestPackages.NewFolder();
            var source = TestPackages.MobiPdf();
            var msix = TestPackages.Msix(folder, source.PackageInfo.Id, "1.2.3.0");
            // The manifest names the package by its file name, which is resolved against the
            // folder served as the base URI.
            TestPackages.AppInstaller(folder, source.PackageInfo.AppName, source.PackageInfo.Id, "1.2.3.0", Path.GetFileName(msix));
            TestEnvironment.WriteSettings(("GA4Endpoint", collect.Endpoint), ("UpdateServiceBaseUri", TestPackages.BaseUri(folder)));
            using var graph = new ProgramGraph();
            graph.UseAnalyticsStreams();
            var item = graph.ViewModel(source);
            InstallationCompletedEventArgs completed = null;
            var installableWhileInstalling = true;
            // The handler records the event and whether Install could run at that moment; the test
            // expects Install to be disabled while completion is being raised.
            graph.Manager.InstallationCompleted += (_, e) => (completed, installableWhileInstalling) = (e, item.InstallCommand.CanExecute());

            // Runs the install the way the item's command would, but awaitably, so the test gets
            // the result.
            var result = await item.RunInstallOrUninstallAsync(new InstallationSourceSnapshot(source, source.Children));

            Assert.Equal(InstallationResultStatus.Completed, result.Result);
            Assert.False(installableWhileInstalling);
            Assert.Equal(new Version(1, 2, 3, 0), graph.Manager.GetInstalledPackageVersion(source.PackageInfo));
            Assert.Equal(InstallationResultStatus.Completed, completed?.PackageInstallationResult.InstallationStatus);
            // WaitFor blocks until a request containing the event name reaches the listener.
            Assert.Contains("\"install_success_mobipdf\"", collect.WaitFor("install_success_mobipdf"));
        }

        [Fact]
        public async Task CancellingAnInstallWhileItDeploys_EndsCancelled()
        {
            // The package is served by a local server that answers only once the test is over, so the deployment is
            // still downloading it when the item's Cancel runs.
            using var server = new StalledServer();
            var folder = TestPackages.NewFolder();
            var source = TestPackages.MobiPdf();
            // This manifest points at the server's package URI instead of at a file in the folder.
            TestPackages.AppInstaller(folder, source.PackageInfo.AppName, source.PackageInfo.Id, "1.0.0.0", server.PackageUri);
            TestEnvironment.WriteSettings(("UpdateServiceBaseUri", TestPackages.BaseUri(folder)));
            using var graph = new ProgramGraph();
            var item = graph.ViewModel(source);

            var install = item.RunInstallOrUninstallAsync(new InstallationSourceSnapshot(source, source.Children));
            // Waiting for the server's first request makes sure the deployment is downloading
            // before the cancel; the 20-second delay bounds the wait.
            Assert.Same(server.Requested, await Task.WhenAny(server.Requested, Task.Delay(TimeSpan.FromSeconds(20))));
            // Cancel must be available while the install is running.
            Assert.True(item.CancelCommand.CanExecute());
            item.CancelCommand.Execute();
            // If cancelling did not stop the deployment, the stalled download would keep install
            // pending and the delay would win.
            var finished = await Task.WhenAny(install, Task.Delay(TimeSpan.FromSeconds(20)));

            Assert.Same(install, finished);
            Assert.Equal(InstallationResultStatus.Cancelled, (await install).Result);
            // Nothing may be left installed after the cancel.
            Assert.Null(graph.Manager.GetInstalledPackageVersion(source.PackageInfo));
            // CanCancel must turn false once the install has ended.
            Assert.False(item.CanCancel);
        }

        [Fact]
        public async Task ReinstallingAnInstalledItem_KeepsOpenDisabledUntilItEnds()
        {
            var source = TestPackages.MobiPdf();
            PackageStore.Add(new StoredPackage { Name = source.PackageInfo.Id, Publisher = TestPackages.Publisher, Version = "1.0.0.0" });
            using var graph = new ProgramGraph();
            var item = graph.ViewModel(source);
            var openableWhileInstalling = true;
            // Records whether Open was allowed while completion was being raised.
            graph.Manager.InstallationCompleted += (_, e) => openableWhileInstalling = item.OpenCommand.CanExecute("MobiPDF");

            await item.RunInstallOrUninstallAsync(new InstallationSourceSnapshot(source, source.Children));

            Assert.False(openableWhileInstalling);
            // Once the install has ended, Open must be allowed again.
            Assert.True(item.OpenCommand.CanExecute("MobiPDF"));
        }

        [Fact]
        public async Task CancellingAnUpdateWhileItDeploys_EndsCancelled_AndKeepsTheOldVersion()
        {
            using var server = new StalledServer();
            var folder = TestPackages.NewFolder();
            var source = TestPackages.MobiPdf();
            PackageStore.Add(new StoredPackage { Name = source.PackageInfo.Id, Publisher = TestPackages.Publisher, Version = "1.0.0.0" });
            TestPackages.AppInstaller(folder, source.PackageInfo.AppName, source.PackageInfo.Id, "2.0.0.0", server.PackageUri);
            TestEnvironment.WriteSettings(("UpdateServiceBaseUri", TestPackages.BaseUri(folder)));
            using var graph = new ProgramGraph();
            using var cancellation = new CancellationTokenSource();

            // Calls the package installer directly with a token the test owns, without going
            // through an item view model.
            var update = graph.PackageInstaller.Install(source.PackageInfo, Array.Empty<PackageInfo>(), null, null, cancellation.Token);
            Assert.Same(server.Requested, await Task.WhenAny(server.Requested, Task.Delay(TimeSpan.FromSeconds(20))));
            cancellation.Cancel();
            var result = await update;

            Assert.Equal(InstallationResultStatus.Cancelled, result.InstallationStatus);
            // The old version must still be installed after the cancel.
            Assert.Equal(new Version(1, 0, 0, 0), graph.Manager.GetInstalledPackageVersion(source.PackageInfo));
        }
    }
}
