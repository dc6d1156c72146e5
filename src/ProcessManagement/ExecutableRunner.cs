/*
 * Launches a registered URI protocol through the Windows launcher, building the URI from the
 * protocol name and the space-joined arguments. It returns the launcher's result, or false when
 * the protocol name is null or empty or when any step throws, in which case the exception is
 * logged.
 */
#nullable enable

namespace QuareFen.AppCenter.ProcessManagement
{
    using QuareFen.Core.Contracts.Interfaces;
    using System;
    using System.Threading.Tasks;
    using global::Windows.System;

    internal class ExecutableRunner : IExecutableRunner
    {
        private readonly ILogger logger;

        public ExecutableRunner(ILogger logger)
        {
            this.logger = logger;
        }

        public async Task<bool> LaunchAsync(string protocolName, params string[] args)
        {
            bool result = false;

            try
            {
                if (!string.IsNullOrEmpty(protocolName))
                {
                    string formattedArguments = HasArguments(args) ? FormatArguments(args) : string.Empty;
                    // For example protocol "myapp" with args "a=1" and "b=2" gives "myapp:a=1
                    // b=2"; null or empty args give "myapp:".
                    string uriString = $"{protocolName}:{formattedArguments}";
                    Uri uri = new Uri(uriString);

                    result = await Launcher.LaunchUriAsync(uri).AsTask().ConfigureAwait(false);
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
            }

            return result;
        }

        private bool HasArguments(string[] args)
        {
            return args is not null && args.Length > 0;
        }

        private string FormatArguments(string[] argumentPairs)
        {
            return string.Join(" ", argumentPairs);
        }
    }
}
