// Stand-in for Windows.System.Launcher of the Windows SDK: opens a URI with the program of the installed package that
// declares its scheme (the windows.protocol extensions kept in Windows.Internal.PackageStore).
using System.Diagnostics;
using System.IO;
using Windows.Foundation;
using Windows.Internal;

namespace Windows.System
{
    public static class Launcher
    {
        /// <summary>Starts the handler of the URI's scheme with the URI; false when no installed package handles the scheme.</summary>
        public static IAsyncOperation<bool> LaunchUriAsync(Uri uri)
        {
            return new TaskAsyncOperation<bool>(_ => Task.FromResult(Launch(uri)));
        }

        private static bool Launch(Uri uri)
        {
            var handler = PackageStore.GetProtocolHandler(uri.Scheme, out var package);
            if (handler == null)
            {
                return false;
            }

            var executable = PackageStore.ResolveExecutablePath(package, handler);
            var startInfo = new ProcessStartInfo(executable, Quote(uri.OriginalString))
            {
                UseShellExecute = false,
                WorkingDirectory = package?.InstallLocation ?? Path.GetDirectoryName(executable) ?? string.Empty,
            };

            using (Process.Start(startInfo))
            {
                return true;
            }
        }

        private static string Quote(string value) => "\"" + value.Replace("\"", "\\\"") + "\"";
    }
}
