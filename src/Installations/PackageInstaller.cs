/*
 * Installs a Windows app package and its optional packages. It downloads the app's installer
 * manifest through the update URI for the app name, works out which optional packages to request,
 * and passes the resulting URIs to PackageManager.AddPackageAsync. Install is the entry point: it
 * fetches the manifest, merges optional packages from three sources when the manifest lists any,
 * and delegates to InstallPackageInternal. InstallPackageInternal installs external dependencies
 * first, then runs the deployment while forwarding its progress and cancellation. Both layers
 * report failures as a PackageInstallationResult status instead of throwing, and log them and send
 * them to telemetry under the caller's transaction. The class keeps no mutable state, and each
 * package lookup or deployment creates a fresh PackageManager.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.PackageUpdater.Service;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Windows.Packages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Management.Deployment;

namespace QuareFen.AppCenter.Installations
{
    internal class PackageInstaller : IPackageInstaller
    {
        /// <summary>
        /// packageDependenciesProvider splits the manifest's dependencies into those passed
        /// straight to the deployment and others that externalPackageInstallationManager checks and
        /// installs one by one beforehand.
        /// </summary>
        private readonly IPackageDependenciesProvider packageDependenciesProvider;
        private readonly IAppInstallerDownloader appInstallerDownloader;
        private readonly IUpdateUriProvider updateUriProvider;
        private readonly IExternalPackageInstallationManager externalPackageInstallationManager;
        private readonly ITelemetry telemetry;
        private readonly ILogger logger;

        public PackageInstaller(
            IPackageDependenciesProvider packageDependenciesProvider,
            IAppInstallerDownloader appInstallerDownloader,
            IUpdateUriProvider updateUriProvider,
            IExternalPackageInstallationManager externalPackageInstallationManager,
            ITelemetry telemetry,
            ILogger logger)
        {
            this.packageDependenciesProvider = packageDependenciesProvider;
            this.appInstallerDownloader = appInstallerDownloader;
            this.updateUriProvider = updateUriProvider;
            this.externalPackageInstallationManager = externalPackageInstallationManager;
            this.telemetry = telemetry;
            this.logger = logger;
        }

        /// <summary>
        /// Returns a result rather than throwing for failures inside the try. The caller's
        /// optionalPackages are used only when the manifest lists optional packages; otherwise they
        /// are replaced by an empty list.
        /// </summary>
        public async Task<PackageInstallationResult> Install(
            PackageInfo package,
            IReadOnlyList<PackageInfo> optionalPackages,
            Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback,
            ITransaction parentTransaction,
            CancellationToken cancellationToken)
        {
            // Stays null when there is no parent transaction, which is why every Finish call on it
            // is null-conditional.
            var spanWrapper = parentTransaction?.StartChild("PackageInstallWrapper");
            PackageInstallationResult packageInstallationResult;
            try
            {
                var appInstaller = await GetAppInstallerAsync(package.AppName, package.FamilyName).ConfigureAwait(false);
                // With no optional packages in the manifest, the main package or bundle is
                // installed on its own, so any optional packages the caller asked for are dropped.
                if (AppInstallerHasOptionalPackages(appInstaller))
                {
                    // Throws InvalidOperationException for an empty family name, which lands in
                    // the generic catch below and becomes an Error result.
                    var currentPackage = GetInstalledPackage(package);
                    // Optional packages already installed as dependencies of the current main
                    // package are carried into the request, so an update includes them alongside
                    // the new selection.
                    IReadOnlyList<global::Windows.ApplicationModel.Package> currentOptionalPackages = currentPackage == null ? Array.Empty<global::Windows.ApplicationModel.Package>() : currentPackage.Dependencies.Where(x => x.IsOptional).ToList();

                    var appInstallerOptionalPackages = appInstaller.OptionalPackages.ToList();

                    // A set merges the three sources: what is installed now, what the caller asked
                    // for, and what the manifest offers.
                    var optionalPackagesToInstall = new HashSet<PackageInfo>();

                    foreach (var x in currentOptionalPackages.Select(x => new PackageInfo(x.Id.Name, package.AppName, x.Id.PublisherId, PackageType.OptionalPackage, string.Empty)))
                    {
                        optionalPackagesToInstall.Add(x);
                    }

                    foreach (var x in optionalPackages)
                    {
                        optionalPackagesToInstall.Add(x);
                    }

                    // Every optional package in the manifest is added, so the final list always
                    // covers the manifest's whole optional set, whatever subset the caller passed.
                    foreach (var x in appInstallerOptionalPackages.Select(x => new PackageInfo(x.Name, string.Empty, x.Publisher, PackageType.OptionalPackage, string.Empty)))
                    {
                        optionalPackagesToInstall.Add(x);
                    }

                    // Reassigning the parameter means the catch blocks below report the merged
                    // list if a later step fails. Failures before this point report the caller's
                    // original list.
                    optionalPackages = optionalPackagesToInstall.ToList();

                    packageInstallationResult = await InstallPackageInternal(appInstaller, package, optionalPackages, progressCallback, parentTransaction, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    packageInstallationResult = await InstallPackageInternal(appInstaller, package, Array.Empty<PackageInfo>(), progressCallback, parentTransaction, cancellationToken).ConfigureAwait(false);
                }

                // InstallPackageInternal handles its own install errors, so Ok here means no
                // exception escaped it, not that installation succeeded. The result status carries
                // the real outcome.
                spanWrapper?.Finish(SpanStatus.Ok);
            }
            catch (OperationCanceledException ex)
            {
                // Resets the caller's progress display to 0 and None, because no installation is
                // running any more.
                progressCallback?.Invoke(package, optionalPackages, 0, InstallationProgressState.None);
                packageInstallationResult = new PackageInstallationResult(package, optionalPackages, InstallationResultStatus.Cancelled, null, ex);
                spanWrapper?.Finish(ex, SpanStatus.Cancelled);
            }
            catch (Exception ex)
            {
                logger.LogError($"PackageInstaller: Installation failed for package \"{package.FamilyName}\" with the following exception:", ex);

                // Attaching the parent transaction to the telemetry scope ties the reported
                // exception to the same trace as the spans.
                telemetry.WithScope(scope =>
                {
                    if (parentTransaction != null)
                    {
                        scope.Transaction = parentTransaction;
                    }
                    SendExceptionToTelemetry(ex);
                });
                spanWrapper?.Finish(ex, SpanStatus.InternalError);
                packageInstallationResult = new PackageInstallationResult(package, optionalPackages, InstallationResultStatus.Error, null, ex);
            }

            return packageInstallationResult;
        }

        /// <summary>
        /// Searches the current user's packages (an empty user security id selects the current
        /// user) of main or optional type with the given family name. Returns the first match, or
        /// null when nothing is installed.
        /// </summary>
        private global::Windows.ApplicationModel.Package GetInstalledPackage(PackageInfo packageInfo)
        {
            var packageManager = new PackageManager();

            if (string.IsNullOrEmpty(packageInfo.FamilyName))
            {
                throw new InvalidOperationException("Package family name is null or empty string. Please ensure it is properly initialized.");
            }

            var installedPackages = packageManager.FindPackagesForUserWithPackageTypes(
                string.Empty,
                packageInfo.FamilyName,
                PackageTypes.Main |
                PackageTypes.Optional);
            return installedPackages != null && installedPackages.Any() ? installedPackages.First() : null;
        }

        /// <summary>
        /// Returns null when the package is not installed, and throws the same
        /// InvalidOperationException for an empty family name.
        /// </summary>
        public Version GetInstalledPackageVersion(PackageInfo packageInfo)
        {
            var installedPackage = GetInstalledPackage(packageInfo);
            return installedPackage?.Id.Version.ToSystemVersion();
        }

        /// <summary>
        /// Resolves the update URI from the application name and downloads the manifest from it.
        /// The family name only appears in the log text, and no cancellation token reaches the
        /// download.
        /// </summary>
        private async Task<AppInstaller> GetAppInstallerAsync(string applicationName, string packageFamilyName)
        {
            logger.LogInfo($"PackageInstaller: Getting update URI for app name '{applicationName}'...");
            var updateUri = updateUriProvider.GetUpdateUri(applicationName);

            logger.LogInfo($"PackageInstaller: Getting AppInstaller for package '{packageFamilyName}' from {updateUri} ...");
            var appInstaller = await appInstallerDownloader.DownloadAsync(updateUri).ConfigureAwait(false);
            logger.LogInfo($"PackageInstaller: Downloaded AppInstaller version {appInstaller.Version} for package '{packageFamilyName}'.");

            return appInstaller;

        }

        /// <summary>
        /// Same search as the PackageInfo overload, keyed by a bare family name.
        /// IsInstallationSourceInstalled uses it for the main package and each optional package.
        /// </summary>
        private global::Windows.ApplicationModel.Package GetInstalledPackage(string packageFamilyName)
        {
            var packageManager = new PackageManager();

            if (string.IsNullOrEmpty(packageFamilyName))
            {
                throw new InvalidOperationException("Package family name is null or empty string. Please ensure it is properly initialized.");
            }

            var installedPackages = packageManager.FindPackagesForUserWithPackageTypes(
                string.Empty,
                packageFamilyName,
                PackageTypes.Main |
                PackageTypes.Optional);
            return installedPackages != null && installedPackages.Any() ? installedPackages.First() : null;
        }

        /// <summary>
        /// A Package counts as installed when its family is found. A Bundle also needs every
        /// optional package found; with an empty optional list, All returns true, so only the main
        /// family matters.
        /// </summary>
        private bool IsInstallationSourceInstalled(PackageInfo packageInfo, IReadOnlyList<PackageInfo> optionalPackages)
        {
            if (packageInfo.PackageType == PackageType.Package)
            {
                return GetInstalledPackage(packageInfo.FamilyName) != null;
            }

            if (packageInfo.PackageType == PackageType.Bundle)
            {
                return GetInstalledPackage(packageInfo.FamilyName) != null && optionalPackages.All(p => GetInstalledPackage(p.FamilyName) != null);
            }

            throw new NotSupportedException($"PackageType '{packageInfo.PackageType}' is not supported.");
        }


        private bool AppInstallerContainsPackages(AppInstaller appInstaller, IReadOnlyList<PackageInfo> packages)
        {
            return packages.All(
                x => appInstaller.OptionalPackages.Any(
                    y => x.Id == y.Name));
        }

        /// <summary>
        /// The result decides both whether Install merges optional packages and which manifest URI
        /// GetMainPackageUri picks.
        /// </summary>
        private bool AppInstallerHasOptionalPackages(AppInstaller appInstaller)
        {
            return appInstaller.OptionalPackages.Any();
        }

        /// <summary>
        /// Matches each requested package's Id against the manifest entries' Name. Unmatched
        /// requests are logged and skipped rather than failing the install. For example, if the
        /// request is A and B and the manifest has only A, the result is A's URI plus one warning
        /// for B.
        /// </summary>
        private List<Uri> GetOptionalPackageUris(string packageId, AppInstaller appInstaller, IReadOnlyList<PackageInfo> optionalPackages)
        {
            var result = new List<Uri>();
            foreach (var optionalPackage in optionalPackages)
            {
                var current = appInstaller.OptionalPackages
                    .FirstOrDefault(x => x.Name == optionalPackage.Id)?
                    .Uri;
                if (current != null)
                {
                    result.Add(current);
                }
                else
                {
                    logger.LogWarn($"No optional Package Uri was found matching id {optionalPackage.Id} in the app installer of package {packageId}");
                }
            }
            return result;
        }

        /// <summary>
        /// With optional packages present, only the main bundle's URI is used. Without them, the
        /// bundle is preferred and the main package is the fallback. A null result throws
        /// InvalidOperationException, which InstallPackageInternal turns into an Error result.
        /// </summary>
        private Uri GetMainPackageUri(AppInstaller appInstaller)
        {
            Uri packageUri;
            if (appInstaller.OptionalPackages.Any())
            {
                packageUri = appInstaller.MainBundle.Uri;
            }
            else
            {
                packageUri = appInstaller.MainBundle?.Uri ?? appInstaller.MainPackage.Uri;
            }

            if (packageUri == null)
            {
                throw new InvalidOperationException("Main package URI is null. Please ensure all URIs are properly initialized.");
            }

            return packageUri;
        }

        /// <summary>
        /// Status starts as None and is set to Completed, Error or Cancelled along the way. The
        /// finally block and the final constructor read whatever value it has reached.
        /// </summary>
        private async Task<PackageInstallationResult> InstallPackageInternal(
            AppInstaller appInstaller,
            PackageInfo packageInfo,
            IReadOnlyList<PackageInfo> optionalPackages,
            Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback,
            ITransaction parentTransaction,
            CancellationToken cancellationToken)
        {
            ISpan installSpan = null;
            InstallationResultStatus installationResultStatus = InstallationResultStatus.None;
            Exception resultException = null;
            Version resultVersion = null;

            // A token cancelled before any work returns Cancelled with no exception and no
            // progress callback.
            if (cancellationToken.IsCancellationRequested)
            {
                return new PackageInstallationResult(packageInfo, optionalPackages, InstallationResultStatus.Cancelled, null, null);
            }

            try
            {
                progressCallback?.Invoke(packageInfo, optionalPackages, 0, InstallationProgressState.Preparing);
                // The manifest's version is captured before anything can fail. Error results
                // therefore still carry it, and the cancellation path compares the installed
                // version against it.
                resultVersion = appInstaller.Version;

                var packageManager = new PackageManager();
                var mainPackageUri = GetMainPackageUri(appInstaller);

                var optionalPackageUris = GetOptionalPackageUris(packageInfo.Id, appInstaller, optionalPackages);

                var packageDependencies = await packageDependenciesProvider.GetPackageDependencies(appInstaller, cancellationToken).ConfigureAwait(false);

                // A deferred query that is only enumerated when AddPackageAsync receives it as the
                // dependency URI list.
                var installerDependenciesUri = packageDependencies.AppInstallerDependencies.Select(x => x.Uri);

                logger.LogInfo($"PackageInstaller: Package is NOT Optional. Uri: {mainPackageUri}.");


                // External dependencies are installed one at a time before the main deployment
                // starts. A failed install only logs a warning, and the deployment still goes
                // ahead.
                foreach (var otherDependency in packageDependencies.OtherDependencies)
                {
                    if (externalPackageInstallationManager.IsInstalled(otherDependency.Name, otherDependency.MinVersion))
                    {
                        logger.LogInfo($"External Package {otherDependency.Name} with version {otherDependency.MinVersion} is already installed. Skipping installation");
                        continue;
                    }

                    // The token flows into this call, so a cancellation here can surface as
                    // OperationCanceledException and reach the cancellation catch below.
                    var success = await externalPackageInstallationManager.TryInstallPackage(otherDependency.Name, otherDependency.MinVersion, cancellationToken).ConfigureAwait(false);

                    if (success)
                    {
                        logger.LogInfo($"Successfully installed External Package {otherDependency.Name} with version {otherDependency.MinVersion}");
                    }
                    else
                    {
                        logger.LogWarn($"Failed to install External package {otherDependency.Name}");
                    }
                }

                // The last cancellation check before the deployment starts. After this point,
                // cancellation reaches the operation only through the registration below.
                cancellationToken.ThrowIfCancellationRequested();

                // In this overload the nulls fill the optional package family name list and the
                // related package URI list. The optional package URIs go in as packages to
                // install, and running instances of the app are shut down.
                var deploymentOperation = packageManager.AddPackageAsync(
                    mainPackageUri,
                    installerDependenciesUri,
                    DeploymentOptions.ForceApplicationShutdown,
                    packageManager.GetDefaultPackageVolume(),
                    null,
                    optionalPackageUris,
                    null);

                // Cancelling the token cancels the WinRT operation, and awaiting it then throws
                // OperationCanceledException. Disposing the registration at method exit stops
                // later cancellations from touching the finished operation.
                using var registration = cancellationToken.Register(() => deploymentOperation.Cancel());

                // A reported percentage of 0 maps to Preparing and anything higher maps to
                // Processing. For example, a report of 0 yields Preparing and a report of 37
                // yields Processing.
                deploymentOperation.Progress = (_, progress) =>
                {
                    progressCallback?.Invoke(packageInfo, optionalPackages, progress.percentage, progress.percentage == 0 ? InstallationProgressState.Preparing : InstallationProgressState.Processing);
                };

                logger.LogInfo($"PackageInstaller: Installing {packageInfo.FamilyName}...");

                // The span covers only the deployment wait. If an earlier step throws, installSpan
                // is still null and its Finish calls do nothing.
                installSpan = parentTransaction?.StartChild("PackageInstall");

                // This source is never cancelled, so its token never ends the await itself.
                // Cancellation comes only from the registration above.
                using var cancellationTokenSource = new CancellationTokenSource();

                var deploymentResult = await deploymentOperation.AsTask(cancellationTokenSource.Token).ConfigureAwait(false);

                // An empty or missing error text sets Completed, and the extended error check
                // below can still overwrite it. A non-empty text with a null error code leaves the
                // status at None while the span finishes Ok.
                if (string.IsNullOrEmpty(deploymentResult?.ErrorText))
                {
                    installationResultStatus = InstallationResultStatus.Completed;
                }

                if (deploymentResult?.ExtendedErrorCode != null)
                {
                    logger.LogError($"PackageInstaller: Installation failed for package \"{packageInfo.FamilyName}\" with the following exception:", deploymentResult.ExtendedErrorCode);

                    telemetry.WithScope(scope =>
                    {
                        if (parentTransaction != null)
                        {
                            scope.Transaction = parentTransaction;
                        }
                        SendExceptionToTelemetry(deploymentResult.ExtendedErrorCode);
                    });

                    // The span records a wrapper exception whose message combines the error text
                    // with the extended error's message, keeping the original error as its inner
                    // exception.
                    installSpan?.Finish(
                                                new InvalidOperationException(
                                                    $"ErrorText: {deploymentResult?.ErrorText ?? string.Empty}, ErrorCode: {deploymentResult.ExtendedErrorCode.Message}",
                                                    deploymentResult.ExtendedErrorCode), SpanStatus.InternalError);
                    resultException = deploymentResult.ExtendedErrorCode;
                    installationResultStatus = InstallationResultStatus.Error;
                }
                else
                {
                    installSpan?.Finish(SpanStatus.Ok);
                }
                logger.LogInfo($"PackageInstaller: Installation of {packageInfo.FamilyName} finished.");
            }
            catch (OperationCanceledException operationCanceledException)
            {
                // A cancel can arrive after the deployment has already finished, so the package on
                // disk decides the outcome: it counts only at the manifest's version or newer, so a
                // cancelled update of an older version stays Cancelled. Any other package type
                // makes this throw NotSupportedException, which escapes to the caller's catch in
                // Install and is reported as Error.
                var isInstallationSourceInstalled = IsInstallationSourceInstalled(packageInfo, optionalPackages)
                    && GetInstalledPackageVersion(packageInfo) >= resultVersion;

                if (isInstallationSourceInstalled)
                {
                    installationResultStatus = InstallationResultStatus.Completed;
                    installSpan?.Finish(SpanStatus.Ok);
                }
                else
                {
                    resultException = operationCanceledException;
                    installationResultStatus = InstallationResultStatus.Cancelled;
                    installSpan?.Finish(SpanStatus.Cancelled);
                    // Resets the caller's progress display, because the deployment did not end
                    // with the package installed.
                    progressCallback?.Invoke(packageInfo, optionalPackages, 0, InstallationProgressState.None);
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing manifest URI, a dependency lookup error or
                // a deployment throw, becomes an Error result that carries the exception.
                logger.LogError($"PackageInstaller: Installation failed for package \"{packageInfo.FamilyName}\" with the following exception:", ex);

                telemetry.WithScope(scope =>
                {
                    if (parentTransaction != null)
                    {
                        scope.Transaction = parentTransaction;
                    }
                    SendExceptionToTelemetry(ex);
                });
                resultException = ex;
                installationResultStatus = InstallationResultStatus.Error;
                installSpan?.Finish(ex, SpanStatus.InternalError);
            }
            finally
            {
                // Emits a final 100 percent for a normal success and for a cancellation that
                // arrived after the package was already installed. Error, Cancelled and None
                // outcomes emit nothing here.
                if (installationResultStatus == InstallationResultStatus.Completed)
                {
                    progressCallback?.Invoke(packageInfo, optionalPackages, 100, InstallationProgressState.Processing);
                }
            }

            return new PackageInstallationResult(packageInfo, optionalPackages, installationResultStatus, resultVersion, resultException);
        }

        /// <summary>
        /// A COMException, such as a failing HRESULT from deployment, goes to a dedicated telemetry
        /// method, and every other exception goes to the general one.
        /// </summary>
        private void SendExceptionToTelemetry(Exception exception)
        {
            if (exception is COMException comException)
            {
                telemetry.SendComException(comException);
            }
            else
            {
                telemetry.SendException(exception);
            }
        }
    }
}
