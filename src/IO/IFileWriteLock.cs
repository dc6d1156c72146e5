namespace QuareFen.AppCenter.IO
{
    using System;

    /// <summary>
    /// An open write lock on a file, through which the file is rewritten. Disposing releases it.
    /// </summary>
    public interface IFileWriteLock : ILockedFileWriter, IDisposable
    {
        bool IsLockAcquired
        {
            get;
        }
    }
}
