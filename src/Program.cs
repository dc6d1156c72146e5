using CommonServiceLocator;
using QuareFen.AppCenter.DIConfig;

namespace QuareFen.AppCenter
{
    internal static class Program
    {
        /// <summary>
        /// Builds the composition, sets the service locator over it (the silent path and the XAML
        /// converters resolve through ServiceLocator.Current) and hands the arguments to the
        /// Bootstrapper. STA, because the UI runs App on this thread.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            using (var composition = new Composition())
            {
                var serviceLocator = new PureDiServiceLocator(composition);
                ServiceLocator.SetLocatorProvider(() => serviceLocator);
                composition.Resolve<Bootstrapper>().RunApp(args);
            }
        }
    }
}
