/*
 * Checks that a package added to the package store from outside the program raises the package
 * watcher's event and marks the matching view model item installed. The handler is hooked before
 * the store changes, and the test then polls for up to ten seconds because the change need not
 * arrive before Add returns.
 */
using Windows.Internal;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class PackageWatcherTests
    {
        public PackageWatcherTests()
        {
            TestEnvironment.Init();
            TestEnvironment.Reset();
        }

        [Fact]
        public void APackageInstalledOutsideTheProgram_MakesItsItemInstalled()
        {
            using var graph = new ProgramGraph();
            var source = TestPackages.MobiPdf();
            var item = graph.ViewModel(source);
            var raised = false;
            // Only events for this package's family name count, and |= keeps the flag set once it
            // is true.
            graph.PackageWatcher.PackageInstalled += (_, e) => raised |= e.Package.Id.FamilyName == source.PackageInfo.FamilyName;
            Assert.False(item.IsInstalled);

            PackageStore.Add(new StoredPackage { Name = source.PackageInfo.Id, Publisher = TestPackages.Publisher, Version = "1.0.0.0" });

            Assert.True(SpinWait.SpinUntil(() => raised && item.IsInstalled, TimeSpan.FromSeconds(10)));
            Assert.False(item.CanInstall);
            Assert.True(item.CanOpen);
        }
    }
}
