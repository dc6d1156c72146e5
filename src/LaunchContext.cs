namespace QuareFen.AppCenter;

/// <summary>
/// Represents the context for launching an application.
/// </summary>
public class LaunchContext 
{
}
