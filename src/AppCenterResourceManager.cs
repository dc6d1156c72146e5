/*
 * Lets the shared resource manager base read the app's generated AppResources strings, using the
 * culture stored on AppResources.
 */
using QuareFen.AppCenter.Resources;
using QuareFen.Core;
using System.Globalization;
using System.Resources;

namespace QuareFen.AppCenter
{
    internal class AppCenterResourceManager : ResourceManagerBase
    {
        public override CultureInfo CultureInfo
        {
            get => AppResources.Culture;
            // The culture is held statically on AppResources, so setting it here changes it for
            // every reader of those resources.
            set => AppResources.Culture = value;
        }

        protected override ResourceManager ResourceManager => AppResources.ResourceManager;
    }
}
