/*
 * Installs one package through the winget COM API (Microsoft.Management.Deployment). It reports
 * progress through a caller callback and records a tracing span under an optional parent
 * transaction. InstallAsync tags the transaction and opens the span. InstallInternal then extracts
 * the winget metadata file before InstallProjectedInternal connects to the "winget" catalog, finds
 * the package by exact id and runs a silent per-user install. Failures and cancellation are caught
 * and turned into a PackageInstallationResult with status Cancelled or Error, and errors are also
 * logged and sent to telemetry with the parent transaction attached.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Windows.Packages;
using Microsoft.Management.Deployment;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Stateless between calls apart from the three injected services, so one instance can run
    /// several installs; each call builds its own COM objects and result.
    /// </summary>
    internal class WinGetInstaller : IWinGetInstaller
    {
        /// <summary>
        /// Creates every winget COM object used here (PackageManager, FindPackagesOptions,
        /// PackageMatchFilter, InstallOptions); a null from it is turned into an
        /// InvalidOperationException at the call site.
        /// </summary>
        private readonly IComInstanceProvider comInstanceProvider;
        private readonly ITelemetry telemetry;
        private readonly ILogger logger;

        public WinGetInstaller(IComInstanceProvider comInstanceProvider, ITelemetry telemetry, ILogger logger)
        {
            this.comInstanceProvider = comInstanceProvider;
            this.telemetry = telemetry;
            this.logger = logger;
        }

        /// <summary>
        /// Entry point. The outer catches only see exceptions that escape InstallInternal; the
        /// inner methods already catch what happens during extraction and installation and return a
        /// result for it.
        /// </summary>
        public async Task<PackageInstallationResult> InstallAsync(
            PackageInfo packageInfo,
            Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback,
            ITransaction parentTransaction,
            CancellationToken cancellationToken)
        {
            // The tag is set before the child span is started; with a null transaction both steps
            // are skipped and span stays null, so every later span call is null-conditional.
            parentTransaction?.SetTag("winget_fallback", "WinGetApi");
            ISpan span = parentTransaction?.StartChild("WinGetApi");

            try
            {
                return await InstallInternal(packageInfo, progressCallback, parentTransaction, span, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                // On cancellation the callback is reset to 0 percent with state None, and the
                // result carries the cancellation exception.
                progressCallback?.Invoke(packageInfo, Array.Empty<PackageInfo>(), 0, InstallationProgressState.None);
                PackageInstallationResult cancelledResult = new PackageInstallationResult(packageInfo, Array.Empty<PackageInfo>(),
                    InstallationResultStatus.Cancelled, null, ex);
                span?.Finish(SpanStatus.Cancelled);
                return cancelledResult;
            }
            catch (Exception ex)
            {
                // Every error report attaches the parent transaction to the telemetry scope only
                // when one exists, so the event is linked to the same trace as the span.
                logger.LogError($"WinGetInstaller: Installation failed for package \"{packageInfo.Id}\" with the following exception:", ex);
                telemetry.WithScope(scope =>
                {
                    if (parentTransaction != null)
                    {
                        scope.Transaction = parentTransaction;
                    }

                    SendExceptionToTelemetry(ex);
                });
                span?.Finish(ex, SpanStatus.InternalError);
                return new PackageInstallationResult(packageInfo, Array.Empty<PackageInfo>(), InstallationResultStatus.Error, null, ex);
            }
        }

        /// <summary>
        /// Splits metadata extraction from the install so the winmd file is in place before any
        /// projected winget type is touched; those types are used only in InstallProjectedInternal,
        /// which runs after this step.
        /// </summary>
        private async Task<PackageInstallationResult> InstallInternal(
            PackageInfo packageInfo,
            Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback,
            ITransaction parentTransaction,
            ISpan span,
            CancellationToken cancellationToken)
        {
            // Materialize the winget metadata lazily, only when this fallback is actually used.
            try
            {
                // Does nothing if the file already exists next to the application; otherwise it
                // copies it out of the assembly's embedded resource.
                WinGetWinmdProvider.EnsurePresent();
            }
            catch (Exception ex)
            {
                // A failed extraction ends the install as Error without calling winget at all, and
                // it finishes the span here.
                logger.LogError($"WinGetInstaller: Failed to materialize Microsoft.Management.Deployment.winmd for package \"{packageInfo.Id}\".", ex);
                telemetry.WithScope(scope =>
                {
                    if (parentTransaction != null)
                    {
                        scope.Transaction = parentTransaction;
                    }

                    SendExceptionToTelemetry(ex);
                });
                span?.Finish(ex, SpanStatus.InternalError);
                return new PackageInstallationResult(packageInfo, Array.Empty<PackageInfo>(), InstallationResultStatus.Error, null, ex);
            }

            return await InstallProjectedInternal(packageInfo, progressCallback, parentTransaction, span, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// COM exceptions go to a separate telemetry method, all others to the general one; both
        /// pass the same true flag.
        /// </summary>
        private void SendExceptionToTelemetry(Exception exception)
        {
            if (exception is System.Runtime.InteropServices.COMException comException)
            {
                telemetry.SendComException(comException, true);
            }
            else
            {
                telemetry.SendException(exception, true);
            }
        }

        /// <summary>
        /// Each branch sets status and capturedException and finishes the span itself; one result
        /// is built from them at the end instead of returning from each branch.
        /// </summary>
        private async Task<PackageInstallationResult> InstallProjectedInternal(
            PackageInfo packageInfo,
            Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback,
            ITransaction parentTransaction,
            ISpan span,
            CancellationToken cancellationToken)
        {
            // None is overwritten on every path: Cancelled, Completed or Error.
            InstallationResultStatus status = InstallationResultStatus.None;
            Exception capturedException = null;

            try
            {
                // A token that is already cancelled skips winget entirely. The result is Cancelled
                // with no exception attached, and the span is finished as on every other path.
                if (cancellationToken.IsCancellationRequested)
                {
                    status = InstallationResultStatus.Cancelled;
                    span?.Finish(SpanStatus.Cancelled);
                }
                else
                {
                    // Preparing at 0 percent is sent before any COM object is created, so the
                    // caller sees activity even if catalog connection is slow.
                    progressCallback?.Invoke(packageInfo, Array.Empty<PackageInfo>(), 0, InstallationProgressState.Preparing);

                    PackageManager packageManager = comInstanceProvider.CreateInstance<PackageManager>()
                        ?? throw new InvalidOperationException("WinGetInstaller: Failed to create PackageManager instance");

                    PackageCatalogReference catalogRef = packageManager.GetPackageCatalogByName("winget")
                        ?? throw new InvalidOperationException("WinGetInstaller: GetPackageCatalogByName(\"winget\") returned null");

                    // AsTask with the caller's token lets cancellation abort the connect; it then
                    // surfaces as OperationCanceledException and is handled as Cancelled, not
                    // Error.
                    ConnectResult connectResult = await catalogRef.ConnectAsync().AsTask(cancellationToken).ConfigureAwait(false);

                    logger.LogInfo($"WinGetInstaller: ConnectAsync status: {connectResult.Status}");

                    // Both an Ok status and a non-null catalog are needed before searching; the
                    // thrown message carries the extended error code for the log.
                    if (connectResult.Status != ConnectResultStatus.Ok || connectResult.PackageCatalog == null)
                    {
                        throw new InvalidOperationException(
                            $"WinGetInstaller: Could not connect to winget catalog. Status: {connectResult.Status}; ExtendedErrorCode: {connectResult.ExtendedErrorCode}");
                    }

                    FindPackagesOptions findOptions = comInstanceProvider.CreateInstance<FindPackagesOptions>()
                        ?? throw new InvalidOperationException("WinGetInstaller: Failed to create FindPackagesOptions instance");

                    PackageMatchFilter matchFilter = comInstanceProvider.CreateInstance<PackageMatchFilter>()
                        ?? throw new InvalidOperationException("WinGetInstaller: Failed to create PackageMatchFilter instance");

                    // Matches on exact equality with WinGetId; packageInfo.Id is used only in log
                    // text.
                    matchFilter.Field = PackageMatchField.Id;
                    matchFilter.Option = PackageFieldMatchOption.Equals;
                    matchFilter.Value = packageInfo.WinGetId;

                    findOptions.Filters.Add(matchFilter);

                    FindPackagesResult findResult = await connectResult.PackageCatalog.FindPackagesAsync(findOptions).AsTask(cancellationToken).ConfigureAwait(false);

                    logger.LogInfo($"WinGetInstaller: FindPackagesAsync status: {findResult.Status}; Matches: {findResult.Matches.Count}");

                    if (findResult.Status != FindPackagesResultStatus.Ok)
                    {
                        throw new InvalidOperationException(
                            $"WinGetInstaller: FindPackagesAsync failed. Status: {findResult.Status}; ExtendedErrorCode: {findResult.ExtendedErrorCode}");
                    }

                    // Zero matches is an error; with several matches the first one is installed.
                    if (findResult.Matches.Count == 0)
                    {
                        throw new InvalidOperationException($"WinGetInstaller: Package '{packageInfo.WinGetId}' not found in winget catalog");
                    }

                    CatalogPackage catalogPackage = findResult.Matches[0].CatalogPackage;
                    logger.LogInfo($"WinGetInstaller: Found package Id: {catalogPackage.Id}; Name: {catalogPackage.Name}");

                    InstallOptions installOptions = comInstanceProvider.CreateInstance<InstallOptions>()
                        ?? throw new InvalidOperationException("WinGetInstaller: Failed to create InstallOptions instance");

                    // Silent mode, user scope and pre-accepted agreements, so winget is not
                    // expected to prompt the user during the install.
                    installOptions.PackageInstallMode = PackageInstallMode.Silent;
                    installOptions.PackageInstallScope = PackageInstallScope.User;
                    installOptions.AcceptPackageAgreements = true;

                    var installOperation = packageManager.InstallPackageAsync(catalogPackage, installOptions);
                    // Maps winget progress to the caller's scale. For example, Downloading with
                    // DownloadProgress 0.5 gives (uint)50.0 = 50 with state Preparing. The cast
                    // truncates, so 0.999 gives 99. Installing and PostInstall share Processing
                    // and use InstallationProgress; any other state reports 0 with Preparing.
                    installOperation.Progress = (_, progress) =>
                    {
                        uint percentage;
                        InstallationProgressState state;

                        switch (progress.State)
                        {
                            case PackageInstallProgressState.Queued:
                                percentage = 0;
                                state = InstallationProgressState.Queued;
                                break;

                            case PackageInstallProgressState.Downloading:
                                percentage = (uint)(progress.DownloadProgress * 100);
                                state = InstallationProgressState.Preparing;
                                break;

                            case PackageInstallProgressState.Installing:
                            case PackageInstallProgressState.PostInstall:
                                percentage = (uint)(progress.InstallationProgress * 100);
                                state = InstallationProgressState.Processing;
                                break;

                            default:
                                percentage = 0;
                                state = InstallationProgressState.Preparing;
                                break;
                        }

                        logger.LogInfo($"WinGetInstaller: Progress — State: {progress.State}, Download: {progress.DownloadProgress * 100:F1}%, Install: {progress.InstallationProgress * 100:F1}%");
                        progressCallback?.Invoke(packageInfo, Array.Empty<PackageInfo>(), percentage, state);
                    };

                    logger.LogInfo($"WinGetInstaller: Installing '{packageInfo.Id}'...");

                    // This source is cancelled only from the fallback below, when cancelling the
                    // operation directly throws.
                    using var cts = new CancellationTokenSource();
                    // Registered on the caller's token. It first asks the winget operation to
                    // cancel itself, then falls back to cancelling cts so that the awaited task
                    // ends. Both using declarations release the registration and source when the
                    // method leaves this block.
                    using var registration = cancellationToken.Register(() =>
                    {
                        try
                        {
                            installOperation.Cancel();
                        }
                        catch
                        {
                            // Fallback to token cancellation bridge if direct cancel is unavailable.
                            cts.Cancel();
                        }
                    });

                    InstallResult installResult = await installOperation.AsTask(cts.Token).ConfigureAwait(false);

                    logger.LogInfo($"WinGetInstaller: InstallPackageAsync completed. Status: {installResult.Status}; InstallerErrorCode: {installResult.InstallerErrorCode}; ExtendedErrorCode: {installResult.ExtendedErrorCode}");

                    // Only an Ok status counts as Completed. Any other status becomes an exception
                    // that is logged, reported and stored but not thrown, so the general catch
                    // below does not report it a second time.
                    if (installResult.Status == InstallResultStatus.Ok)
                    {
                        status = InstallationResultStatus.Completed;
                        span?.Finish(SpanStatus.Ok);
                    }
                    else
                    {
                        InvalidOperationException installException = new InvalidOperationException(
                            $"WinGetInstaller: Install failed. Status: {installResult.Status}; InstallerErrorCode: {installResult.InstallerErrorCode}; ExtendedErrorCode: {installResult.ExtendedErrorCode}");

                        logger.LogError($"WinGetInstaller: Installation failed for '{packageInfo.Id}'", installException);
                        telemetry.WithScope(scope =>
                        {
                            if (parentTransaction != null)
                            {
                                scope.Transaction = parentTransaction;
                            }

                            SendExceptionToTelemetry(installException);
                        });
                        span?.Finish(installException, SpanStatus.InternalError);
                        capturedException = installException;
                        status = InstallationResultStatus.Error;
                    }

                    // Written for both the Ok and the non-Ok outcome.
                    logger.LogInfo($"WinGetInstaller: Installation of '{packageInfo.Id}' finished.");
                }
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation during connect, search or install ends here with the exception
                // attached, unlike the early-cancel path; progress is reset to 0 with state None.
                capturedException = ex;
                status = InstallationResultStatus.Cancelled;
                span?.Finish(SpanStatus.Cancelled);
                progressCallback?.Invoke(packageInfo, Array.Empty<PackageInfo>(), 0, InstallationProgressState.None);
            }
            catch (Exception ex)
            {
                // Covers the null COM objects, connect and search failures and COM errors thrown
                // by winget; they are logged and reported, and the span is finished with
                // InternalError.
                logger.LogError($"WinGetInstaller: Installation failed for package \"{packageInfo.Id}\" with the following exception:", ex);
                telemetry.WithScope(scope =>
                {
                    if (parentTransaction != null)
                    {
                        scope.Transaction = parentTransaction;
                    }

                    SendExceptionToTelemetry(ex);
                });
                capturedException = ex;
                status = InstallationResultStatus.Error;
                span?.Finish(ex, SpanStatus.InternalError);
            }
            finally
            {
                // Runs after any catch. Only a Completed install sends a final 100 percent
                // Processing callback, so a success always ends the progress at 100.
                if (status == InstallationResultStatus.Completed)
                {
                    progressCallback?.Invoke(packageInfo, Array.Empty<PackageInfo>(), 100, InstallationProgressState.Processing);
                }
            }

            // winget reports no dependent packages here, so the related-package list is empty and
            // the fourth argument is null.
            return new PackageInstallationResult(packageInfo, Array.Empty<PackageInfo>(), status, null, capturedException);
        }
    }
}
