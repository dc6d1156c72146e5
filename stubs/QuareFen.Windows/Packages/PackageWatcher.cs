// Stand-in for the maker's QuareFen.Windows.Packages.IPackageWatcher, PackageWatcher and InstallPackageStateEventArgs
// (not available here). On Windows it follows the user's package catalog (PackageCatalog's install and uninstall
// events); here it follows the simulated package store: changes made in this process at once, and changes made by
// other processes (the winget command, another instance) through the store's change stamp, checked every second.
using Windows.ApplicationModel;
using Windows.Internal;

namespace QuareFen.Windows.Packages
{
    public class InstallPackageStateEventArgs : EventArgs
    {
        public InstallPackageStateEventArgs(Package package)
        {
            Package = package;
        }

        public Package Package { get; }
    }

    public interface IPackageWatcher
    {
        event EventHandler<InstallPackageStateEventArgs> PackageInstalled;

        event EventHandler<InstallPackageStateEventArgs> PackageUninstalled;
    }

    public class PackageWatcher : IPackageWatcher
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);

        private readonly object sync = new object();
        private readonly Timer timer;
        private Dictionary<string, StoredPackage> knownPackages;
        private long knownStamp;

        public PackageWatcher()
        {
            knownStamp = PackageStore.ChangeStamp;
            knownPackages = ReadPackages();
            PackageStore.Changed += (sender, e) => Refresh();
            timer = new Timer(_ => Poll(), null, PollInterval, PollInterval);
        }

        public event EventHandler<InstallPackageStateEventArgs> PackageInstalled;

        public event EventHandler<InstallPackageStateEventArgs> PackageUninstalled;

        private void Poll()
        {
            try
            {
                if (PackageStore.ChangeStamp != Volatile.Read(ref knownStamp))
                {
                    Refresh();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // The store is busy or unreadable for now; the next poll tries again.
            }
        }

        /// <summary>Compares the store with the packages known so far and raises an event for each difference.</summary>
        private void Refresh()
        {
            List<StoredPackage> installed;
            List<StoredPackage> uninstalled;
            lock (sync)
            {
                Volatile.Write(ref knownStamp, PackageStore.ChangeStamp);
                var current = ReadPackages();
                installed = current.Values.Where(p => !knownPackages.ContainsKey(p.FullName)).ToList();
                uninstalled = knownPackages.Values.Where(p => !current.ContainsKey(p.FullName)).ToList();
                knownPackages = current;
            }

            foreach (var package in uninstalled)
            {
                PackageUninstalled?.Invoke(this, new InstallPackageStateEventArgs(new Package(package)));
            }

            foreach (var package in installed)
            {
                PackageInstalled?.Invoke(this, new InstallPackageStateEventArgs(new Package(package)));
            }
        }

        private static Dictionary<string, StoredPackage> ReadPackages()
        {
            var packages = new Dictionary<string, StoredPackage>(StringComparer.OrdinalIgnoreCase);
            foreach (var package in PackageStore.GetPackages())
            {
                packages[package.FullName] = package;
            }

            return packages;
        }
    }
}
