// Stand-in for the maker's QuareFen.Windows.IDeploymentContext and DeploymentContext (not available here): how the
// running program was deployed, as QuareFen.Platform.DeploymentTypeDetector finds it.
using QuareFen.Platform;

namespace QuareFen.Windows
{
    public interface IDeploymentContext
    {
        DeploymentType DeploymentType { get; }
    }

    public class DeploymentContext : IDeploymentContext
    {
        public DeploymentType DeploymentType => DeploymentTypeDetector.DeploymentType;
    }
}
