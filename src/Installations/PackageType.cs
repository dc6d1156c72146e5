namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Kind of MSIX package: a main package, a bundle with optional packages, or an optional package.
    /// </summary>
    public enum PackageType
    {
        Package,
        Bundle,
        OptionalPackage
    }
}
