// Stand-in for the maker's QuareFen.Constants library (not available here): the product's name, where the install
// configuration data is kept, the default products and modules of a download without payload, and the build types.
using QuareFen.Windows;

namespace QuareFen.Constants
{
    public static class ProductInfo
    {
        public const string ProductName = "AppCenter";
    }

    public static class FilePathConstants
    {
        private const string InstallConfigurationDataFileName = "InstallConfigurationData.json";

        /// <summary>The install configuration data of the maker's products, in the maker's local data folder.</summary>
        public static string InstallConfigurationDataFilePath =>
            Path.Combine(MSEnvironment.GetLocalAppDataFolderPath(), InstallConfigurationDataFileName);
    }

    /// <summary>The products and optional modules a download installs when it carries no install data of its own.</summary>
    public class DefaultProductModulesPair
    {
        public DefaultProductModulesPair(IReadOnlyList<string> products, IReadOnlyList<string> optionalModules)
        {
            Products = products;
            OptionalModules = optionalModules;
        }

        public IReadOnlyList<string> Products { get; }

        public IReadOnlyList<string> OptionalModules { get; }
    }

    public static class InstallConfigurationDataConstants
    {
        /// <summary>The AppCenter installs MobiOffice with all its modules.</summary>
        public static DefaultProductModulesPair AppCenterDefaultProductModulesPair { get; } = new DefaultProductModulesPair(
            new[] { "mobioffice" },
            new[] { "documents", "sheets", "slides", "mail" });
    }
}

namespace QuareFen.Constants.Environment
{
    public enum BuildType
    {
        Production,
        Test,
        Experimental,
        Night,
        Development,
    }
}
