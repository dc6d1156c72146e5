/*
 * Exposes view models from the global CommonServiceLocator container; ServiceLocator.Current must
 * be set before any property is read.
 */
using CommonServiceLocator;
using QuareFen.AppCenter.ViewModels;

namespace QuareFen.AppCenter
{
    internal class AppServiceLocator
    {
        private T GetInstance<T>() => ServiceLocator.Current.GetInstance<T>();

        /// <summary>
        /// Every read asks the container again; whether the result is shared depends on the
        /// registration.
        /// </summary>
        public MainWindowViewModel MainWindowViewModel => GetInstance<MainWindowViewModel>();
    }
}
