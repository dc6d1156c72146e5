namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// The product name that a URI protocol opens.
    /// </summary>
    internal interface IProductNameProvider
    {
        string GetByProtocolName(string protocolName);
    }
}
