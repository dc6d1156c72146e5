namespace QuareFen.AppCenter.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QuareFen.AppCenter.Resources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AdditionalInstallationSourceDescription_MobiDrive {
            get {
                return ResourceManager.GetString("AdditionalInstallationSourceDescription_MobiDrive", resourceCulture);
            }
        }
    
        public static string AdditionalInstallationSourceDescription_MobiOffice {
            get {
                return ResourceManager.GetString("AdditionalInstallationSourceDescription_MobiOffice", resourceCulture);
            }
        }
    
        public static string AdditionalInstallationSourceDescription_MobiPDF {
            get {
                return ResourceManager.GetString("AdditionalInstallationSourceDescription_MobiPDF", resourceCulture);
            }
        }

        public static string AdditionalQuarefenApps {
            get {
                return ResourceManager.GetString("AdditionalQuarefenApps", resourceCulture);
            }
        }

        public static string CancelInstallMessage {
            get {
                return ResourceManager.GetString("CancelInstallMessage", resourceCulture);
            }
        }

        public static string ContextMenu_Cancel {
            get {
                return ResourceManager.GetString("ContextMenu_Cancel", resourceCulture);
            }
        }
        
        public static string ContextMenu_Quit {
            get {
                return ResourceManager.GetString("ContextMenu_Quit", resourceCulture);
            }
        }
        
        public static string ErrorView_LearnHowToFixThisTextWithHyperlinks {
            get {
                return ResourceManager.GetString("ErrorView_LearnHowToFixThisTextWithHyperlinks", resourceCulture);
            }
        }
        
        public static string ErrorWindow_DirectPackageDownloadFailed {
            get {
                return ResourceManager.GetString("ErrorWindow_DirectPackageDownloadFailed", resourceCulture);
            }
        }
        
        public static string ErrorWindow_FirewallMustBeEnabled {
            get {
                return ResourceManager.GetString("ErrorWindow_FirewallMustBeEnabled", resourceCulture);
            }
        }
        
        public static string ErrorWindow_InstallationOfNonMicrosoftAppsBlocked {
            get {
                return ResourceManager.GetString("ErrorWindow_InstallationOfNonMicrosoftAppsBlocked", resourceCulture);
            }
        }
        
        public static string ErrorWindow_InstallationRequires64BitSystem {
            get {
                return ResourceManager.GetString("ErrorWindow_InstallationRequires64BitSystem", resourceCulture);
            }
        }
        
        public static string ErrorWindow_InsufficientDiskSpace {
            get {
                return ResourceManager.GetString("ErrorWindow_InsufficientDiskSpace", resourceCulture);
            }
        }
        
        public static string ErrorWindow_MsixAppsCannotBeInstalledOnNonPersistentProfiles {
            get {
                return ResourceManager.GetString("ErrorWindow_MsixAppsCannotBeInstalledOnNonPersistentProfiles", resourceCulture);
            }
        }
        
        public static string ErrorWindow_UnknownWindowsError {
            get {
                return ResourceManager.GetString("ErrorWindow_UnknownWindowsError", resourceCulture);
            }
        }
        
        public static string EulaText {
            get {
                return ResourceManager.GetString("EulaText", resourceCulture);
            }
        }

        public static string ExitConfirmationMessage {
            get {
                return ResourceManager.GetString("ExitConfirmationMessage", resourceCulture);
            }
        }
        
        public static string FinishText {
            get {
                return ResourceManager.GetString("FinishText", resourceCulture);
            }
        }
        
        public static string GeneralDialog_Cancel {
            get {
                return ResourceManager.GetString("GeneralDialog_Cancel", resourceCulture);
            }
        }
        
        public static string GeneralDialog_No {
            get {
                return ResourceManager.GetString("GeneralDialog_No", resourceCulture);
            }
        }
        
        public static string GeneralDialog_OK {
            get {
                return ResourceManager.GetString("GeneralDialog_OK", resourceCulture);
            }
        }
        
        public static string GeneralDialog_Retry {
            get {
                return ResourceManager.GetString("GeneralDialog_Retry", resourceCulture);
            }
        }
        
        public static string GeneralDialog_Yes {
            get {
                return ResourceManager.GetString("GeneralDialog_Yes", resourceCulture);
            }
        }
        
        public static string InstallationErrorText {
            get {
                return ResourceManager.GetString("InstallationErrorText", resourceCulture);
            }
        }

        public static string InstallationSourceDescription_MobiDocs {
            get {
                return ResourceManager.GetString("InstallationSourceDescription_MobiDocs", resourceCulture);
            }
        }

        public static string InstallationSourceDescription_MobiDrive {
            get {
                return ResourceManager.GetString("InstallationSourceDescription_MobiDrive", resourceCulture);
            }
        }
    
        public static string InstallationSourceDescription_MobiMail {
            get {
                return ResourceManager.GetString("InstallationSourceDescription_MobiMail", resourceCulture);
            }
        }
    
        public static string InstallationSourceDescription_MobiOffice {
            get {
                return ResourceManager.GetString("InstallationSourceDescription_MobiOffice", resourceCulture);
            }
        }
    
        public static string InstallationSourceDescription_MobiPDF {
            get {
                return ResourceManager.GetString("InstallationSourceDescription_MobiPDF", resourceCulture);
            }
        }

        public static string InstallationSourceDescription_MobiSheets {
            get {
                return ResourceManager.GetString("InstallationSourceDescription_MobiSheets", resourceCulture);
            }
        }
    
        public static string InstallationSourceDescription_MobiSlides {
            get {
                return ResourceManager.GetString("InstallationSourceDescription_MobiSlides", resourceCulture);
            }
        }
        
        public static string InstallationText {
            get {
                return ResourceManager.GetString("InstallationText", resourceCulture);
            }
        }
        
        public static string InstallButtonText {
            get {
                return ResourceManager.GetString("InstallButtonText", resourceCulture);
            }
        }

        public static string OfflineInstallerLinkButtonText {
            get {
                return ResourceManager.GetString("OfflineInstallerLinkButtonText", resourceCulture);
            }
        }
        
        public static string OpenAppButtonText {
            get {
                return ResourceManager.GetString("OpenAppButtonText", resourceCulture);
            }
        }
        
        public static string PreparingInstallationText {
            get {
                return ResourceManager.GetString("PreparingInstallationText", resourceCulture);
            }
        }

        public static string ProgressPercent {
            get {
                return ResourceManager.GetString("ProgressPercent", resourceCulture);
            }
        }

        public static string QuitInstallerDialogMessage {
            get {
                return ResourceManager.GetString("QuitInstallerDialogMessage", resourceCulture);
            }
        }
        
        public static string SettingsText {
            get {
                return ResourceManager.GetString("SettingsText", resourceCulture);
            }
        }
        
        public static string ShowLogsButtonText {
            get {
                return ResourceManager.GetString("ShowLogsButtonText", resourceCulture);
            }
        }

        public static string StartAppAfterInstallCheckBoxText {
            get {
                return ResourceManager.GetString("StartAppAfterInstallCheckBoxText", resourceCulture);
            }
        }

        public static string tdClose {
            get {
                return ResourceManager.GetString("tdClose", resourceCulture);
            }
        }

        public static string ttClose {
            get {
                return ResourceManager.GetString("ttClose", resourceCulture);
            }
        }
    }
}
