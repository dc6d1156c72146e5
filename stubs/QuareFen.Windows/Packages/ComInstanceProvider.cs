// Stand-in for the maker's QuareFen.Windows.Packages.IComInstanceProvider and ComInstanceProvider (not available
// here). On Windows it creates out-of-process COM classes (the WinGet API); here the WinGet classes are plain
// classes of stubs/, so an instance is made through the type's parameterless constructor.
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Packages
{
    public interface IComInstanceProvider
    {
        /// <summary>A new instance of <typeparamref name="T"/>, or null when it cannot be created.</summary>
        T CreateInstance<T>() where T : class;
    }

    public class ComInstanceProvider : IComInstanceProvider
    {
        private readonly ILogger logger;

        public ComInstanceProvider(ILogger logger)
        {
            this.logger = logger;
        }

        public T CreateInstance<T>() where T : class
        {
            try
            {
                return (T)Activator.CreateInstance(typeof(T));
            }
            catch (Exception ex)
            {
                var inner = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                logger.LogError($"ComInstanceProvider: Could not create an instance of {typeof(T).FullName}.", inner);
                return null;
            }
        }
    }
}
