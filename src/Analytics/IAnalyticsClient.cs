namespace QuareFen.AppCenter.Analytics
{
    /// <summary>
    /// Sends analytics events, to the default stream or to the streams a multi-stream event names.
    /// </summary>
    internal interface IAnalyticsClient
    {
        void SendAnalytic(AnalyticEvent analyticEvent);

        void SendAnalytic(AppCenterEvents.MultiStreamAnalyticEvent analyticEvent);
    }
}
