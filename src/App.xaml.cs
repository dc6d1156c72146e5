/*
 * Runs the WPF application for the bootstrapper. It opens the main window and ends the application
 * when that window closes. If creating or showing the window throws, the exception goes to
 * telemetry and the log, an error dialog is shown, and the application shuts down.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Wpf.Dialogs;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace QuareFen.AppCenter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "This class represents the application. See https://stackoverflow.com/a/14633479 why is this so.")]
    public partial class App : Application
    {
        private readonly ITelemetry telemetry;
        private readonly ILogger logger;

        /// <summary>
        /// The Bootstrapper passes in its own telemetry and logger, so startup failures go to the
        /// same sinks as the rest of the process.
        /// </summary>
        public App(ITelemetry telemetry, ILogger logger)
        {
            this.telemetry = telemetry;
            this.logger = logger;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                var mainWindow = new MainWindow();
                mainWindow.Show();
                // Shutdown here ends app.Run in the Bootstrapper, which then goes on to its
                // cleanup.
                mainWindow.Closed += MainWindow_Closed;
            }
            catch (Exception ex)
            {
                telemetry.SendException(ex);
                logger.LogError(ex);
                ShowGeneralErrorDialog(ex);
                Shutdown();
            }

            base.OnStartup(e);
        }

        private void MainWindow_Closed(object? sender, EventArgs e)
        {
            Shutdown();
        }

        private void ShowGeneralErrorDialog(Exception ex)
        {
            // The dialog shows only this fixed text; the exception details go only to the log.
            string message = "JaltaRix failed.";
            logger.LogError(message, ex);
            var dialog = new MessageBoxDialog2() { Title = AppCenterConstants.MainWindowTitle, Text = message, MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.OK, MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage.Hand };
            dialog.ShowDialog();
        }
    }
}
