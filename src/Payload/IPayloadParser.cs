#nullable enable

namespace QuareFen.AppCenter.Payload
{
    using QuareFen.Data;

    /// <summary>
    /// Parses payload text into install configuration data.
    /// </summary>
    internal interface IPayloadParser
    {
        bool TryParse(string jsonString, out InstallConfigurationData installConfigurationData);
    }
}
