// Stand-in for the maker's QuareFen.Data library (not available here): the System.Text.Json source-generated
// serialization of InstallConfigurationData. Property names are read in any letter case.
using System.Text.Json.Serialization;

namespace QuareFen.Data
{
    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
    [JsonSerializable(typeof(InstallConfigurationData))]
    public partial class JsonSourceGenerationContext : JsonSerializerContext
    {
    }
}
