#nullable enable

namespace QuareFen.AppCenter.Payload
{
    /// <summary>
    /// Reads the payload text carried by an executable.
    /// </summary>
    internal interface IPayloadReader
    {
        bool TryReadPayload(string filePath, out string? payload);
    }
}
