using QuareFen.Wpf.Windows.FrameworkFork;
using System;
using System.Drawing;

namespace QuareFen.AppCenter
{
    /// <summary>
    /// Reads only the first icon (index 0) of a file. Returns null when the file has no icon or the
    /// requested size is missing.
    /// </summary>
    public class IconHelper
    {
        /// <summary>
        /// Extracts the icon of the specified file.
        /// </summary>
        /// <param name="path">The path to the file that contains the icon.</param>
        /// <param name="largeIcon">true to extract the large (32x32) icon; otherwise, the small (16x16) icon is extracted.</param>
        /// <returns>An System.Drawing.Icon representing the icon of the specified file.</returns>
        public static Icon ExtractIcon(string path, bool largeIcon)
        {
            var smallIconHandles = new IntPtr[1];
            var largeIconHandles = new IntPtr[1];

            const int index = 0;
            try
            {
                var extraction = NativeMethods.ExtractIconEx(path, index, largeIconHandles, smallIconHandles, 1);
                if (extraction > 0)
                {
                    // ExtractIconEx fills the third argument with large icons and the fourth with
                    // small ones.
                    var handle = largeIcon ? largeIconHandles[0] : smallIconHandles[0];
                    if (handle != IntPtr.Zero)
                    {
                        // Clone gives the result its own copy, so it stays valid after the finally
                        // block destroys the native handle.
                        return (Icon)Icon.FromHandle(handle).Clone();
                    }
                }


                return null;
            }
            finally
            {
                // Releases the handles of both sizes on every path, including when an exception is
                // thrown.
                foreach (var handle in smallIconHandles)
                {
                    if (handle != IntPtr.Zero)
                    {
                        NativeMethods.DestroyIcon(handle);
                    }
                }

                foreach (var handle in largeIconHandles)
                {
                    if (handle != IntPtr.Zero)
                    {
                        NativeMethods.DestroyIcon(handle);
                    }
                }
            }
        }
    }
}
