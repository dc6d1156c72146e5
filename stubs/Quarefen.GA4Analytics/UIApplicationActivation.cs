// Stand-in for the maker's GA4 client library Quarefen.GA4AnalyticsLegacy (not available here): the
// application activation of a UI application, given to GA4AnalyticsAsyncImpl by the composition.
using Quarefen.GA4Analytics;

namespace Quarefen.GA4AnalyticsLegacy
{
    public class UIApplicationActivation : IApplicationActivation
    {
    }
}
