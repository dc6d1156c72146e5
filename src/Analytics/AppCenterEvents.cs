/*
 * Builds the installer's analytics events as plain values. Each nested static class has one Create
 * method that turns its arguments into an event name and a parameter dictionary. It returns either
 * an AnalyticEvent for the default stream or a MultiStreamAnalyticEvent that carries stream flags.
 * Join, Flag and Name first turn lists, booleans and enum values into scalars, and every
 * dictionary then passes through Parameters, which drops nulls and truncates long strings. Events
 * with the same shape, such as the six app launches and the seven per-product install successes,
 * delegate to CreateAppLaunch or CreateInstallSuccess and differ only in name and streams. Nothing
 * here keeps state, so the Create methods need no call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuareFen.AppCenter.Analytics
{
    /// <summary>
    /// The installer's analytics events. Each event type builds its GA4 event name and parameters
    /// from its arguments. Parameter values are scalars: lists are joined with commas, flags are 1
    /// or 0, enum values are snake_case names, and strings are cut to GA4's 100 characters.
    /// AnalyticsClient adds module, device_id, application_id, app_version, download_web_site,
    /// download_page_path, install_data_auto_generated, iid and debug_mode to every event, so no
    /// event here uses those keys.
    /// </summary>
    internal static class AppCenterEvents
    {
        /// <summary>
        /// Applies only to string values in Parameters; numbers such as execution_time_ms or
        /// error_code are stored as boxed long or int and are never shortened.
        /// </summary>
        private const int MaxParameterValueLength = 100;

        /// <summary>
        /// Keys shared by several events are kept as constants so the same parameter has the same
        /// name in every event that sends it.
        /// </summary>
        private const string TrackingIdKey = "tracking_id";
        private const string ProductsKey = "products";
        private const string OptionalModulesKey = "optional_modules";
        private const string LaunchTypeKey = "launch_type";
        private const string ExecutionTimeKey = "execution_time_ms";
        private const string ProductVersionKey = "product_version";

        #region Enums

        /// <summary>
        /// How the installer was started.
        /// </summary>
        public enum LaunchType
        {
            /// <summary>
            /// Name turns these into "auto_initial", "manual", "user_initiated" and "user".
            /// </summary>
            AutoInitial,
            Manual,
            UserInitiated,
            User
        }

        /// <summary>
        /// The GA4 streams a multi-stream event goes to. AnalyticStreamToNicknamesConverter turns
        /// each flag into the stream's nicknames of the install configuration data.
        /// </summary>
        [Flags]
        public enum AnalyticStreams
        {
            /// <summary>
            /// Every value is a distinct power of two, so streams combine with |; for example
            /// QuareFen | MobiPdf is 5. None has no bits and names no stream, and no Create here
            /// uses it.
            /// </summary>
            None = 0,
            QuareFen = 1,
            MobiOffice = 2,
            MobiPdf = 4,
            MobiDrive = 8
        }

        /// <summary>
        /// Name gives "auto_launch" and "user_initiated"; the second is the same text that
        /// LaunchType.UserInitiated produces.
        /// </summary>
        public enum AppLaunchType
        {
            AutoLaunch,
            UserInitiated
        }

        /// <summary>
        /// Sent as cancel_type through Name, so the values become "early_exit" and "unintentional".
        /// </summary>
        public enum CancelType
        {
            EarlyExit,
            Unintentional
        }

        #endregion

        #region MultiStreamAnalyticEvent

        /// <summary>
        /// An event sent to every stream its flags name rather than to the default stream.
        /// </summary>
        public class MultiStreamAnalyticEvent
        {
            /// <summary>
            /// Stores the three arguments as given, with no null checks. Params is normally the
            /// read-only dictionary from Parameters, so null values are already gone.
            /// </summary>
            public MultiStreamAnalyticEvent(string action, IReadOnlyDictionary<string, object> parameters, AnalyticStreams analyticStreams)
            {
                Action = action;
                Params = parameters;
                AnalyticStreams = analyticStreams;
            }

            public string Action
            {
                get;
            }

            public IReadOnlyDictionary<string, object> Params
            {
                get;
            }

            public AnalyticStreams AnalyticStreams
            {
                get;
            }
        }

        #endregion

        #region Installer events (default stream)

        /// <summary>
        /// A null products or optionalModules list still sends its key with an empty string,
        /// because Join returns "" rather than null. A null trackingId drops tracking_id
        /// completely.
        /// </summary>
        public static class InstallerBootstrapperStart
        {
            public static AnalyticEvent Create(IEnumerable<string> products, IEnumerable<string> optionalModules, LaunchType launchType, string trackingId)
            {
                return new AnalyticEvent("installer_bootstrapper_start", Parameters(
                    (ProductsKey, Join(products)),
                    (OptionalModulesKey, Join(optionalModules)),
                    (LaunchTypeKey, Name(launchType)),
                    (TrackingIdKey, trackingId)));
            }
        }

        /// <summary>
        /// If trackingId is null, the event goes out with an empty parameter dictionary.
        /// </summary>
        public static class InstallerBootstrapperSuccess
        {
            public static AnalyticEvent Create(string trackingId)
            {
                return new AnalyticEvent("installer_bootstrapper_success", Parameters(
                    (TrackingIdKey, trackingId)));
            }
        }

        public static class InstallerMainLaunch
        {
            /// <param name="anotherInstance">True when another installer instance was already running.</param>
            public static AnalyticEvent Create(bool anotherInstance, IEnumerable<string> products, IEnumerable<string> optionalModules, LaunchType launchType, string trackingId)
            {
                // another_instance goes out as 1 or 0 through Flag, never as a boolean.
                return new AnalyticEvent("installer_main_launch", Parameters(
                    ("another_instance", Flag(anotherInstance)),
                    (ProductsKey, Join(products)),
                    (OptionalModulesKey, Join(optionalModules)),
                    (LaunchTypeKey, Name(launchType)),
                    (TrackingIdKey, trackingId)));
            }
        }

        public static class InstallerMainStart
        {
            public static AnalyticEvent Create(IEnumerable<string> products, IEnumerable<string> optionalModules, LaunchType launchType, string trackingId)
            {
                // Sends exactly the parameters of installer_bootstrapper_start under another event
                // name, so the two stages can be matched by tracking_id.
                return new AnalyticEvent("installer_main_start", Parameters(
                    (ProductsKey, Join(products)),
                    (OptionalModulesKey, Join(optionalModules)),
                    (LaunchTypeKey, Name(launchType)),
                    (TrackingIdKey, trackingId)));
            }
        }

        public static class InstallerMainSelectionCancel
        {
            public static AnalyticEvent Create(string trackingId)
            {
                return new AnalyticEvent("installer_main_selection_cancel", Parameters(
                    (TrackingIdKey, trackingId)));
            }
        }

        public static class InstallerMainCancel
        {
            /// <summary>
            /// executionTimeInMs is a long, so execution_time_ms is never null and is always sent,
            /// even when it is 0.
            /// </summary>
            public static AnalyticEvent Create(long executionTimeInMs, CancelType cancelType, string trackingId)
            {
                return new AnalyticEvent("installer_main_cancel", Parameters(
                    (ExecutionTimeKey, executionTimeInMs),
                    ("cancel_type", Name(cancelType)),
                    (TrackingIdKey, trackingId)));
            }
        }

        public static class InstallerMainSuccess
        {
            public static AnalyticEvent Create(long executionTimeInMs, IEnumerable<string> products, IEnumerable<string> optionalModules, string trackingId)
            {
                // Reports the final product and module lists. They pass through Join and then the
                // 100-character cut, so a long list is truncated in the middle of a name.
                return new AnalyticEvent("installer_main_success", Parameters(
                    (ExecutionTimeKey, executionTimeInMs),
                    (ProductsKey, Join(products)),
                    (OptionalModulesKey, Join(optionalModules)),
                    (TrackingIdKey, trackingId)));
            }
        }

        public static class InstallerMainError
        {
            public static AnalyticEvent Create(long executionTimeInMs, int errorCode, string errorMessage, string trackingId)
            {
                // error_message is cut to its first 100 characters, so a 150-character message
                // loses its last 50. A null message drops the key, while error_code is always
                // sent.
                return new AnalyticEvent("installer_main_error", Parameters(
                    (ExecutionTimeKey, executionTimeInMs),
                    ("error_code", errorCode),
                    ("error_message", errorMessage),
                    (TrackingIdKey, trackingId)));
            }
        }

        public static class InstallerAppLaunchMobiDocs
        {
            /// <summary>
            /// All six app-launch events share CreateAppLaunch and send only launch_type and
            /// tracking_id; only the event name differs.
            /// </summary>
            public static AnalyticEvent Create(AppLaunchType launchType, string trackingId) =>
                CreateAppLaunch("installer_app_launch_mobidocs", launchType, trackingId);
        }

        public static class InstallerAppLaunchMobiSheets
        {
            public static AnalyticEvent Create(AppLaunchType launchType, string trackingId) =>
                CreateAppLaunch("installer_app_launch_mobisheets", launchType, trackingId);
        }

        public static class InstallerAppLaunchMobiSlides
        {
            public static AnalyticEvent Create(AppLaunchType launchType, string trackingId) =>
                CreateAppLaunch("installer_app_launch_mobislides", launchType, trackingId);
        }

        public static class InstallerAppLaunchMobiMail
        {
            public static AnalyticEvent Create(AppLaunchType launchType, string trackingId) =>
                CreateAppLaunch("installer_app_launch_mobimail", launchType, trackingId);
        }

        public static class InstallerAppLaunchMobiPdf
        {
            public static AnalyticEvent Create(AppLaunchType launchType, string trackingId) =>
                CreateAppLaunch("installer_app_launch_mobipdf", launchType, trackingId);
        }

        public static class InstallerAppLaunchMobiDrive
        {
            public static AnalyticEvent Create(AppLaunchType launchType, string trackingId) =>
                CreateAppLaunch("installer_app_launch_mobidrive", launchType, trackingId);
        }

        public static class InstallerDefaultExtension
        {
            /// <param name="productType">"mobioffice" or "mobipdf".</param>
            /// <param name="beforePrompt">True for the check before the default-app dialog.</param>
            /// <param name="isDefault">Whether the product is the default app for the extension.</param>
            public static AnalyticEvent Create(string productType, bool beforePrompt, bool isDefault, string trackingId)
            {
                // productType is passed through as written and is not checked against the two
                // documented values. A null productType drops product_type.
                return new AnalyticEvent("installer_default_extension", Parameters(
                    ("product_type", productType),
                    ("before_prompt", Flag(beforePrompt)),
                    ("is_default", Flag(isDefault)),
                    (TrackingIdKey, trackingId)));
            }
        }

        #endregion

        #region Install success events (product streams)

        public static class InstallSuccessMobiOfficeMain
        {
            /// <summary>
            /// Every install success goes to the QuareFen stream plus one product stream. This one
            /// goes to MobiOffice.
            /// </summary>
            public static MultiStreamAnalyticEvent Create(long executionTimeInMs, string trackingId, string appVersion) =>
                CreateInstallSuccess("install_success_mobioffice_main", AnalyticStreams.QuareFen | AnalyticStreams.MobiOffice, executionTimeInMs, trackingId, appVersion);
        }

        public static class InstallSuccessMobiPdf
        {
            public static MultiStreamAnalyticEvent Create(long executionTimeInMs, string trackingId, string appVersion) =>
                CreateInstallSuccess("install_success_mobipdf", AnalyticStreams.QuareFen | AnalyticStreams.MobiPdf, executionTimeInMs, trackingId, appVersion);
        }

        public static class InstallSuccessMobiDrive
        {
            public static MultiStreamAnalyticEvent Create(long executionTimeInMs, string trackingId, string appVersion) =>
                CreateInstallSuccess("install_success_mobidrive", AnalyticStreams.QuareFen | AnalyticStreams.MobiDrive, executionTimeInMs, trackingId, appVersion);
        }

        public static class InstallSuccessMobiDocs
        {
            /// <summary>
            /// MobiDocs, MobiSheets, MobiSlides and MobiMail have no streams of their own, so their
            /// install successes go to the MobiOffice stream.
            /// </summary>
            public static MultiStreamAnalyticEvent Create(long executionTimeInMs, string trackingId, string appVersion) =>
                CreateInstallSuccess("install_success_mobidocs", AnalyticStreams.QuareFen | AnalyticStreams.MobiOffice, executionTimeInMs, trackingId, appVersion);
        }

        public static class InstallSuccessMobiSheets
        {
            public static MultiStreamAnalyticEvent Create(long executionTimeInMs, string trackingId, string appVersion) =>
                CreateInstallSuccess("install_success_mobisheets", AnalyticStreams.QuareFen | AnalyticStreams.MobiOffice, executionTimeInMs, trackingId, appVersion);
        }

        public static class InstallSuccessMobiSlides
        {
            public static MultiStreamAnalyticEvent Create(long executionTimeInMs, string trackingId, string appVersion) =>
                CreateInstallSuccess("install_success_mobislides", AnalyticStreams.QuareFen | AnalyticStreams.MobiOffice, executionTimeInMs, trackingId, appVersion);
        }

        public static class InstallSuccessMobiMail
        {
            public static MultiStreamAnalyticEvent Create(long executionTimeInMs, string trackingId, string appVersion) =>
                CreateInstallSuccess("install_success_mobimail", AnalyticStreams.QuareFen | AnalyticStreams.MobiOffice, executionTimeInMs, trackingId, appVersion);
        }

        /// <summary>
        /// Sent once per run, when MobiOffice is installed.
        /// </summary>
        public static class InstallSuccessMobiOffice
        {
            public static MultiStreamAnalyticEvent Create(string trackingId)
            {
                // Unlike the per-product install successes, this event sends neither
                // execution_time_ms nor product_version, only tracking_id.
                return new MultiStreamAnalyticEvent("install_success_mobioffice", Parameters(
                    (TrackingIdKey, trackingId)),
                    AnalyticStreams.QuareFen | AnalyticStreams.MobiOffice);
            }
        }

        /// <summary>
        /// Sent once per run, for the first product installed, to the QuareFen stream and that
        /// product's stream.
        /// </summary>
        public static class InstallSuccess
        {
            /// <summary>
            /// Each member maps to one AnalyticStreams flag in Create below. A new member must also
            /// get a switch arm there, or Create throws for it.
            /// </summary>
            public enum ProductType
            {
                MobiOffice,
                MobiPdf,
                MobiDrive
            }

            public static MultiStreamAnalyticEvent Create(string trackingId, ProductType productType)
            {
                // A value with no arm, such as a cast (ProductType)7, throws NotSupportedException
                // before any event is built.
                AnalyticStreams productStream = productType switch
                {
                    ProductType.MobiOffice => AnalyticStreams.MobiOffice,
                    ProductType.MobiPdf => AnalyticStreams.MobiPdf,
                    ProductType.MobiDrive => AnalyticStreams.MobiDrive,
                    _ => throw new NotSupportedException($"ProductType '{productType}' is not supported.")
                };

                // The product type uses ToLowerInvariant rather than Name, so MobiPdf gives
                // "mobipdf" and not "mobi_pdf".
                return new MultiStreamAnalyticEvent("install_success", Parameters(
                    // The same product vocabulary as the install configuration data, e.g. "mobipdf".
                    ("product_type", productType.ToString().ToLowerInvariant()),
                    (TrackingIdKey, trackingId)),
                    AnalyticStreams.QuareFen | productStream);
            }
        }

        #endregion

        #region Helpers

        private static AnalyticEvent CreateAppLaunch(string action, AppLaunchType launchType, string trackingId)
        {
            // launch_type holds the snake_case AppLaunchType name, for example AutoLaunch becomes
            // "auto_launch".
            return new AnalyticEvent(action, Parameters(
                (LaunchTypeKey, Name(launchType)),
                (TrackingIdKey, trackingId)));
        }

        /// <summary>
        /// The product's version goes under product_version: app_version is the installer's own,
        /// added by AnalyticsClient.
        /// </summary>
        private static MultiStreamAnalyticEvent CreateInstallSuccess(string action, AnalyticStreams analyticStreams, long executionTimeInMs, string trackingId, string appVersion)
        {
            // A null appVersion drops product_version, and a null trackingId drops tracking_id.
            // execution_time_ms is always sent.
            return new MultiStreamAnalyticEvent(action, Parameters(
                (ExecutionTimeKey, executionTimeInMs),
                (ProductVersionKey, appVersion),
                (TrackingIdKey, trackingId)),
                analyticStreams);
        }

        /// <summary>
        /// Null values are left out; strings are cut to GA4's limit.
        /// </summary>
        private static IReadOnlyDictionary<string, object> Parameters(params (string Key, object Value)[] parameters)
        {
            // Each call returns a new dictionary, so no event shares parameters with another.
            var result = new Dictionary<string, object>();
            // Tuples are applied in order with the indexer, so a repeated key overwrites the
            // earlier value instead of throwing.
            foreach (var (key, value) in parameters)
            {
                // A null value leaves its key out entirely, so GA4 never receives a parameter
                // whose value is null.
                if (value == null)
                {
                    continue;
                }

                // Only strings longer than 100 characters are cut, to their first 100. Shorter
                // strings, empty strings and all non-string values are stored unchanged.
                result[key] = value is string text && text.Length > MaxParameterValueLength
                    ? text.Substring(0, MaxParameterValueLength)
                    : value;
            }

            return result;
        }

        private static string Join(IEnumerable<string> values)
        {
            // Drops null and empty items, keeps the rest in order, and adds no spaces. For
            // example, ["mobioffice", null, "", "mobipdf"] gives "mobioffice,mobipdf". A null list
            // or a list of only empty items gives "", which Parameters keeps.
            return values == null ? string.Empty : string.Join(",", values.Where(x => !string.IsNullOrEmpty(x)));
        }

        private static int Flag(bool value)
        {
            // GA4 receives an integer instead of a boolean, so true is sent as 1 and false as 0.
            return value ? 1 : 0;
        }

        /// <summary>
        /// An enum value as snake_case, e.g. AutoInitial gives "auto_initial".
        /// </summary>
        private static string Name<T>(T value) where T : struct, Enum
        {
            // This is the enum member's name. An undefined value such as (LaunchType)9 gives "9",
            // which passes through unchanged.
            string name = value.ToString();
            // The extra 4 is only a starting capacity. The builder grows if a name needs more
            // underscores.
            var builder = new StringBuilder(name.Length + 4);
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                // The i > 0 test stops a leading underscore, so "AutoInitial" gives "auto_initial"
                // and not "_auto_initial". Each capital gets its own underscore, so "ABc" gives
                // "a_bc".
                if (char.IsUpper(c) && i > 0)
                {
                    builder.Append('_');
                }

                builder.Append(char.ToLowerInvariant(c));
            }

            return builder.ToString();
        }

        #endregion
    }
}
