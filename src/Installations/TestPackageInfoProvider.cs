namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Same as production, but with its own publisher identifier.
    /// </summary>
    internal class TestPackageInfoProvider : PackageInfoProvider
    {
        public TestPackageInfoProvider() : base("TEST_PUBLISHER_ID")
        {
            
        }
    }
}
