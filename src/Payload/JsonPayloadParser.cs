#nullable enable

namespace QuareFen.AppCenter.Payload
{
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.Data;
    using QuareFen.Telemetry;
    using System;
    using System.Text.Json;

    public class JsonPayloadParser : IPayloadParser
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public JsonPayloadParser(ILogger logger,
            ITelemetry telemetry)
        {
            this.logger = logger;
            this.telemetry = telemetry;
        }

        /// <summary>
        /// Any deserialization failure, including a null string or malformed JSON, returns false
        /// with installConfigurationData null and logs the full text. A JSON literal null returns true with a null
        /// installConfigurationData.
        /// </summary>
        public bool TryParse(string jsonString, out InstallConfigurationData installConfigurationData)
        {
            installConfigurationData = null;

            try
            {
                installConfigurationData = Deserialize(jsonString);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to parse payload " + jsonString);
                telemetry.SendException(ex);
            }

            return false;
        }

        private InstallConfigurationData Deserialize(string payload)
        {
            return JsonSerializer.Deserialize(payload, JsonSourceGenerationContext.Default.InstallConfigurationData);
        }

    }
}
