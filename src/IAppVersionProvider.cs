namespace QuareFen.AppCenter;

/// <summary>
/// The version of the running installer.
/// </summary>
internal interface IAppVersionProvider
{
    Version AppVersion
    {
        get;
    }
}
