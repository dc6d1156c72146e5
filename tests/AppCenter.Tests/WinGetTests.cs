/*
 * Tests installation through WinGet. It covers the fallback from a failed deployment to WinGet,
 * where a permile setting chooses between running in this process and running the command line,
 * and it covers the command line installer's error and cancellation results. The constructor puts
 * a stub winget build at the front of PATH, so the installer runs the stub instead of any system
 * winget.
 */
using QuareFen.AppCenter.Installations;
using Windows.Internal;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class WinGetTests
    {
        /// <summary>
        /// Five levels up from the test output folder is where the stub project's build output is
        /// expected.
        /// </summary>
        private static readonly string WinGetFolder =
            Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "winget", "bin", "Debug", "net48"));

        public WinGetTests()
        {
            TestEnvironment.Init();
            TestEnvironment.Reset();
            var path = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            // Matching whole entries means that each test's constructor adds the folder only once.
            if (!path.Split(Path.PathSeparator).Contains(WinGetFolder))
            {
                Environment.SetEnvironmentVariable("PATH", WinGetFolder + Path.PathSeparator + path);
            }
        }

        /// <summary>
        /// The last assertion pairs "100" with an install inside this process and "900" with an
        /// install by the separate winget process.
        /// </summary>
        [Theory]
        [InlineData("100", true)]
        [InlineData("900", false)]
        public async Task AFailedDeployment_FallsBackToWinGetByPermile_AndInstallsFromTheCatalog(string permile, bool installsInThisProcess)
        {
            var folder = TestPackages.NewFolder();
            var source = TestPackages.MobiPdf();
            // The manifest names a package file that is not there, so the deployment fails.
            TestPackages.AppInstaller(folder, source.PackageInfo.AppName, source.PackageInfo.Id, "1.0.0.0", "missing.msix");
            PackageStore.AddToCatalog(source.PackageInfo.WinGetId, TestPackages.Msix(folder, source.PackageInfo.Id, "2.0.0.0"));
            TestEnvironment.WriteSettings(("UpdateServiceBaseUri", TestPackages.BaseUri(folder)));
            using var graph = new ProgramGraph();
            graph.Data.Permile = permile;
            // The WinGet API installs inside this process; the winget command line installs from a process of its own.
            var addedHere = false;
            // A change made by a separate winget process does not raise this event here, so the
            // flag tells the two routes apart.
            EventHandler<PackageStoreChangedEventArgs> changed = (_, e) => addedHere |= e.Added != null;
            PackageStore.Changed += changed;
            try
            {
                var result = await graph.Manager.Install(new InstallationSourceSnapshot(source, source.Children), CancellationToken.None);

                Assert.Equal(InstallationResultStatus.Completed, result.Result);
                Assert.Equal(new Version(2, 0, 0, 0), graph.Manager.GetInstalledPackageVersion(source.PackageInfo));
                Assert.Equal(installsInThisProcess, addedHere);
            }
            finally
            {
                // PackageStore.Changed is static, so the handler must come off to keep it out of
                // later tests.
                PackageStore.Changed -= changed;
            }
        }

        [Fact]
        public async Task WinGetCliInstaller_AnIdTheCatalogLacks_IsAnError()
        {
            using var graph = new ProgramGraph();

            // Nothing was added to the catalog after Reset, so winget cannot find this id.
            var result = await graph.WinGetCliInstaller.InstallAsync(TestPackages.MobiPdf().PackageInfo, null, null, CancellationToken.None);

            Assert.Equal(InstallationResultStatus.Error, result.InstallationStatus);
            Assert.Null(graph.Manager.GetInstalledPackageVersion(TestPackages.MobiPdf().PackageInfo));
        }

        [Fact]
        public async Task WinGetCliInstaller_CancelledWhileWinGetRuns_IsCancelled()
        {
            // The catalog's package is served by a local server that does not answer, so winget is still running.
            using var server = new StalledServer();
            var packageInfo = TestPackages.MobiPdf().PackageInfo;
            PackageStore.AddToCatalog(packageInfo.WinGetId, server.PackageUri);
            using var graph = new ProgramGraph();
            using var cancellation = new CancellationTokenSource();

            var install = graph.WinGetCliInstaller.InstallAsync(packageInfo, null, null, cancellation.Token);
            // This waits for the stub server's first request, so cancellation lands while winget
            // is downloading; the cap turns a stall into a failed assertion instead of a hang.
            Assert.Same(server.Requested, await Task.WhenAny(server.Requested, Task.Delay(TimeSpan.FromSeconds(30))));
            cancellation.Cancel();

            // If cancelling does not end the install within 20 seconds, this fails instead of
            // waiting on winget.
            Assert.Same(install, await Task.WhenAny(install, Task.Delay(TimeSpan.FromSeconds(20))));
            Assert.Equal(InstallationResultStatus.Cancelled, (await install).InstallationStatus);
        }
    }
}
