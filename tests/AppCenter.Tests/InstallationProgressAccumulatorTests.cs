using QuareFen.AppCenter.Installations;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class InstallationProgressAccumulatorTests
    {
        private static InstallationSource Source(string id, params InstallationSource[] children)
        {
            var packageInfo = new PackageInfo(id, "app." + id, "publisher", children.Length > 0 ? PackageType.Bundle : PackageType.Package, id);
            return new InstallationSource(packageInfo, id, null, id, null, children);
        }

        [Fact]
        public void WeighsEachSourceByItsChildrenInListOrder()
        {
            // Weights 1, 3 and 1 out of 5: the sources cover 0-20, 20-80 and 80-100 of the overall figure.
            InstallationSource single = Source("single");
            InstallationSource bundle = Source("bundle", Source("a"), Source("b"), Source("c"));
            InstallationSource last = Source("last");
            var accumulator = new InstallationProgressAccumulator(new[] { single, bundle, last });

            Assert.Equal((10u, InstallationProgressState.Processing),
                accumulator.GetProgressInfo(single.PackageInfo, 50, InstallationProgressState.Processing));
            Assert.Equal(50u, accumulator.GetProgressInfo(bundle.PackageInfo, 50, InstallationProgressState.Processing).Progress);
            Assert.Equal(80u, accumulator.GetProgressInfo(bundle.PackageInfo, 100, InstallationProgressState.Processing).Progress);
            Assert.Equal(100u, accumulator.GetProgressInfo(last.PackageInfo, 100, InstallationProgressState.Processing).Progress);

            // A later package preparing does not take the overall state back to Preparing.
            Assert.Equal((20u, InstallationProgressState.Processing),
                accumulator.GetProgressInfo(bundle.PackageInfo, 0, InstallationProgressState.Preparing));

            // A package that is not in the list passes through unchanged.
            var other = new PackageInfo("other", "app.other", "publisher", PackageType.Package, "other");
            Assert.Equal((42u, InstallationProgressState.Preparing),
                accumulator.GetProgressInfo(other, 42, InstallationProgressState.Preparing));

            // Three equal weights: the last package at 100 is the whole batch, exactly 100.
            InstallationSource third = Source("third");
            var equalWeights = new InstallationProgressAccumulator(new[] { Source("first"), Source("second"), third });
            Assert.Equal(100u, equalWeights.GetProgressInfo(third.PackageInfo, 100, InstallationProgressState.Processing).Progress);
        }
    }
}
