#nullable enable

namespace QuareFen.AppCenter.Payload
{
    /// <summary>
    /// Reads the payload appended to the end of an executable.
    /// </summary>
    internal interface IExePayloadReader
    {
        bool TryReadPayload(string filePath, out string? payload);
    }
}
