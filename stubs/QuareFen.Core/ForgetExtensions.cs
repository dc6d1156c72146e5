// Stand-in for the maker's QuareFen.Core extensions (not available here): fire-and-forget tasks whose fault is logged,
// and the messages of an exception with its inner exceptions.
using System.Text;

namespace QuareFen.Core.Contracts.Interfaces
{
    public static class ForgetExtensions
    {
        /// <summary>Lets the task run on; a fault is observed and logged, a cancellation is not.</summary>
        public static void Forget(this Task task, ILogger logger)
        {
            task.ContinueWith(
                t => logger?.LogError(t.Exception?.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }
    }

    public static class ExceptionExtensions
    {
        /// <summary>The type and message of the exception and of each inner exception, one a line.</summary>
        public static string RecursiveMessageDump(this Exception exception)
        {
            var dump = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (dump.Length > 0)
                {
                    dump.AppendLine();
                }

                dump.Append(current.GetType().FullName).Append(": ").Append(current.Message);
            }

            return dump.ToString();
        }
    }
}
