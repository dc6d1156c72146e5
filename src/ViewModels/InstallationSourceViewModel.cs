/*
 * Backs a single, non-group installation source, passing every service unchanged to the shared
 * base class. When an install completes, it records the result status on itself as a finished
 * Install operation. Unlike GroupInstallationSourceViewModel, it does not go through the
 * snapshot's children, so no child view model is updated here.
 */
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.ProcessManagement;
using QuareFen.Core.Contracts.Interfaces;
using System;

namespace QuareFen.AppCenter.ViewModels
{
    public class InstallationSourceViewModel : InstallationSourceViewModelBase
    {
        public InstallationSourceViewModel(
            ILogger logger,
            InstallationSource installationSource,
            InstallationSourceViewModelBase parent,
            Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase> installationSourceViewModelFactory,
            IInstallationsManager installationsManager,
            IDispatcher dispatcher,
            IExecutableRunner executableRunner,
            IPrioritizedInstallationsProvider prioritizedInstallationsProvider,
            IAnalyticsService analyticsService,
            QuareFen.Windows.Packages.IPackageWatcher packageWatcher,
            IProtocolNamesProvider protocolNamesProvider)
            : base(
                  logger,
                  installationSource,
                  parent,
                  installationSourceViewModelFactory,
                  installationsManager,
                  dispatcher,
                  executableRunner,
                  prioritizedInstallationsProvider,
                  analyticsService,
                  packageWatcher,
                  protocolNamesProvider)
        {

        }

        /// <summary>
        /// The snapshot argument is not read in this override; only the status is used.
        /// </summary>
        public override void UpdateOnInstallationCompleted(InstallationSourceSnapshot installationSourceSnapshot, InstallationResultStatus status)
        {
            // The status is passed on unchanged, together with the Install operation.
            UpdateOnSourceOperationFinished(InstallationOperation.Install, status);
        }
    }
}
