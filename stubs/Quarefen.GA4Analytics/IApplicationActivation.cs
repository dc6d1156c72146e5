// Stand-in for the maker's GA4 client library Quarefen.GA4Analytics (not available here): what the
// analytics sender is told about the application's activation. Nothing in the project reads a member of it.
namespace Quarefen.GA4Analytics
{
    public interface IApplicationActivation
    {
    }
}
