/*
 * Flattens product snapshots into the ordered list of sources to install. A bundle is emitted
 * first, keeping only its optional-package children, and each of its plain-package children
 * follows as a separate source with no children. A plain package is emitted as a childless copy.
 * Any other top-level package type yields nothing. For example, a bundle with children [optional
 * A, package B] produces [bundle{A}, B{}]. Results for several snapshots are appended in input
 * order.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.AppCenter.Installations
{
    internal class InstallationSourcesBuilder : IInstallationSourcesBuilder
    {
        public IReadOnlyList<InstallationSource> Build(IReadOnlyList<InstallationSourceSnapshot> installationSourceSnapshots)
        {
            var installationSources = new List<InstallationSource>();
            foreach (var installationSourceSnapshot in installationSourceSnapshots)
            {
                installationSources.AddRange(BuildInternal(installationSourceSnapshot));
            }

            return installationSources;
        }

        private IReadOnlyList<InstallationSource> BuildInternal(InstallationSourceSnapshot installationSourceSnapshot)
        {
            var installationSources = new List<InstallationSource>();
            
            if (installationSourceSnapshot.PackageInfo.PackageType == PackageType.Bundle)
            {
                // Children of any other type are dropped from both lists.
                var optionalSources = installationSourceSnapshot.Children.Where(x => x.PackageInfo.PackageType == PackageType.OptionalPackage).ToList();
                var packageSources = installationSourceSnapshot.Children.Where(x => x.PackageInfo.PackageType == PackageType.Package).ToList();
                            
                installationSources.Add(new InstallationSourceSnapshot(installationSourceSnapshot, optionalSources));

                foreach (var dependencySource in packageSources)
                {
                    // Dependencies are installed as standalone packages, so their own children are
                    // cleared.
                    installationSources.Add(new InstallationSourceSnapshot(dependencySource, children: new InstallationSource[] { }));
                }
            }
            else if (installationSourceSnapshot.PackageInfo.PackageType == PackageType.Package)
            {
                installationSources.Add(new InstallationSourceSnapshot(installationSourceSnapshot, children: new InstallationSource[] { }));
            }

            return installationSources;
        }
    }
}
