/*
 * Maps a product name to its logo. It asks a descriptor provider, resolved once from the service
 * locator, for the logo's resource key and looks that key up in the application resources.
 */
using CommonServiceLocator;
using System;
using System.Windows;
using System.Windows.Data;

namespace QuareFen.AppCenter.Converters
{
    public class ProductNameToLogoConverter : IValueConverter
    {
        private static IInstallationSourceUiDescriptorProvider installationSourceUiDescriptorProvider = ServiceLocator.Current.GetInstance<IInstallationSourceUiDescriptorProvider>();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string productName = (string)value;
            string logoFileName = installationSourceUiDescriptorProvider.GetUiDescriptor(productName).LogoFileName;
            // Indexing a ResourceDictionary with a missing key returns null rather than throwing.
            return Application.Current.Resources[logoFileName];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
