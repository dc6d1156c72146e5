namespace QuareFen.AppCenter.IO
{
    /// <summary>
    /// Replaces the whole content of a locked file.
    /// </summary>
    public interface ILockedFileWriter
    {
        void Overwrite(string content);
    }
}
