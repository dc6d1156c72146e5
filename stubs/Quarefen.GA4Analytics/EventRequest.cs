// Stand-in for the maker's GA4 client library Quarefen.GA4Analytics (not available here): one GA4
// Measurement Protocol request: the stream (measurement_id, api_secret), the ids (client_id, user_id),
// the user properties (user_properties) and the events.
using System.Collections.Generic;

namespace Quarefen.GA4Analytics
{
    public class EventRequest
    {
        private readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();
        private readonly List<Event> events = new List<Event>();

        public EventRequest(string measurementId, string apiSecret, string clientId, string userId, Event @event)
        {
            MeasurementId = measurementId;
            ApiSecret = apiSecret;
            ClientId = clientId;
            UserId = userId;
            if (@event != null)
            {
                events.Add(@event);
            }
        }

        /// <summary>The stream's measurement id (query "measurement_id").</summary>
        public string MeasurementId { get; }

        /// <summary>The stream's API secret (query "api_secret").</summary>
        public string ApiSecret { get; }

        /// <summary>"client_id".</summary>
        public string ClientId { get; }

        /// <summary>"user_id".</summary>
        public string UserId { get; }

        /// <summary>"user_properties": name to value.</summary>
        public IReadOnlyDictionary<string, string> UserProperties => userProperties;

        /// <summary>"events".</summary>
        public IReadOnlyList<Event> Events => events;

        /// <summary>Sets a user property; a later value of the same name replaces the earlier one.</summary>
        public EventRequest AddProperty(string name, string value)
        {
            userProperties[name] = value;
            return this;
        }
    }
}
