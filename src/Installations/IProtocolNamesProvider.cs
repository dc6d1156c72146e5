using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// The URI protocols that open a product, the one to use first. Empty when none does.
    /// </summary>
    public interface IProtocolNamesProvider
    {
        IReadOnlyList<string> GetProtocolNames(string name);
    }
}
