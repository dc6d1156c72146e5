/*
 * Bindable settings state for the UI; SetProperty raises change notifications only when a value
 * actually changes.
 */
#nullable enable

namespace QuareFen.AppCenter.ViewModels
{
    using Prism.Mvvm;

    public class SettingsViewModel : BindableBase
    {
        public SettingsViewModel()
        {
            // Writes the field directly, so the default of true is set without raising a change
            // notification.
            startAppAfterInstall = true;
        }

        private bool isVisible;
        public bool IsVisible
        {
            get => isVisible;
            set => this.SetProperty(ref isVisible, value);
        }

        private bool startAppAfterInstall;
        public bool StartAppAfterInstall
        {
            get => startAppAfterInstall;
            set => this.SetProperty(ref startAppAfterInstall, value);
        }
    }
}
