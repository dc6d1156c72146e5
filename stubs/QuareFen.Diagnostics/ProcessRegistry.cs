// Stand-in for the maker's QuareFen.Diagnostics process registry and process launcher (not available here). Only the
// composition's setup (src/DIConfig/Composition.SetUp.cs) names them, and no composition root reaches them.
namespace QuareFen.Diagnostics
{
    public enum ProcessType
    {
        AppCenter,
    }

    /// <summary>Which process a registry is kept for: its type and its name.</summary>
    public class ProcessIdentification
    {
        public ProcessIdentification(ProcessType processType, string name)
        {
            ProcessType = processType;
            Name = name;
        }

        public ProcessType ProcessType { get; }

        public string Name { get; }
    }

    public interface IProcessRegistry
    {
    }

    public interface IProcessRegistryFactory
    {
        IProcessRegistry CreateProcessRegistry(ProcessIdentification processIdentification);
    }

    /// <summary>Creates the registry of the identified process.</summary>
    public class ProcessRegistryFactory : IProcessRegistryFactory
    {
        public IProcessRegistry CreateProcessRegistry(ProcessIdentification processIdentification)
        {
            return new ProcessRegistry(processIdentification);
        }

        private sealed class ProcessRegistry : IProcessRegistry
        {
            public ProcessRegistry(ProcessIdentification processIdentification)
            {
                ProcessIdentification = processIdentification;
            }

            public ProcessIdentification ProcessIdentification { get; }
        }
    }

    public interface IProcessLauncher
    {
    }

    public class ProcessLauncher : IProcessLauncher
    {
    }
}
