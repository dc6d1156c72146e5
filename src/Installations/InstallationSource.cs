/*
 * Describes one installable product: its package, the names used to reach its service host, its
 * install-configuration entry and initialization wait handle, plus an optional list of child
 * sources. Equality and hashing look only at the package family name, so two sources with
 * different names or children but the same package count as equal. The == and != operators go
 * through object.Equals, which settles null operands before the override runs.
 */
using System;
using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    public class InstallationSource
    {
        public InstallationSource(PackageInfo packageInfo, string name, string serviceHostProtocolName, string installConfigurationDataName, string serviceHostInitializedEventWaitHandleName, IReadOnlyList<InstallationSource> children = null)
        {
            PackageInfo = packageInfo;
            Name = name;
            ServiceHostProtocolName = serviceHostProtocolName;
            InstallConfigurationDataName = installConfigurationDataName;
            ServiceHostInitializedEventWaitHandleName = serviceHostInitializedEventWaitHandleName;
            // A null children argument becomes an empty array, so callers can enumerate Children
            // without a null check; a non-null list is kept as the same reference.
            Children = children ?? Array.Empty<InstallationSource>();
        }

        public PackageInfo PackageInfo
        {
            get;
        }

        public string Name
        {
            get;
        }
        
        public string ServiceHostProtocolName
        {
            get;
        }
        
        public string InstallConfigurationDataName
        {
            get;
        }
        
        public string ServiceHostInitializedEventWaitHandleName
        {
            get;
        }
        
        public IReadOnlyList<InstallationSource> Children
        {
            get;
        }

        public override bool Equals(object obj)
        {
            // Name, service host names and Children are ignored here, which keeps this consistent
            // with GetHashCode below.
            return obj is InstallationSource o && PackageInfo.FamilyName == o.PackageInfo.FamilyName;
        }
        public override int GetHashCode()
        {
            return PackageInfo.FamilyName.GetHashCode();
        }

        public static bool operator ==(InstallationSource left, InstallationSource right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(InstallationSource left, InstallationSource right)
        {
            return !object.Equals(left, right);
        }
    }
}
