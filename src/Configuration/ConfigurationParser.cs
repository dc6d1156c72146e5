/*
 * Turns command-line arguments into an AppCenterConfiguration. TryParse strips the protocol prefix
 * from the first argument and lets Mono.Options read the silent switch. It then builds the
 * configuration with a fresh random tracking id and the AutoInitial launch type. Any exception,
 * including one from a null args array, is logged and sent to telemetry, and the method returns
 * false with a null configuration.
 */
using Mono.Options;
using QuareFen.AppCenter.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

using System;

namespace QuareFen.AppCenter.Configuration
{
    internal class ConfigurationParser
    {
        private const string protocolPrefix = "quarefen-appcenter-protocol:";
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public ConfigurationParser(ILogger logger, ITelemetry telemetry)
        {
            this.logger = logger;
            this.telemetry = telemetry;
        }

        public bool TryParse(string[] args, LaunchContext launchContext, out AppCenterConfiguration appCenterConfiguration)
        {
            bool parseSuccessful = false;
            appCenterConfiguration = null;
            try
            {
                // A new GUID on every call, so each parse yields a distinct tracking id.
                var trackingId = Guid.NewGuid().ToString();
                var isSilent = false;
                // Mono.Options calls the action with a non-null value when silent is present (e.g.
                // --silent), which sets isSilent to true; Parse returns unrecognized arguments,
                // and that result is discarded here.
                var optionSet = new OptionSet
                {
                     { "silent", "Run the application silently.", s => isSilent = s != null },
                };
                optionSet.Parse(NormalizeArgs(args));
                var launchType = AppCenterEvents.LaunchType.AutoInitial;
                appCenterConfiguration = new AppCenterConfiguration(launchType, trackingId, isSilent);
                parseSuccessful = true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                telemetry.SendException(ex);
            }

            return parseSuccessful;
        }

        private string[] NormalizeArgs(string[] args)
        {
            var normalizedArgs = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Only the first argument loses the protocol prefix, e.g.
                // "quarefen-appcenter-protocol:--silent" becomes "--silent".
                if (i == 0 && args[i].StartsWith(protocolPrefix))
                {
                    // Replace removes every occurrence of the prefix within that argument, not
                    // only the leading one.
                    normalizedArgs[i] = args[i].Replace(protocolPrefix, string.Empty);
                }
                else
                {
                    normalizedArgs[i] = args[i];
                }
            }

            return normalizedArgs;
        }
    }
}
