// Stand-in for the maker's QuareFen.Data contracts (not available here): where install configuration data comes from
// and how a default one is made.
namespace QuareFen.Data
{
    public interface IInstallConfigurationDataSource
    {
        /// <summary>Whether the source holds install configuration data.</summary>
        bool Exists();
    }

    public interface IInstallConfigurationDataGenerator
    {
        /// <summary>Install configuration data made up when no other is at hand.</summary>
        InstallConfigurationData Generate();
    }
}
