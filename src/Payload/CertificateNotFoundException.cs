/*
 * Exception carrying an integer error code with its message and an optional inner cause;
 * SignaturePayloadReader catches it as the ordinary no-stamp case and skips telemetry.
 */
#nullable enable

namespace QuareFen.AppCenter.Payload
{
    using System;

    public class CertificateNotFoundException : Exception
    {
        public int ErrorCode { get; }

        public CertificateNotFoundException(string message, int errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public CertificateNotFoundException(string message, int errorCode, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
    }
}
