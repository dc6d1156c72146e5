// Stand-in for the maker's QuareFen.Utils.ApplicationVersion (not available here): the version of the running program,
// read from its entry assembly.
using System.Reflection;

namespace QuareFen.Utils
{
    public static class ApplicationVersion
    {
        public static Version GetCurrentApplicationVersion() =>
            (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName().Version;
    }
}
