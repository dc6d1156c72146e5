namespace QuareFen.AppCenter.IO
{
    using System;

    /// <summary>
    /// Keeps a file write-locked and rewrites it through the lock. Disposing releases the lock.
    /// </summary>
    internal interface ILockedFileManager : IDisposable
    {
        void Lock();

        void Overwrite(string content);
    }
}
