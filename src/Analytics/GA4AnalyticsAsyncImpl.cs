using Quarefen.GA4Analytics;
using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace QuareFen.AppCenter.Analytics
{
    /// <summary>
    /// Sends GA4 Measurement Protocol requests on a pool thread, one after another in the order
    /// tracked. A request that cannot be sent is saved in the analytics folder and sent again with
    /// the next batch, in this run or the next one. Shutdown sends what is still waiting.
    /// </summary>
    internal class GA4AnalyticsAsyncImpl : IAnalytics
    {
        #region Non-Public Members

        private const string DefaultEndpoint = "https://www.google-analytics.com/mp/collect";
        private const string EndpointTestConfigurationKey = "GA4Endpoint";
        private const string StoredRequestFilePrefix = "GA4Request_";
        private const string StoredRequestFileExtension = ".json";
        private static readonly TimeSpan SendTimeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan ShutdownTimeout = TimeSpan.FromSeconds(15);

        private readonly string analyticsFolder;
        private readonly ILogger logger;
        private readonly IApplicationActivation applicationActivation;
        private readonly ITestConfiguration testConfiguration;
        private readonly HttpClient httpClient;
        private readonly ConcurrentQueue<PendingRequest> pendingRequests = new ConcurrentQueue<PendingRequest>();
        private readonly object sendChainSyncRoot = new object();

        /// <summary>
        /// Every send pass is chained after the previous one, so requests never go out in parallel
        /// and a saved request is not sent twice by two passes.
        /// </summary>
        private Task sendChain = Task.CompletedTask;
        private volatile bool isShutDown;

        /// <summary>
        /// A request as it is sent, and as it is saved: the stream's ids for the query and the
        /// JSON body.
        /// </summary>
        private sealed class PendingRequest
        {
            public PendingRequest(string measurementId, string apiSecret, string body)
            {
                MeasurementId = measurementId;
                ApiSecret = apiSecret;
                Body = body;
            }

            public string MeasurementId { get; }

            public string ApiSecret { get; }

            public string Body { get; }
        }

        #endregion

        #region Constructor

        /// <param name="analyticsFolder">Where requests that could not be sent wait for the next try.</param>
        public GA4AnalyticsAsyncImpl(string analyticsFolder, ILogger logger, IApplicationActivation applicationActivation)
        {
            this.analyticsFolder = analyticsFolder;
            this.logger = logger;
            this.applicationActivation = applicationActivation;

            // The endpoint is GA4's own unless the test settings name another one. The settings
            // are read on every send, so a changed file takes effect without a restart.
            string testConfigurationPath = TestConfigurationPathProvider.GetConfigurationPath(new DeploymentContext().DeploymentType);
            this.testConfiguration = new TestConfiguration(new ReloadingXDocumentProvider(new XDocumentLoader(logger), testConfigurationPath));

            this.httpClient = new HttpClient { Timeout = SendTimeout };
        }

        #endregion

        #region IAnalytics Members

        public Event CreateEvent(string name, Dictionary<string, object> parameters)
        {
            return new Event(name, parameters);
        }

        /// <summary>
        /// Returns at once; the request is sent on a pool thread. After Shutdown the request is
        /// only saved, for the next run.
        /// </summary>
        public void TrackRequest(EventRequest request)
        {
            try
            {
                var pendingRequest = new PendingRequest(request.MeasurementId, request.ApiSecret, CreateBody(request));

                if (isShutDown)
                {
                    Store(pendingRequest);
                    return;
                }

                pendingRequests.Enqueue(pendingRequest);
                ScheduleSendPass();
            }
            catch (Exception ex)
            {
                logger.LogError("GA4AnalyticsAsyncImpl: Could not track the request.", ex);
            }
        }

        /// <summary>
        /// Sends the tracked and the saved requests, waiting a bounded time. What is still
        /// waiting after that is saved for the next run.
        /// </summary>
        public void Shutdown()
        {
            if (isShutDown)
            {
                return;
            }

            isShutDown = true;

            try
            {
                if (!ScheduleSendPass().Wait(ShutdownTimeout))
                {
                    logger.LogWarn("GA4AnalyticsAsyncImpl: Sending did not finish before shutdown; the rest is saved for the next run.");
                }
            }
            catch (Exception ex)
            {
                logger.LogError("GA4AnalyticsAsyncImpl: Sending at shutdown failed.", ex);
            }

            while (pendingRequests.TryDequeue(out PendingRequest pendingRequest))
            {
                Store(pendingRequest);
            }
        }

        #endregion

        #region Sending

        private Task ScheduleSendPass()
        {
            lock (sendChainSyncRoot)
            {
                sendChain = sendChain.ContinueWith(_ => SendPassAsync(), TaskScheduler.Default).Unwrap();
                return sendChain;
            }
        }

        /// <summary>
        /// Saved requests go first, so they keep their order before newer ones. When a saved
        /// request fails, the rest stay saved and wait for the next pass.
        /// </summary>
        private async Task SendPassAsync()
        {
            try
            {
                foreach (string filePath in GetStoredRequestFiles())
                {
                    PendingRequest storedRequest = Load(filePath);
                    if (storedRequest == null)
                    {
                        continue;
                    }

                    bool? sent = await SendAsync(storedRequest).ConfigureAwait(false);
                    if (sent == false)
                    {
                        break;
                    }

                    // Sent, or refused for good: either way it is not tried again.
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("GA4AnalyticsAsyncImpl: Could not send the saved requests.", ex);
            }

            while (pendingRequests.TryDequeue(out PendingRequest pendingRequest))
            {
                bool? sent = await SendAsync(pendingRequest).ConfigureAwait(false);
                if (sent == false)
                {
                    Store(pendingRequest);
                }
            }
        }

        /// <summary>
        /// True when GA4 took the request, null when it refused it for good (a client error),
        /// false when it could not be sent now and may be sent later.
        /// </summary>
        private async Task<bool?> SendAsync(PendingRequest pendingRequest)
        {
            try
            {
                string uri = $"{GetEndpoint()}?measurement_id={Uri.EscapeDataString(pendingRequest.MeasurementId ?? string.Empty)}&api_secret={Uri.EscapeDataString(pendingRequest.ApiSecret ?? string.Empty)}";
                using var content = new StringContent(pendingRequest.Body, Encoding.UTF8, "application/json");
                using HttpResponseMessage response = await httpClient.PostAsync(uri, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                int statusCode = (int)response.StatusCode;
                if (statusCode >= 400 && statusCode < 500 && statusCode != 408 && statusCode != 429)
                {
                    logger.LogWarn($"GA4AnalyticsAsyncImpl: The request was refused with status {statusCode}; it is dropped.");
                    return null;
                }

                logger.LogWarn($"GA4AnalyticsAsyncImpl: The request failed with status {statusCode}; it is saved for the next try.");
                return false;
            }
            catch (Exception ex)
            {
                logger.LogWarn("GA4AnalyticsAsyncImpl: The request could not be sent; it is saved for the next try.", ex);
                return false;
            }
        }

        private string GetEndpoint()
        {
            if (testConfiguration.TryReadValue<string>(EndpointTestConfigurationKey, out string endpoint) && !string.IsNullOrWhiteSpace(endpoint))
            {
                return endpoint.Trim();
            }

            return DefaultEndpoint;
        }

        #endregion

        #region Request body

        /// <summary>
        /// The Measurement Protocol body: client_id, user_id, timestamp_micros (the time tracked,
        /// so a request sent later keeps its time), user_properties and the events with their
        /// params.
        /// </summary>
        private static string CreateBody(EventRequest request)
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
            {
                writer.WriteStartObject();

                if (request.ClientId != null)
                {
                    writer.WriteString("client_id", request.ClientId);
                }

                if (!string.IsNullOrEmpty(request.UserId))
                {
                    writer.WriteString("user_id", request.UserId);
                }

                long timestampMicros = (DateTimeOffset.UtcNow.UtcTicks - DateTimeOffset.FromUnixTimeMilliseconds(0).UtcTicks) / 10;
                writer.WriteNumber("timestamp_micros", timestampMicros);

                writer.WriteStartObject("user_properties");
                foreach (KeyValuePair<string, string> property in request.UserProperties)
                {
                    writer.WriteStartObject(property.Key);
                    writer.WriteString("value", property.Value);
                    writer.WriteEndObject();
                }
                writer.WriteEndObject();

                writer.WriteStartArray("events");
                foreach (Event analyticsEvent in request.Events)
                {
                    writer.WriteStartObject();
                    writer.WriteString("name", analyticsEvent.Name);
                    writer.WriteStartObject("params");
                    foreach (KeyValuePair<string, object> parameter in analyticsEvent.Params)
                    {
                        writer.WritePropertyName(parameter.Key);
                        WriteValue(writer, parameter.Value);
                    }
                    writer.WriteEndObject();
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();

                writer.WriteEndObject();
            }

            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// Numbers and booleans keep their JSON type; anything else is written as text.
        /// </summary>
        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    break;
                case bool boolValue:
                    writer.WriteBooleanValue(boolValue);
                    break;
                case int intValue:
                    writer.WriteNumberValue(intValue);
                    break;
                case long longValue:
                    writer.WriteNumberValue(longValue);
                    break;
                case uint uintValue:
                    writer.WriteNumberValue(uintValue);
                    break;
                case ulong ulongValue:
                    writer.WriteNumberValue(ulongValue);
                    break;
                case short or ushort or byte or sbyte:
                    writer.WriteNumberValue(Convert.ToInt64(value));
                    break;
                case float floatValue:
                    writer.WriteNumberValue(floatValue);
                    break;
                case double doubleValue:
                    writer.WriteNumberValue(doubleValue);
                    break;
                case decimal decimalValue:
                    writer.WriteNumberValue(decimalValue);
                    break;
                default:
                    writer.WriteStringValue(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    break;
            }
        }

        #endregion

        #region Saved requests

        private IEnumerable<string> GetStoredRequestFiles()
        {
            if (!Directory.Exists(analyticsFolder))
            {
                return Enumerable.Empty<string>();
            }

            // The names start with the time saved, so name order is the order saved.
            return Directory.GetFiles(analyticsFolder, StoredRequestFilePrefix + "*" + StoredRequestFileExtension)
                .OrderBy(x => x, StringComparer.Ordinal)
                .ToList();
        }

        private void Store(PendingRequest pendingRequest)
        {
            try
            {
                Directory.CreateDirectory(analyticsFolder);

                string fileName = $"{StoredRequestFilePrefix}{DateTime.UtcNow:yyyyMMddHHmmssfffffff}_{Guid.NewGuid():N}{StoredRequestFileExtension}";
                string json = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["measurement_id"] = pendingRequest.MeasurementId,
                    ["api_secret"] = pendingRequest.ApiSecret,
                    ["body"] = pendingRequest.Body
                });

                File.WriteAllText(Path.Combine(analyticsFolder, fileName), json, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                logger.LogError("GA4AnalyticsAsyncImpl: Could not save the request for the next try.", ex);
            }
        }

        /// <summary>
        /// A file that cannot be read as a saved request is deleted, so it does not block the
        /// ones after it.
        /// </summary>
        private PendingRequest Load(string filePath)
        {
            try
            {
                var values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath, Encoding.UTF8));
                if (values != null && values.TryGetValue("body", out string body) && body != null)
                {
                    values.TryGetValue("measurement_id", out string measurementId);
                    values.TryGetValue("api_secret", out string apiSecret);
                    return new PendingRequest(measurementId, apiSecret, body);
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is IOException || ex is UnauthorizedAccessException)
            {
                logger.LogWarn($"GA4AnalyticsAsyncImpl: Could not read the saved request '{filePath}'.", ex);
                if (ex is not JsonException)
                {
                    return null;
                }
            }

            try
            {
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                logger.LogWarn($"GA4AnalyticsAsyncImpl: Could not delete the unreadable request '{filePath}'.", ex);
            }

            return null;
        }

        #endregion
    }
}
