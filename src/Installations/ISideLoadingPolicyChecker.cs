namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Tells whether the system policy lets side-loaded app packages be installed.
    /// </summary>
    internal interface ISideLoadingPolicyChecker
    {
        SideLoadingCheckResult CheckSideLoading();
    }

    /// <summary>
    /// Outcome of the side-loading policy check. Unknown when the policy could not be read.
    /// </summary>
    internal enum SideLoadingCheckResult
    {
        Unknown,
        SideLoadingEnabled,
        SideLoadingDisabled
    }
}
