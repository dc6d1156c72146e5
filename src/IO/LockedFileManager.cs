/*
 * Turns a factory-made file lock for one fixed path into explicit Lock, Overwrite and Unlock steps
 * guarded by the isLocked flag. Calls out of order throw InvalidOperationException: Lock while
 * locked, or Unlock or Overwrite while unlocked. Dispose unlocks only when locked, so repeating it
 * does nothing.
 */
#nullable enable

namespace QuareFen.AppCenter.IO
{
    using System;

    internal class LockedFileManager : ILockedFileManager
    {
        private readonly IFileWriteLockFactory fileWriteLockFactory;
        private readonly string filePath;

        private IFileWriteLock? fileWriteLock;
        private ILockedFileWriter? lockedFileWriter;
        /// <summary>
        /// Tracks whether Lock has been called, not whether the file was actually opened, since the
        /// flag is set whatever the factory returned.
        /// </summary>
        private bool isLocked;

        public LockedFileManager( IFileWriteLockFactory fileWriteLockFactory, string filePath)
        {
            this.fileWriteLockFactory = fileWriteLockFactory ?? throw new ArgumentNullException(nameof(fileWriteLockFactory));
            this.filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        }

        public void Lock()
        {
            if (isLocked)
                throw new InvalidOperationException("The file is already locked.");

            fileWriteLock = fileWriteLockFactory.Create(filePath);
            lockedFileWriter = fileWriteLock as ILockedFileWriter;
            isLocked = true;
        }

        public void Unlock()
        {
            if (!isLocked)
                throw new InvalidOperationException("The file is not currently locked.");

            // Disposing releases the file handle, and the references are cleared so the next Lock
            // starts from a new lock.
            fileWriteLock?.Dispose();
            fileWriteLock = null;

            lockedFileWriter = null;
            isLocked = false;
        }

        public bool IsLocked => isLocked;

        public void Overwrite(string content)
        {
            if (!isLocked)
                throw new InvalidOperationException("The file is not currently locked.");

            lockedFileWriter!.Overwrite(content);
        }

        public void Dispose()
        {
            if (isLocked)
                Unlock();
        }
    }
}
