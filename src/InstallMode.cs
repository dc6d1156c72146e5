namespace QuareFen.AppCenter;

/// <summary>
/// How the products are chosen for install.
/// </summary>
public enum InstallMode
{
    AutoInstall,
    MultiInstall,
    SingleInstall
}
