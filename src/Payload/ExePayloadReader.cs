/*
 * Reads the payload embedded in an executable through ExePayloadExtractor, decodes it as UTF-8
 * text and turns every outcome into a true or false result. No failure escapes: a missing payload
 * is logged, and thrown exceptions such as a missing file or an unsupported PE machine type are
 * logged and sent to telemetry.
 */
#nullable enable

namespace QuareFen.AppCenter.Payload
{
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.Telemetry;
    using System;
    using System.Text;

    internal class ExePayloadReader : IExePayloadReader
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public ExePayloadReader(ILogger logger,
            ITelemetry telemetry)
        {
            this.logger = logger;
            this.telemetry = telemetry;
        }

        public bool TryReadPayload(string executablePath, out string payload)
        {
            payload = null;
            bool success = false;

            ExePayloadExtractor payloadExtractor = new();
            try
            {
                logger.LogInfo("Reading Executable payload...");

                byte[] payloadBytes = payloadExtractor.FindPayload(executablePath);

                // FindPayload returns null when no marker is found or the PE header yields no
                // certificate table offset; payload then stays null.
                if (payloadBytes is null)
                {
                    logger.LogError("No payload was found");
                }
                else
                {
                    payload = Encoding.UTF8.GetString(payloadBytes);
                    success = true;

                    logger.LogInfo("Executable payload was read successfully");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                telemetry.SendException(ex);
            }

            return success;
        }
    }
}
