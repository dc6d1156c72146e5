// Stand-in for the maker's QuareFen.Windows.TestConfigurationPathProvider (not available here): where the optional
// test-settings file lies, <maker's data folder>/AppCenter/TestConfiguration.xml.
using QuareFen.Platform;

namespace QuareFen.Windows
{
    public static class TestConfigurationPathProvider
    {
        private const string ApplicationDirectoryName = "AppCenter";
        private const string ConfigurationFileName = "TestConfiguration.xml";

        public static string GetConfigurationPath(DeploymentType deploymentType) =>
            Path.Combine(MSEnvironment.GetLocalAppDataFolderPath(deploymentType), ApplicationDirectoryName, ConfigurationFileName);
    }
}
