using System.Collections.Generic;

namespace QuareFen.AppCenter.Analytics
{
    /// <summary>
    /// An analytics event: its action name and its parameters.
    /// </summary>
    internal class AnalyticEvent
    {
        public AnalyticEvent(string action, IReadOnlyDictionary<string, object> parameters)
        {
            Action = action;
            Params = parameters;
        }

        public string Action
        {
            get;
        }

        public IReadOnlyDictionary<string, object> Params
        {
            get;
        }
    }
}
