// Stand-in for the maker's GA4 client library Quarefen.GA4Analytics (not available here): one GA4 event,
// its name and parameters, as the "events" entries of a Measurement Protocol body carry them.
using System.Collections.Generic;

namespace Quarefen.GA4Analytics
{
    public class Event
    {
        public Event(string name, IDictionary<string, object> parameters)
        {
            Name = name;
            Params = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
        }

        /// <summary>The event name ("name").</summary>
        public string Name { get; }

        /// <summary>The event parameters ("params").</summary>
        public IReadOnlyDictionary<string, object> Params { get; }
    }
}
