using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations {
    /// <summary>
    /// Provides information about the progress of an installation.
    /// </summary>
    public class InstallationProgressChangedEventArgs {
        /// <summary>
        /// Creates an instance of <see cref="InstallationProgressChangedEventArgs"/> class.
        /// </summary>
        /// <param name="installationSourceSnapshot">
        /// The source of the installation which changed its progress.
        /// </param>
        /// <param name="package">
        /// The description of the package which changed its progress.
        /// </param>
        /// <param name="optionalPackages">
        /// The optional packages of the package which changed its progress.
        /// </param>
        /// <param name="percentage">
        /// The progress percentage of the package.
        /// </param>
        /// <param name="installationProgressState">
        /// The state of the installation for the given package.
        /// </param>
        public InstallationProgressChangedEventArgs(
            InstallationSourceSnapshot installationSourceSnapshot,
            PackageInfo package,
            IReadOnlyList<PackageInfo> optionalPackages,
            uint percentage,
            InstallationProgressState installationProgressState
        ) {
            // Every argument is stored as passed, with no validation. Percentage is not
            // range-checked here, and OptionalPackages may be null if a caller passes null.
            // Handlers get exactly what the raiser supplied.
            this.InstallationSourceSnapshot = installationSourceSnapshot;
            Package = package;
            OptionalPackages = optionalPackages;
            Percentage = percentage;
            InstallationProgressState = installationProgressState;
        }

        /// <summary>
        /// Gets the installation source of the installation with changed progress percentage.
        /// </summary>
        public InstallationSourceSnapshot InstallationSourceSnapshot { get; }

        /// <summary>
        /// Gets the package mapped to the installation <see cref="InstallationSource"/>.
        /// </summary>
        public PackageInfo Package { get; }

        /// <summary>
        /// Gets a list of optional packages if available.
        /// </summary>
        public IReadOnlyList<PackageInfo> OptionalPackages { get; }

        /// <summary>
        /// Gets the progress percentage of the package.
        /// </summary>
        public uint Percentage { get; }

        /// <summary>
        /// Gets the packageInfo state with changed progress percentage.
        /// </summary>
        public InstallationProgressState InstallationProgressState { get; }
    }
}
