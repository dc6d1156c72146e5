namespace QuareFen.AppCenter.IO
{
    /// <summary>
    /// Opens a write lock on a file.
    /// </summary>
    internal interface IFileWriteLockFactory
    {
        IFileWriteLock Create(string filePath);
    }
}
