// Stand-in for the maker's QuareFen.Windows.WindowsVersion (not available here): whether the running Windows is
// recent enough to install the products (MSIX with optional packages and the WinGet API: Windows 10 1809).
// On another OS the stand-ins of stubs/Windows take the place of Windows' package deployment, so the install
// counts as supported there.
using System.Runtime.InteropServices;

namespace QuareFen.Windows
{
    public static class WindowsVersion
    {
        /// <summary>Windows 10, version 1809.</summary>
        public static Version MinSupportedVersionForInstall { get; } = new Version(10, 0, 17763, 0);

        public static bool IsCurrentWindowsVersionSupportedForInstall()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return true;
            }

            return GetCurrentWindowsVersion() >= MinSupportedVersionForInstall;
        }

        /// <summary>
        /// The real version: Environment.OSVersion of a .NET Framework program without a manifest that names
        /// Windows 10 reports 6.2, so it is asked from ntdll.
        /// </summary>
        private static Version GetCurrentWindowsVersion()
        {
            var info = new OsVersionInfoEx { dwOSVersionInfoSize = Marshal.SizeOf(typeof(OsVersionInfoEx)) };
            if (RtlGetVersion(ref info) == 0)
            {
                return new Version(info.dwMajorVersion, info.dwMinorVersion, info.dwBuildNumber, 0);
            }

            return Environment.OSVersion.Version;
        }

        [DllImport("ntdll.dll")]
        private static extern int RtlGetVersion(ref OsVersionInfoEx versionInfo);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OsVersionInfoEx
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }
    }
}
