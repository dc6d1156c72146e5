/*
 * Exposes a fixed list of absolute download addresses for framework dependency packages through a
 * static field; the constructor holds no state.
 */
using System;
using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations {
    public class FrameworkDependencies {
        public FrameworkDependencies() { }

        /// <summary>
        /// Built once at type initialization as an array of three URIs, each parsed as absolute.
        /// </summary>
        public static readonly IEnumerable<Uri> Dependencies = new[] {
            new Uri("https://cfg.updates.example/update/Dependencies/Microsoft.WindowsAppRuntime.1.5/5001.70.1338.0/x64/Microsoft.WindowsAppRuntime.1.5.msix", UriKind.Absolute),
            new Uri("https://cfg.updates.example/update/Dependencies/Microsoft.VCLibs.140.00.UWPDesktop/14.0.33728.0/x64/Microsoft.VCLibs.x64.14.00.Desktop.appx", UriKind.Absolute),
            new Uri("https://cfg.updates.example/update/Dependencies/Microsoft.VCLibs.140.00/14.0.33519.0/x64/Microsoft.VCLibs.x64.14.00.appx", UriKind.Absolute)
        };
    }
}
