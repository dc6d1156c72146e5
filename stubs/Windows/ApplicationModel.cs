// Stand-in for Windows.ApplicationModel (Package, PackageId, PackageVersion of the Windows SDK): read-only views of
// the records of the simulated package store (Windows.Internal.PackageStore).
using Windows.Internal;

namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;

        public override string ToString() => $"{Major}.{Minor}.{Build}.{Revision}";
    }

    public sealed class PackageId
    {
        internal PackageId(StoredPackage record)
        {
            var version = record.GetVersion();
            Name = record.Name;
            Publisher = record.Publisher;
            PublisherId = record.PublisherId;
            FamilyName = record.FamilyName;
            FullName = record.FullName;
            Version = new PackageVersion
            {
                Major = (ushort)Math.Max(version.Major, 0),
                Minor = (ushort)Math.Max(version.Minor, 0),
                Build = (ushort)Math.Max(version.Build, 0),
                Revision = (ushort)Math.Max(version.Revision, 0),
            };
        }

        public string Name { get; }

        public string Publisher { get; }

        public string PublisherId { get; }

        public string FamilyName { get; }

        public string FullName { get; }

        public PackageVersion Version { get; }
    }

    public sealed class Package
    {
        private readonly StoredPackage record;

        /// <summary>
        /// This stub has a public constructor built from a store record. The Windows SDK Package
        /// has no public constructor, and its instances come from the system, for example
        /// Package.Current or PackageManager.
        /// </summary>
        public Package(StoredPackage record)
        {
            this.record = record ?? throw new ArgumentNullException(nameof(record));
            Id = new PackageId(record);
        }

        public PackageId Id { get; }

        public bool IsOptional => record.IsOptional;

        public bool IsBundle => record.IsBundle;

        public bool IsFramework => record.IsFramework;

        /// <summary>
        /// The installed packages this one depends on, and the installed optional packages that depend on it, as
        /// Windows lists them.
        /// </summary>
        public IReadOnlyList<Package> Dependencies
        {
            get
            {
                var installed = PackageStore.GetPackages();
                return installed
                    .Where(p => !string.Equals(p.FullName, record.FullName, StringComparison.OrdinalIgnoreCase)
                                && ((record.Dependencies?.Contains(p.FamilyName, StringComparer.OrdinalIgnoreCase) ?? false)
                                    || (p.IsOptional && (p.Dependencies?.Contains(record.FamilyName, StringComparer.OrdinalIgnoreCase) ?? false))))
                    .Select(p => new Package(p))
                    .ToList();
            }
        }
    }
}
