/*
 * Reads install configuration data embedded as a payload in the file of the running assembly.
 * TryRead finds the executing assembly's location, asks the payload reader for the JSON text, and
 * then asks the parser for the data. Each failed step is logged and sent to telemetry as an error,
 * and the method then returns false.
 */
using QuareFen.AppCenter.Payload;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Telemetry;

using System.Reflection;

namespace QuareFen.AppCenter.Configuration
{
    internal class PayloadInstallConfigurationDataSource : IPayloadInstallConfigurationDataSource, IInstallConfigurationDataSource
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;
        private readonly IPayloadParser payloadParser;
        private readonly IPayloadReader payloadReader;

        public PayloadInstallConfigurationDataSource(
            ILogger logger,
            ITelemetry telemetry,
            IPayloadParser payloadParser,
            IPayloadReader payloadReader)
        {

            this.logger = logger;
            this.telemetry = telemetry;
            this.payloadParser = payloadParser;
            this.payloadReader = payloadReader;
        }

        public bool Exists()
        {
            // Reports existence unconditionally without looking for a payload; only TryRead finds
            // out whether one can be read.
            return true;
        }

        public bool TryRead(out InstallConfigurationData installConfigurationData)
        {
            // Set first, so the out value is null when reading fails before parsing starts.
            installConfigurationData = null;

            // The file of the assembly holding this code is the file searched for the payload.
            var currentExecutablePath = Assembly.GetExecutingAssembly().Location;

            var readSuccess = payloadReader.TryReadPayload(currentExecutablePath, out var json);
            if (readSuccess)
            {
                readSuccess = payloadParser.TryParse(json, out installConfigurationData);

                if (!readSuccess)
                {
                    string message = "Failed to parse json string read from the payload.";
                    logger.LogError($"{nameof(PayloadInstallConfigurationDataSource)}: {message}");
                    telemetry.SendMessage(message, SeverityLevel.Error);
                }
            }
            else
            {
                string message = "Failed to read the payload from the executable.";
                logger.LogError($"{nameof(PayloadInstallConfigurationDataSource)}: {message}");
                telemetry.SendMessage(message, SeverityLevel.Error);
            }

            return readSuccess;
        }
    }
}
