/*
 * Tries the signature reader first and asks the executable reader only when that returns false, so
 * a file that carries both payloads yields the signature one.
 */
#nullable enable

namespace QuareFen.AppCenter.Payload
{
    using QuareFen.Core.Contracts.Interfaces;

    /// <summary>
    /// Prefer <see cref="SignaturePayloadReader"/>, switch to <see cref="ExePayloadReader"/> if read fails
    /// </summary>
    internal class FallbackPayloadReader : IPayloadReader
    {
        private readonly ISignaturePayloadReader signaturePayloadReader;
        private readonly IExePayloadReader exePayloadReader;
        private readonly ILogger logger;

        public FallbackPayloadReader(ISignaturePayloadReader signaturePayloadReader,
            IExePayloadReader exePayloadReader, ILogger logger)
        {
            this.signaturePayloadReader = signaturePayloadReader;
            this.exePayloadReader = exePayloadReader;
            this.logger = logger;
        }

        public bool TryReadPayload(string filePath, out string? payload)
        {
            payload = null;

            bool success = signaturePayloadReader.TryReadPayload(filePath, out payload);
            if (!success)
            {
                logger.LogInfo("Signature payload failed, falling back to executable payload");
                // This second call overwrites payload, so after a fallback both the result and the
                // text come from the executable reader alone.
                success = exePayloadReader.TryReadPayload(filePath, out payload);
            }

            return success;
        }
    }
}
