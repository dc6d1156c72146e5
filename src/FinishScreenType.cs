namespace QuareFen.AppCenter;

/// <summary>
/// The finish screen shown after an install.
/// </summary>
public enum FinishScreenType
{
    Regular,
    SetDefaultExtension
}
