namespace QuareFen.AppCenter;

/// <summary>
/// The user flow of this installer.
/// </summary>
internal interface IUserFlowProvider
{
    UserFlow GetUserFlow();
}
