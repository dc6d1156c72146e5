// Stand-in for the maker's QuareFen.Windows.MultiInstanceGuard (not available here): tells whether another
// instance of the program already runs in the same context (user and architecture), through a named mutex.
namespace QuareFen.Windows
{
    public sealed class MultiInstanceGuard : IDisposable
    {
        private readonly Mutex mutex;
        private readonly bool createdNew;

        public MultiInstanceGuard(string name)
        {
            // "Local\" keeps the mutex in the user's session; the user and the architecture make it per context.
            var architecture = Environment.Is64BitProcess ? "x64" : "x86";
            var mutexName = $@"Local\{name}_{Environment.UserDomainName}_{Environment.UserName}_{architecture}";
            mutex = new Mutex(false, mutexName, out createdNew);
        }

        /// <summary>True when the mutex already existed, that is another instance created it and still runs.</summary>
        public bool IsAnotherInstanceAlreadyRunning() => !createdNew;

        public void Dispose() => mutex.Dispose();
    }
}
