#nullable enable

namespace QuareFen.AppCenter.Payload
{
    /// <summary>
    /// Reads the payload stamped into the signature of an executable.
    /// </summary>
    internal interface ISignaturePayloadReader
    {
        bool TryReadPayload(string filePath, out string? payload);
    }
}
