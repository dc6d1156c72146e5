/*
 * Converts the progress of one package into overall progress across an ordered list of
 * installation sources. Each source gets a weight equal to its child count, or 1 when it has none,
 * and the total weight is summed once in the constructor. GetProgressInfo looks up the package's
 * position, counts the full weight of every earlier source as completed, scales the current
 * package by its own weight, and adjusts the reported state so the sequence reads as one
 * continuous operation. Packages not in the list pass their progress and state through unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.AppCenter.Installations {
    internal class InstallationProgressAccumulator : IInstallationProgressAccumulator {
        private readonly IReadOnlyList<InstallationSource> installationSources;
        /// <summary>
        /// Keyed by PackageInfo, so each source's package must be distinct; the constructor throws
        /// InvalidOperationException on a repeat.
        /// </summary>
        private readonly Dictionary<PackageInfo, PackageProgressInfo> packageInfoToProgressInfoMap;
        private readonly int totalProgressWeight;

        public InstallationProgressAccumulator(IReadOnlyList<InstallationSource> installationSources) {
            this.installationSources = installationSources;
            this.packageInfoToProgressInfoMap = this.CreateProgressInfoMap(installationSources);
            // With an empty source list this is 0, but then every lookup misses, so the division
            // in GetProgressInfo is never reached.
            this.totalProgressWeight = installationSources.Select(this.GetProgressWeight).Sum();
        }

        private Dictionary<PackageInfo, PackageProgressInfo> CreateProgressInfoMap(IReadOnlyList<InstallationSource> installationSources) {
            var packageInfoMap = new Dictionary<PackageInfo, PackageProgressInfo>();
            for (int i = 0; i < installationSources.Count; i++) {
                InstallationSource installationSource = installationSources[i];
                PackageInfo packageInfo = installationSource.PackageInfo;
                if (packageInfoMap.ContainsKey(packageInfo)) {
                    throw new InvalidOperationException("Installation source already exists.");
                }

                packageInfoMap[packageInfo] = new PackageProgressInfo(i, this.GetProgressWeight(installationSource));
            }

            return packageInfoMap;
        }

        private int GetExecutingPackageIndex(PackageInfo packageInfo) {
            // -1 marks a package that is not part of this installation.
            int index = -1;
            if (this.packageInfoToProgressInfoMap.TryGetValue(packageInfo, out PackageProgressInfo progressInfo)) {
                index = progressInfo.Index;
            }

            return index;
        }

        private int GetProgressWeight(InstallationSource installationSource) {
            // For example a source with 4 children weighs 4, and one with no children weighs 1.
            return installationSource.Children.Count > 0 ? installationSource.Children.Count : 1;
        }

        private int GetAccumulatedProgressWeight(int currentIndex) {
            int progressWeight = 0;
            // Sums the weights of the sources before currentIndex, treating them as finished;
            // index 0 gives 0. It loops on each call, so its cost grows with the position.
            for (int i = 0; i < currentIndex; i++) {
                PackageInfo packageInfo = this.installationSources[i].PackageInfo;
                progressWeight += this.packageInfoToProgressInfoMap[packageInfo].ProgressWeight;
            }

            return progressWeight;
        }

        public (uint Progress, InstallationProgressState State) GetProgressInfo(
            PackageInfo packageInfo,
            uint packageProgress,
            InstallationProgressState packageState
        ) {
            var progressState = packageState;
            uint progressPercentage = packageProgress;
            int currentExecutingIndex = this.GetExecutingPackageIndex(packageInfo);
            if (currentExecutingIndex >= 0) {
                InstallationSource installationSource = this.installationSources[currentExecutingIndex];
                var progressWeight = this.GetProgressWeight(installationSource);
                // Example: weights [1, 3, 1] give a total of 5. Index 1 at 50% yields (1*100 +
                // 50*3) / 5 = 50 overall. The integer division truncates, for example 49.9
                // becomes 49.
                progressPercentage = (uint)((this.GetAccumulatedProgressWeight(currentExecutingIndex) * 100 + packageProgress * progressWeight) / totalProgressWeight);
                progressState = this.GetAccumulatedState(currentExecutingIndex, packageState, packageProgress);
            }

            return (progressPercentage, progressState);
        }

        private InstallationProgressState GetAccumulatedState(
            int currentExecutingIndex,
            InstallationProgressState packageState,
            uint packageProgress
        ) {
            var progressState = packageState;
            // A later package that starts with Preparing is shown as Processing, since overall
            // work has already begun.
            if (currentExecutingIndex > 0) {
                if (packageState == InstallationProgressState.Preparing) {
                    progressState = InstallationProgressState.Processing;
                }
            }
            // For example with three sources, index 0 or 1 reporting None at 30 is shown as
            // Processing, while the last source keeps None.
            if (currentExecutingIndex < this.installationSources.Count - 1) {
                if (packageProgress > 0 && packageState == InstallationProgressState.None) {
                    progressState = InstallationProgressState.Processing;
                }
            }

            return progressState;
        }

        /// <summary>
        /// Index is the source's position in the list and ProgressWeight its precomputed weight.
        /// </summary>
        private record PackageProgressInfo(int Index, int ProgressWeight);
    }
}
