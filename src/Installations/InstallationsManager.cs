/*
 * Installs product snapshots and reports on them. Install puts each request on the action queue.
 * The queued work notes the version already installed, flattens the snapshot through the sources
 * builder, and drops sources that are already present. It then installs the rest in order,
 * stopping after the first one that does not complete. Each package goes to the package installer
 * first and to WinGet if that reports an error. Per-package progress is turned into overall
 * progress by an accumulator built for the pending sources. Afterwards analytics are sent when
 * anything completed, and InstallationCompleted is raised for every outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Management.Deployment;
using QuareFen.AppCenter.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Windows;

namespace QuareFen.AppCenter.Installations
{
    internal class InstallationsManager : IInstallationsManager
    {
        public event EventHandler<InstallationProgressChangedEventArgs> InstallationSourceProgressChanged;
        public event EventHandler<InstallationCompletedEventArgs> InstallationCompleted;

        private readonly ILogger logger;
        private readonly IInstallationSourcesProvider installationSourcesProvider;
        private readonly IActionQueue actionQueue;
        private readonly IAnalyticsService analyticsService;
        private readonly IPackageInstaller packageInstaller;
        /// <summary>
        /// Called once per install with the filtered source list, so progress weights only cover
        /// packages that will actually run.
        /// </summary>
        private readonly Func<IReadOnlyList<InstallationSource>, IInstallationProgressAccumulator> installationProgressAccumulatorFactory;
        private readonly IInstallationSourcesBuilder installationSourcesBuilder;
        private readonly IWinGetInstaller winGetInstaller;
        private readonly ITelemetry telemetry;

        public InstallationsManager(ILogger logger, IInstallationSourcesProvider installationSourcesProvider, IActionQueue actionQueue, IAnalyticsService analyticsService, IPackageInstaller packageInstaller, Func<IReadOnlyList<InstallationSource>, IInstallationProgressAccumulator> installationProgressAccumulatorFactory, IInstallationSourcesBuilder installationSourcesBuilder, IWinGetInstaller winGetInstaller, ITelemetry telemetry)
        {
            this.logger = logger;
            this.installationSourcesProvider = installationSourcesProvider;
            this.actionQueue = actionQueue;
            this.analyticsService = analyticsService;
            this.packageInstaller = packageInstaller;
            this.installationProgressAccumulatorFactory = installationProgressAccumulatorFactory;
            this.installationSourcesBuilder = installationSourcesBuilder;
            this.winGetInstaller = winGetInstaller;
            this.telemetry = telemetry;
        }

        /// <summary>
        /// Returns the first package installed for the current user with the given family name,
        /// counting main and bundle packages, or null when there is none.
        /// </summary>
        private Package GetInstalledPackage(PackageInfo packageInfo)
        {
            var packageManager = new PackageManager();

            if (string.IsNullOrEmpty(packageInfo.FamilyName))
            {
                throw new InvalidOperationException("Package family name is null or empty string. Please ensure it is properly initialized.");
            }
            // An empty user security ID makes the Windows package manager search the current
            // user's packages.
            var packages = packageManager.FindPackagesForUserWithPackageTypes(string.Empty, packageInfo.FamilyName, PackageTypes.Main | PackageTypes.Bundle);

            // A null result and an empty result are both treated as not installed.
            if (packages?.Any() == true)
            {
                return packages.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the installed version for the package, trying the alternative combined package
        /// when the exact one is missing, or null when neither is found.
        /// </summary>
        public Version GetInstalledPackageVersion(PackageInfo packageInfo)
        {
            var package = GetInstalledPackage(packageInfo);
            if (package != null)
            {
                return package.Id.Version.ToSystemVersion();
            }

            // Check alternative package id, ex: QuareFen.MobiOffice if QuareFen.MobiOffice.MobiSheets is not installed
            var alternativePackageId = GetAlternativePackageId(packageInfo);
            if (!string.IsNullOrEmpty(alternativePackageId))
            {
                // Only the id changes; every other field is copied so the lookup uses the same
                // publisher and type.
                var alternativePackageInfo = new PackageInfo(alternativePackageId,
                                                             	packageInfo.AppName,
                                                             	packageInfo.PublisherId,
                                                             	packageInfo.PackageType,
                                                                packageInfo.WinGetId);

                var alternativePackage = GetInstalledPackage(alternativePackageInfo);

                return alternativePackage?.Id.Version.ToSystemVersion();
            }

            return null;
        }

        [Obsolete("This method will be removed in monolith package branch.")]
        private string GetAlternativePackageId(PackageInfo packageInfo)
        {
            // Only these four ids map to the combined id; any other id gets an empty string, which
            // skips the alternative lookup above.
            var individualPackageIds = new[] { "QuareFen.MobiOffice.MobiDocs", "QuareFen.MobiOffice.MobiSheets", "QuareFen.MobiOffice.MobiSlides", "QuareFen.MobiOffice.MobiMail" };
            if (individualPackageIds.Contains(packageInfo.Id))
            {
                return "QuareFen.MobiOffice";
            }

            return string.Empty;
        }

        /// <summary>
        /// A plain package counts as installed when it is found. A bundle needs itself and every
        /// child to be found, so a bundle with no children needs only itself. Any other package
        /// type throws; the builder's output contains only bundles and plain packages.
        /// </summary>
        private bool IsInstallationSourceInstalled(InstallationSource installationSource)
        {
            if (installationSource.PackageInfo.PackageType == PackageType.Package)
            {
                return GetInstalledPackage(installationSource.PackageInfo) != null;
            }

            if (installationSource.PackageInfo.PackageType == PackageType.Bundle)
            {
                return GetInstalledPackage(installationSource.PackageInfo) != null && installationSource.Children.All(p => GetInstalledPackage(p.PackageInfo) != null);
            }

            throw new NotSupportedException($"PackageType '{installationSource.PackageInfo.PackageType}' is not supported.");
        }

        public IEnumerable<InstallationSource> GetSourcesForInstall()
        {
            return installationSourcesProvider.GetSources();
        }
        
        /// <summary>
        /// The returned task completes only when the queue runs the work; the caller's token goes
        /// to the queue, and the work receives the token the queue supplies.
        /// </summary>
        public Task<InstallationResult> Install(InstallationSourceSnapshot installationSourceSnapshot, CancellationToken cancellationToken)
        {
            var task = actionQueue.EnqueueAsync((token) => InstallInternal(installationSourceSnapshot, token), cancellationToken);
            logger.LogInfo($"InstallationsManager.Install: Action queued for execution for package '{installationSourceSnapshot.PackageInfo.FamilyName}'.");
            return task;
        }

        private async Task<(PackageInstallationResult, IReadOnlyList<PackageInstallationResult>)> MultiInstallInternal(InstallationSourceSnapshot installationSourceSnapshot, CancellationToken cancellationToken)
        {
            PackageInstallationResult installationResult = null;
            var installationResults = new List<PackageInstallationResult>();

            // Filtering happens before the accumulator is created, so a bundle whose children are
            // all present is skipped entirely.
            IReadOnlyList<InstallationSource> sources = installationSourcesBuilder.Build(new[] { installationSourceSnapshot }).Where(x => !IsInstallationSourceInstalled(x)).ToList();
            IInstallationProgressAccumulator progressAccumulator = installationProgressAccumulatorFactory(sources);

            // Every report names the snapshot's package as the product, even while a dependency is
            // installing, so listeners see one product's overall percentage.
            Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback = (PackageInfo package, IReadOnlyList<PackageInfo> optionalPackages, uint progress, InstallationProgressState state) =>
            {
                (uint progressPercentage, InstallationProgressState progressState) = progressAccumulator.GetProgressInfo(package, progress, state);
                OnInstallationProgress(installationSourceSnapshot, installationSourceSnapshot.PackageInfo, optionalPackages, progressPercentage, progressState);
            };

            foreach (InstallationSource source in sources)
            {
                // Once a source errors or is cancelled, the rest are skipped and get no result.
                // For example, with [bundle, B, C] where B fails, C never runs, two results are
                // recorded, and the aggregate carries B's status.
                if (installationResult == null || installationResult.InstallationStatus == InstallationResultStatus.Completed)
                {
                    installationResult = await RunPackageInstaller(source.PackageInfo,
                                                                   source.Children.Select(x => x.PackageInfo).ToList(),
                                                                   progressCallback,
                                                                   cancellationToken);
                    installationResults.Add(installationResult);
                }
            }

            // Status, version and error come from the last source that ran, which is either the
            // first failure or the final success. When no source ran, nothing was left to install,
            // so the snapshot counts as completed.
            var aggregatedInstallationResult = new PackageInstallationResult(installationSourceSnapshot.PackageInfo,
                                                                             installationSourceSnapshot.Children.Select(x => x.PackageInfo).ToList(),
                                                                             installationResult?.InstallationStatus ?? InstallationResultStatus.Completed,
                                                                             installationResult?.Version,
                                                                             installationResult?.Error);

            return (aggregatedInstallationResult, installationResults);
        }

        private async Task<InstallationResult> InstallInternal(InstallationSourceSnapshot installationSourceSnapshot, CancellationToken cancellationToken)
        {
            // This is overwritten by the aggregated status before any return.
            var installationStatus = InstallationResultStatus.None;
            
            var optionalPackages = installationSourceSnapshot.Children.Select(x => x.PackageInfo).ToList();
            // The queued notification is raised only for snapshots that have child sources.
            if (optionalPackages.Count > 0)
            {
                InstallationSourceProgressChanged?.Invoke(this, new InstallationProgressChangedEventArgs(installationSourceSnapshot, installationSourceSnapshot.PackageInfo, optionalPackages, 0, InstallationProgressState.Queued));
            }
            
            // The elapsed time reported to analytics covers version lookups as well as all
            // installs.
            var analyticsStopwatch = Stopwatch.StartNew();

            // This is read before installing so that, afterwards, a first install or an upgrade
            // can be told apart from reinstalling the same version.
            var installedVersion = GetInstalledPackageVersion(installationSourceSnapshot.PackageInfo);

            var (packageInstallationResult, results) = await MultiInstallInternal(installationSourceSnapshot, cancellationToken);

            var error = packageInstallationResult.Error;
            installationStatus = packageInstallationResult.InstallationStatus;

            // Analytics are sent when at least one source completed, even if a later one failed.
            if (results.Any(x => x.InstallationStatus == InstallationResultStatus.Completed))
            {
                var newVersion = GetInstalledPackageVersion(installationSourceSnapshot.PackageInfo);
                // The product success analytic is skipped when the version did not rise, such as a
                // same-version reinstall.
                if (installedVersion == null || installedVersion < newVersion)
                {
                    analyticsService.SendProductInstallSuccessAnalytic(installationSourceSnapshot, analyticsStopwatch.ElapsedMilliseconds, newVersion.ToString());
                }
                
                // Optional children are reported with the main package's version; dependency
                // children only when their own install completed in this run.
                foreach (var childSource in installationSourceSnapshot.Children)
                {
                    var childVersion = GetInstalledChildSourceVersion(childSource, newVersion, results);
                    if (childVersion != null)
                    {
                        analyticsService.SendModuleInstallSuccessAnalytic(childSource, analyticsStopwatch.ElapsedMilliseconds, childVersion.ToString());
                    }
                }

                analyticsService.SendInstallSuccessMobiOfficeAnalyticIfNeeded(installationSourceSnapshot);
                analyticsService.SendInstallSuccessAnalyticIfNeeded(installationSourceSnapshot);
            }

            // Raised for success, failure and cancellation alike, after any analytics.
            InstallationCompleted?.Invoke(this, new InstallationCompletedEventArgs(installationSourceSnapshot, packageInstallationResult));

            return new InstallationResult(installationSourceSnapshot, InstallationOperation.Install, installationStatus, error);
        }

        private async Task<PackageInstallationResult> RunPackageInstaller(PackageInfo packageInfo, 
                                                                          IReadOnlyList<PackageInfo> optionalPackages,
                                                                          Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback,
                                                                          CancellationToken cancellationToken)
        {
            // One telemetry transaction spans the direct attempt and any WinGet fallback; the same
            // object is passed to both installers.
            var transaction = telemetry.StartTransaction("PackageInstallTest", packageInfo.FamilyName);
            transaction.SetTag("winget_fallback", "None");
            var result = await packageInstaller.Install(packageInfo, optionalPackages, progressCallback, transaction, cancellationToken);

            // Only an error triggers the fallback, not a cancellation. The fallback receives no
            // optional packages, and its result replaces the first one.
            if (result.InstallationStatus == InstallationResultStatus.Error)
            {
                result = await winGetInstaller.InstallAsync(packageInfo, null, transaction, cancellationToken);
            }

            // Completed maps to Ok and Cancelled to Cancelled. Every other status, including None,
            // finishes the transaction as an internal error with the result's error attached.
            switch (result.InstallationStatus)
            {
                case InstallationResultStatus.Completed:
                    transaction.Finish(SpanStatus.Ok);
                    break;
                case InstallationResultStatus.Cancelled:
                    transaction.Finish(SpanStatus.Cancelled);
                    break;
                default:
                    transaction.Finish(result.Error, SpanStatus.InternalError);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Logs the overall percentage, then forwards it to InstallationSourceProgressChanged
        /// listeners.
        /// </summary>
        private void OnInstallationProgress(InstallationSourceSnapshot installationSourceSnapshot, PackageInfo package, IReadOnlyList<PackageInfo> optionalPackages, uint progress, InstallationProgressState progressState)
        {
            logger.LogInfo($"InstallationsManager.ProgressChanged: Product: {package.FamilyName}, Progress: {progress}%");
            var args = new InstallationProgressChangedEventArgs(installationSourceSnapshot, package, optionalPackages, progress, progressState);
            InstallationSourceProgressChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Optional packages ship with the main package, so they share its version. Other children
        /// take the version from the first completed result for their package; if there is none,
        /// the result is null and no analytic is sent.
        /// </summary>
        private Version GetInstalledChildSourceVersion(InstallationSource childSource, Version mainPackageVersion, IReadOnlyList<PackageInstallationResult> results)
        {
            if (childSource.PackageInfo.PackageType == PackageType.OptionalPackage)
            {
                return mainPackageVersion;
            }

            var result = results.FirstOrDefault(x => x.PackageInfo == childSource.PackageInfo && x.InstallationStatus == InstallationResultStatus.Completed);
            return result?.Version;
        }
    }
}
