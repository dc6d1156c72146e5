/*
 * Reads a payload stamped into a file's signature by asking SignaturePayloadExtractor for the data
 * under a fixed certificate subject and extension OID, then decodes it as UTF-8. Every failure
 * returns false: a missing key or missing certificate is logged as info only, and any other
 * exception is logged as an error and reported to telemetry.
 */
#nullable enable

namespace QuareFen.AppCenter.Payload
{
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.Telemetry;
    using System;
    using System.Collections.Generic;
    using System.Text;

    internal class SignaturePayloadReader : ISignaturePayloadReader
    {
        private const string certSubjectName = "CN=QuareFen";
        private const string extensionOid = "1.3.6.1.4.1.35432.134517";
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public SignaturePayloadReader(ILogger logger,
            ITelemetry telemetry)
        {
            this.logger = logger;
            this.telemetry = telemetry;
        }

        public bool TryReadPayload(string filePath, out string? payload)
        {
            payload = null;

            try
            {
                logger.LogInfo("Reading Signature payload...");

                byte[] payloadBytes = SignaturePayloadExtractor.ReadStampFromFile(filePath, certSubjectName, extensionOid);
                // payload is set only after decoding succeeds, so every false return leaves it
                // null.
                payload = Encoding.UTF8.GetString(payloadBytes);

                logger.LogInfo("Signature payload was read successfully");

                return true;
            }
            catch (KeyNotFoundException ex)
            {
                logger.LogInfo($"{ex.Message}, FilePath: {filePath}");
            }
            catch (CertificateNotFoundException)
            {
                //This is regular, do not report to telemetry
                logger.LogInfo($"Stamp signature not found on file '{filePath}'");
            }
            catch (Exception ex)
            {
                // Reached only for exceptions the two narrower clauses did not match; C# requires
                // those narrower catches to come first.
                logger.LogError(ex);
                telemetry.SendException(ex);
            }

            return false;
        }
    }
}
