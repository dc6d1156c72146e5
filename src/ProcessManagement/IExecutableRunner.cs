using System.Threading.Tasks;

namespace QuareFen.AppCenter.ProcessManagement
{
    /// <summary>
    /// Opens a URI protocol with arguments; true when it was launched.
    /// </summary>
    public interface IExecutableRunner
    {
        Task<bool> LaunchAsync(string protocolName, params string[] args);
    }
}
