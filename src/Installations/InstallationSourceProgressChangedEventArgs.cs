/*
 * Immutable event data pairing an installation source with a progress percentage and a progress
 * state, all fixed at construction.
 */
namespace QuareFen.AppCenter.Installations
{
    internal class InstallationSourceProgressChangedEventArgs
    {
        public InstallationSourceProgressChangedEventArgs(InstallationSource installationSource, uint percentage, InstallationProgressState installationProgressState)
        {
            this.InstallationSource = installationSource;
            Percentage = percentage;
            InstallationProgressState = installationProgressState;
        }

        public InstallationSource InstallationSource
        {
            get;
        }
        
        /// <summary>
        /// Unsigned, so negative values cannot be stored; no upper bound is checked here.
        /// </summary>
        public uint Percentage
        {
            get;
        }

        public InstallationProgressState InstallationProgressState
        {
            get;
        }
    }
}
