/*
 * Backs an installation source that groups other sources, passing every service unchanged to the
 * shared base class. When an install completes, it first records the result on itself. It then
 * records the same result on those child view models whose sources appear in the completed
 * snapshot.
 */
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.ProcessManagement;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.AppCenter.ViewModels
{
    public class GroupInstallationSourceViewModel : InstallationSourceViewModelBase
    {
        public GroupInstallationSourceViewModel(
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

        public override void UpdateOnInstallationCompleted(InstallationSourceSnapshot installationSourceSnapshot, InstallationResultStatus status)
        {
            // The group's own state is updated before any child, using the same operation and
            // status the children receive afterwards.
            UpdateOnSourceOperationFinished(InstallationOperation.Install, status);

            // Only children whose InstallationSource is contained in the snapshot's child list are
            // selected, so the rest keep their current state. Copying them into a new list lets
            // the loop walk a fixed set even if Children changes while the children are being
            // updated.
            var childrenSources = new List<InstallationSourceViewModelBase>(Children.Where(x => installationSourceSnapshot.Children.Contains(x.InstallationSource)));
            // Notify children of completion
            foreach (var child in childrenSources)
            {
                // Every selected child gets the group's overall status rather than a result of its
                // own.
                child.UpdateOnSourceOperationFinished(InstallationOperation.Install, status);
            }
        }
    }
}
