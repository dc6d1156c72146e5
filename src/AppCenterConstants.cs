/*
 * Holds the application-wide names: a wait handle name and the main window title.
 */
using System.Security.Permissions;

namespace QuareFen.AppCenter
{
    class AppCenterConstants
    {
        public const string MainWindowShownEventWaitHandleName = "AppCenterMainWindowShown";
        public const string MainWindowTitle = "JaltaRix";
    }
}
