/*
 * Binds a product screen to its installation source. The converter parameter holds a product name,
 * which is mapped to a package identity. The main window view model, resolved once from the
 * service locator when the type initializes, supplies the view model for that package. Both are
 * returned together in a binding context, and the bound value is not read.
 */
using CommonServiceLocator;
using QuareFen.AppCenter.ViewModels;
using System;
using System.Windows.Data;

namespace QuareFen.AppCenter.Converters
{
    public class InstallationSourceViewModelConverter : IValueConverter
    {
        private static MainWindowViewModel MainWindowViewModel = ServiceLocator.Current.GetInstance<MainWindowViewModel>();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string productName = (string)parameter;
            string packageIdentity = GetPackageIdentity(productName);


            InstallationSourceViewModelBase viewModel = MainWindowViewModel.GetInstallationSourceViewModel(packageIdentity);
            return new InstallationSourceBindingContext()
            {
                ViewModel = viewModel,
                ProductName = productName,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Several products share one package: MobiDocs, MobiSheets, MobiSlides and MobiMail all
        /// map to QuareFen.MobiOffice, like MobiOffice itself. Any other name, including null,
        /// throws NotSupportedException.
        /// </summary>
        private string GetPackageIdentity(string productName)
        {
            switch (productName)
            {
                case "MobiOffice":
                    return "QuareFen.MobiOffice";

                case "MobiPDF":
                    return "QuareFen.MobiPdf";

                case "MobiDrive":
                    return "QuareFen.MobiDriveSync";

                case "MobiDocs":
                    return "QuareFen.MobiOffice";

                case "MobiSheets":
                    return "QuareFen.MobiOffice";

                case "MobiSlides":
                    return "QuareFen.MobiOffice";

                case "MobiMail":
                    return "QuareFen.MobiOffice";

                default:
                    throw new NotSupportedException("ProductName '" + productName + "' is not supported.");
            }
        }
    }
}
