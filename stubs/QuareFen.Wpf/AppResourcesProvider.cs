// Stand-in for the maker's WPF library QuareFen.Wpf (not available here): the application's strings by key,
// looked up in its resource managers in order.
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using System.Collections.Generic;

namespace QuareFen.Wpf
{
    public interface IAppResourcesProvider
    {
        /// <summary>The string of the key, or null when no resource manager has it.</summary>
        string GetString(string key);
    }

    public class AppResourcesProvider : IAppResourcesProvider
    {
        private readonly IReadOnlyList<IResourceManager> resourceManagers;
        private readonly IEnvironmentContext environmentContext;
        private readonly ITelemetry telemetry;

        public AppResourcesProvider(IReadOnlyList<IResourceManager> resourceManagers, IEnvironmentContext environmentContext, ITelemetry telemetry)
        {
            this.resourceManagers = resourceManagers ?? new IResourceManager[0];
            this.environmentContext = environmentContext;
            this.telemetry = telemetry;
        }

        public string GetString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            foreach (var resourceManager in resourceManagers)
            {
                var value = resourceManager?.GetString(key);
                if (value != null)
                {
                    return value;
                }
            }

            telemetry?.SendMessage($"AppResourcesProvider: no resource string for the key '{key}'.", SeverityLevel.Warning);
            return null;
        }
    }
}
