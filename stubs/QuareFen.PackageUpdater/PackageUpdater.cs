// Stand-in for the maker's QuareFen.PackageUpdater.Service package updater (not available here). Only the
// composition's setup (src/DIConfig/Composition.SetUp.cs) names it, and no composition root reaches it.
namespace QuareFen.PackageUpdater.Service
{
    public interface IPackageUpdater
    {
    }

    public class PackageUpdater : IPackageUpdater
    {
    }
}
