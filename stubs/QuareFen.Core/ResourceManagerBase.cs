// Stand-in for the maker's QuareFen.Core resource managers (not available here): strings by key from a .NET
// ResourceManager in the manager's culture.
using System.Globalization;
using System.Resources;

namespace QuareFen.Core.Contracts.Interfaces
{
    public interface IResourceManager
    {
        /// <summary>The string of the key in the manager's culture, or null when it has none.</summary>
        string GetString(string key);
    }
}

namespace QuareFen.Core
{
    public abstract class ResourceManagerBase : Contracts.Interfaces.IResourceManager
    {
        public abstract CultureInfo CultureInfo { get; set; }

        protected abstract ResourceManager ResourceManager { get; }

        public string GetString(string key) => ResourceManager.GetString(key, CultureInfo);
    }
}
