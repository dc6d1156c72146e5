/*
 * WPF value converter that turns an InstallationErrorType into display text. Unspecified yields
 * the generic resource text. Any other type is looked up through a provider and formatted as a
 * bold error name, its description, a line break and a localized fix hint carrying two hyperlinks.
 * Every result starts with six spaces.
 */
using CommonServiceLocator;
using QuareFen.AppCenter.Resources;
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace QuareFen.AppCenter.Converters
{
    public class InstallationErrorTextConverter : IValueConverter
    {
        /// <summary>
        /// Resolved in the static initializer, so the service locator must be configured before
        /// this type is first used.
        /// </summary>
        private static IInstallationErrorInfoProvider installationErrorInfoProvider = ServiceLocator.Current.GetInstance<IInstallationErrorInfoProvider>();
        private static readonly string LeadingWhiteSpaces = "      ";

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string errorText = AppResources.InstallationErrorText;

            // value must be an InstallationErrorType; null or another type throws on the cast.
            if ((InstallationErrorType)value != InstallationErrorType.Unspecified)
            {
                InstallationErrorInfo installationErrorInfo = installationErrorInfoProvider.GetInstallationErrorInfo((InstallationErrorType)value);
                errorText = GetErrorText(installationErrorInfo);
            }

            return LeadingWhiteSpaces + errorText;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        private string GetErrorText(InstallationErrorInfo installationErrorInfo)
        {
            StringBuilder toReturn = new StringBuilder();

            // A null lookup result gives an empty string, so the converter returns only the
            // leading spaces.
            if (installationErrorInfo != null)
            {
                toReturn.Append("<Bold>" + installationErrorInfo.ErrorName + "</Bold> - " + installationErrorInfo.ErrorText);
                toReturn.Append(Environment.NewLine);


                string fixText = string.Format(AppResources.ErrorView_LearnHowToFixThisTextWithHyperlinks, installationErrorInfo.Hyperlink, installationErrorInfo.NewHelpCenterRequestHyperlink);
                toReturn.Append(fixText);
            }

            return toReturn.ToString();
        }


    }
}
