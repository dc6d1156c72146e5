using System.Xml.Linq;
using Xunit;

// The tests share one process-wide data folder (XDG_DATA_HOME), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuareFen.AppCenter.Tests
{
    /// <summary>
    /// Gives the test run its own local application data folder (the package store, the maker's data folder and the
    /// test settings file all live under it) and writes the test settings file that points the stand-ins at this machine.
    /// </summary>
    internal static class TestEnvironment
    {
        static TestEnvironment()
        {
            DataHome = Path.Combine(Path.GetTempPath(), "appcenter-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        }

        public static string DataHome { get; }

        /// <summary>Makes sure the run's data folder is in place; call it first in every test class.</summary>
        public static void Init()
        {
        }

        /// <summary>Replaces the test settings file with the given keys.</summary>
        public static void WriteSettings(params (string Key, object Value)[] settings)
        {
            var path = QuareFen.Windows.TestConfigurationPathProvider.GetConfigurationPath(QuareFen.Platform.DeploymentType.Desktop);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XDocument(new XElement("TestConfiguration", settings.Select(s => new XElement(s.Key, s.Value)))).Save(path);
        }

        /// <summary>Empties the simulated package store and the maker's data folder.</summary>
        public static void Reset()
        {
            foreach (var directory in Directory.GetDirectories(DataHome))
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
