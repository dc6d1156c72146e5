/*
 * Produces the license text by inserting the terms-of-use and privacy-policy hyperlink constants
 * into the EulaText resource's format placeholders. The bound value is ignored, so every input
 * gives the same text.
 */
using QuareFen.AppCenter.Converters;
using QuareFen.AppCenter.Resources;
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuareFen.AppCenter.Converters
{
    public class EulaTextConverter : IValueConverter
    {
        private const string TermsOfUseHyperlink = "https://vendor.example/terms-of-use";
        private const string PrivacyPolicyHyperlink = "https://vendor.example/privacy-policy";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format(AppResources.EulaText, TermsOfUseHyperlink, PrivacyPolicyHyperlink);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
