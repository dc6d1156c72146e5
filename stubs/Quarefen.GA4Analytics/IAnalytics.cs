// Stand-in for the maker's GA4 client library Quarefen.GA4Analytics (not available here): the analytics
// contract that AnalyticsClient sends through. Its implementation is the project's own GA4AnalyticsAsyncImpl.
using System.Collections.Generic;

namespace Quarefen.GA4Analytics
{
    public interface IAnalytics
    {
        /// <summary>Creates an event with the GA4 name and parameters given.</summary>
        Event CreateEvent(string name, Dictionary<string, object> parameters);

        /// <summary>Sends a GA4 Measurement Protocol request.</summary>
        void TrackRequest(EventRequest request);

        /// <summary>Sends what is still pending and stops.</summary>
        void Shutdown();
    }
}
