namespace QuareFen.AppCenter.Installations {
    /// <summary>
    /// Provides context related to a app launch operation.
    /// </summary>
    public record AppLaunchContext(string Name);
}
