// Stand-in for the maker's QuareFen.Windows.Diagnostics application recovery and restart (not available here). Only
// the composition's setup (src/DIConfig/Composition.SetUp.cs) names it, and no composition root reaches it.
namespace QuareFen.Windows.Diagnostics
{
    public interface IApplicationRecoveryAndRestart
    {
    }

    public class ApplicationRecoveryAndRestart : IApplicationRecoveryAndRestart
    {
    }
}
