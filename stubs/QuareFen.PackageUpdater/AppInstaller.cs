// Stand-in for the maker's update service client QuareFen.PackageUpdater.Service (not available here):
// a parsed App Installer manifest (.appinstaller, namespace http://schemas.microsoft.com/appx/appinstaller/...).
using System;
using System.Collections.Generic;

namespace QuareFen.PackageUpdater.Service
{
    public class AppInstaller
    {
        public AppInstaller(
            Version version,
            AppInstallerPackage mainBundle,
            AppInstallerPackage mainPackage,
            IReadOnlyList<AppInstallerPackage> optionalPackages,
            IReadOnlyList<AppInstallerPackage> dependencies)
        {
            Version = version;
            MainBundle = mainBundle;
            MainPackage = mainPackage;
            OptionalPackages = optionalPackages ?? Array.Empty<AppInstallerPackage>();
            Dependencies = dependencies ?? Array.Empty<AppInstallerPackage>();
        }

        /// <summary>AppInstaller@Version.</summary>
        public Version Version { get; }

        /// <summary>The MainBundle element, or null when the manifest has a MainPackage.</summary>
        public AppInstallerPackage MainBundle { get; }

        /// <summary>The MainPackage element, or null when the manifest has a MainBundle.</summary>
        public AppInstallerPackage MainPackage { get; }

        /// <summary>The packages and bundles of OptionalPackages.</summary>
        public IReadOnlyList<AppInstallerPackage> OptionalPackages { get; }

        /// <summary>The packages and bundles of Dependencies: deployed together with the main package.</summary>
        public IReadOnlyList<AppInstallerPackage> Dependencies { get; }
    }

    /// <summary>A Package, Bundle, MainPackage or MainBundle element of an App Installer manifest.</summary>
    public class AppInstallerPackage
    {
        public AppInstallerPackage(string name, string publisher, Version version, Uri uri, bool isBundle)
        {
            Name = name;
            Publisher = publisher;
            Version = version;
            Uri = uri;
            IsBundle = isBundle;
        }

        public string Name { get; }

        /// <summary>The publisher's distinguished name ("CN=...").</summary>
        public string Publisher { get; }

        public Version Version { get; }

        public Uri Uri { get; }

        public bool IsBundle { get; }
    }
}
