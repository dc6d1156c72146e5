// Stand-in for the maker's IEnvironmentContext and EnvironmentContext (not available here): the build type the program
// runs as. It sits in the root namespace QuareFen so that both the composition (QuareFen.AppCenter.DIConfig) and the
// maker's WPF helpers (QuareFen.Wpf) reach it without a using.
using QuareFen.Configuration;
using QuareFen.Constants.Environment;

namespace QuareFen
{
    public interface IEnvironmentContext
    {
        BuildType BuildType { get; }
    }

    public class EnvironmentContext : IEnvironmentContext
    {
        /// <summary>The test-settings key that names another build type than Production.</summary>
        public const string BuildTypeKey = "BuildType";

        private readonly ITestConfiguration testConfiguration;

        public EnvironmentContext(ITestConfiguration testConfiguration)
        {
            this.testConfiguration = testConfiguration;
        }

        /// <summary>Production, unless the test settings name another build type.</summary>
        public BuildType BuildType =>
            testConfiguration != null && testConfiguration.TryReadValue<BuildType>(BuildTypeKey, out var buildType)
                ? buildType
                : BuildType.Production;
    }
}
