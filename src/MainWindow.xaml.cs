using QuareFen.AppCenter.Resources;
using QuareFen.AppCenter.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace QuareFen.AppCenter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The "Open app" button of the set-default-extension finish screen; handled here.
        /// </summary>
        public static readonly RoutedCommand OpenAppCommand = new RoutedCommand();

        private readonly MainWindowViewModel viewModel;

        /// <summary>
        /// Prepares the view model the way the silent path does (launch analytic, then Initialize,
        /// which must run once) before it becomes the DataContext, since the screens' converters
        /// need its UserFlow.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Title = AppCenterConstants.MainWindowTitle;

            viewModel = new AppServiceLocator().MainWindowViewModel;
            viewModel.SendInstallerMainLaunchAnalytic();
            viewModel.Initialize();
            DataContext = viewModel;
        }

        /// <summary>
        /// While installs run, closing asks first and stays open on "No". On closing, the cancel
        /// analytic is sent and running installs are cancelled.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (viewModel.HasRunningActions)
            {
                var result = MessageBox.Show(
                    this,
                    AppResources.CancelInstallMessage + Environment.NewLine + Environment.NewLine + AppResources.ExitConfirmationMessage,
                    AppCenterConstants.MainWindowTitle,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result != MessageBoxResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
            }

            viewModel.SendCancelAnalyticsIfNeeded(isAppExit: true);
            viewModel.CancelRunningInstallations();
        }

        /// <summary>
        /// "Open app" of the set-default-extension finish screen. SetDefaultExtension waits for the
        /// app launch, so it runs off the UI thread.
        /// </summary>
        private void OpenApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Task.Run(viewModel.SetDefaultExtension);
        }
    }
}
