namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Describes one MSIX package. Two descriptions are equal when their package ids are, so a
    /// package listed by several sources counts once in a set or as a dictionary key.
    /// </summary>
    public class PackageInfo
    {
        public PackageInfo(string id, string appName, string publisherId, PackageType packageType, string winGetId)
        {
            Id = id;
            AppName = appName;
            PublisherId = publisherId;
            PackageType = packageType;
            WinGetId = winGetId;
        }

        public string Id
        {
            get;
        }

        public string AppName
        {
            get;
        }

        public string PublisherId
        {
            get;
        }

        public PackageType PackageType
        {
            get;
        }

        public string WinGetId
        {
            get;
        }

        /// <summary>
        /// The MSIX package family name: the package id and the publisher id joined by an underscore.
        /// </summary>
        public string FamilyName => Id + "_" + PublisherId;

        public override bool Equals(object obj)
        {
            return obj is PackageInfo o && Id == o.Id;
        }

        public override int GetHashCode()
        {
            return Id?.GetHashCode() ?? 0;
        }
    }
}
