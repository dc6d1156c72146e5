namespace QuareFen.AppCenter.Installations {
    /// <summary>
    /// Serves as information about an installation event.
    /// </summary>
    public class InstallationCompletedEventArgs {
        /// <summary>
        /// Creates an instance of type <see cref="InstallationCompletedEventArgs"/>.
        /// </summary>
        /// <param name="installationSourceSnapshot">
        /// The installation source which is attempted.
        /// </param>
        /// <param name="packageInstallationResult">
        /// The result of the installation process.
        /// </param>
        public InstallationCompletedEventArgs(
            InstallationSourceSnapshot installationSourceSnapshot,
            PackageInstallationResult packageInstallationResult
        ) {
            // Both values are stored exactly as passed, without null checks. Get-only properties
            // keep them from being reassigned after construction.
            this.InstallationSourceSnapshot = installationSourceSnapshot;
            this.PackageInstallationResult = packageInstallationResult;
        }

        /// <summary>
        /// Gets the <see cref="InstallationSourceSnapshot"/> which contains details about the
        /// installation.
        /// </summary>
        public InstallationSourceSnapshot InstallationSourceSnapshot { get; }

        /// <summary>
        /// Gets the <see cref="PackageInstallationResult"/> containing the result of the process.
        /// </summary>
        public PackageInstallationResult PackageInstallationResult { get; }
    }
}
