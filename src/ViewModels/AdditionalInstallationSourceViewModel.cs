/*
 * Wraps an existing installation source view model so it can be offered as a selectable extra
 * option. It adds a selection flag that raises change notifications, a description looked up once
 * during construction, and an install check that also looks at the source's children.
 */
using QuareFen.AppCenter.Installations;
using Prism.Mvvm;
using System.Linq;

namespace QuareFen.AppCenter.ViewModels
{
    public class AdditionalInstallationSourceViewModel : BindableBase
    {
        private readonly InstallationSourceViewModelBase installationSourceViewModelBase;

        private bool isSelected;

        public AdditionalInstallationSourceViewModel(
            InstallationSourceViewModelBase installationSourceViewModelBase,
            IInstallationSourceUiDescriptorProvider installationSourceUiDescriptorProvider)
        {
            this.installationSourceViewModelBase = installationSourceViewModelBase;

            // The lookup reads the source through the InstallationSourceViewModel property, which
            // returns the field assigned just above, so that assignment has to come first.
            var uiDescriptor = installationSourceUiDescriptorProvider.GetUiDescriptor(InstallationSourceViewModel.InstallationSource);
            // If no descriptor is found, Description stays null.
            if (uiDescriptor != null)
            {
                Description = uiDescriptor.AdditionalSourceDescription;
            }
        }

        public InstallationSourceViewModelBase InstallationSourceViewModel => installationSourceViewModelBase;

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public string Description { get; }

        /// <summary>
        /// True when the source itself can install or at least one of its direct children can;
        /// deeper descendants count only through each child's own CanInstall.
        /// </summary>
        public bool CanInstall => InstallationSourceViewModel.CanInstall || InstallationSourceViewModel.Children.Any(x => x.CanInstall);
    }
}
