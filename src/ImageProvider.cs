using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Interop;
using QuareFen.AppCenter.ViewModels;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.AppCenter.Installations;
using System.Linq;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Markup;

namespace QuareFen.AppCenter
{
    /// <summary>
    /// Downloads images once, then cycles through them on a background loop, raising ImageChanged
    /// every 7 seconds. The list always starts with an empty default entry.
    /// </summary>
    class ImageProvider : IImageProvider, IDisposable
    {
        /// <summary>
        /// 7000 ms between changes. The first image is raised as soon as downloads finish, with no
        /// wait.
        /// </summary>
        private const int imageChangeIntervalMs = 7000;
        private readonly ILogger logger;
        private readonly IImageDownloader imageDownloader;
        private readonly IImageUrisProvider imageUrisProvider;
        private List<ImageInfo> imageInfos = new List<ImageInfo>();
        private List<Task<ImageInfo>> downloadTasks;
        private readonly TaskCompletionSource<bool> imageInfosFilled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private CancellationTokenSource cancellationTokenSource;
        private CancellationTokenSource downloadCancellationTokenSource;

        private Task processingTask;

        private int _currentIndex = 0; // Current index for retrieving images
        public event EventHandler<ImageInfo> ImageChanged;


        public ImageProvider(ILogger logger, IImageDownloader imageDownloader, IImageUrisProvider imageUrisProvider)
        {
            this.logger = logger;
            this.imageDownloader = imageDownloader;
            this.imageUrisProvider = imageUrisProvider;
        }

        /// <summary>
        /// Begin the image download process.
        /// </summary>
        /// <returns></returns>
        public async Task DownloadImagesAsync()
        {
            // Single use: a second call throws, even after the first one has finished or failed.
            if (downloadTasks != null)
            {
                throw new InvalidOperationException("Image download cannot be started twice.");
            }

            downloadTasks = new List<Task<ImageInfo>>();
            downloadCancellationTokenSource = new CancellationTokenSource();
            var uris = imageUrisProvider.GetUris();
            // All downloads start at once, one task per URI.
            foreach (Uri url in uris)
            {
                downloadTasks.Add(DownloadImageAsync(url, downloadCancellationTokenSource.Token));
            }

            // Wait for all tasks to complete
            await Task.WhenAll(downloadTasks);

            // Each download turns its own failure into a null result, so WhenAll completes and
            // reading Result below does not throw.
            lock (imageInfos)
            {
                // Add the default image info as first element. It will always be loaded from the resources.
                imageInfos.Add(new ImageInfo(string.Empty, string.Empty, null));

                // Failed downloads are dropped, and the rest are sorted by file name, so the order
                // does not depend on which download finished first. Example: a.png and b.png with
                // b failing give [default, a.png].
                var downloadedImageInfos = downloadTasks.Select(t => t.Result)
                         .Where(x => x != null)
                         .OrderBy(x => x.Name);

                // Add the downloaded IDs in a well defined order.
                imageInfos.AddRange(downloadedImageInfos);
            }

            imageInfosFilled.SetResult(true);
        }

        /// <summary>
        /// Runs on the thread pool and does not throw. Cancellation and errors both give null, and
        /// errors are logged.
        /// </summary>
        private Task<ImageInfo> DownloadImageAsync(Uri uri, CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                ImageInfo result = null;

                try
                {
                    var imageData = await imageDownloader.DownloadImageDataAsync(uri, cancellationToken);
                    // For a URI ending in /img/promo1.png, the name is promo1.png and the absolute
                    // path is /img/promo1.png.
                    if (imageData != null)
                    {
                        // Create a BitmapImage from the image data.
                        var bitmapImage = CreateBitmapImage(imageData);

                        // Extract the filename from the URI.
                        var name = Path.GetFileName(uri.LocalPath);

                        // Return the image ID and the BitmapImage.
                        result = new ImageInfo(name, Url: uri.AbsolutePath, ImageSource: bitmapImage);
                    }
                }
                catch (OperationCanceledException) { }
                catch (Exception e)
                {
                    logger.LogError(e);
                }

                return result;
            });
        }


        /// <summary>
        /// Method that provides access to the list of ImageIds
        /// </summary>
        /// <returns></returns>
        public bool TryGetNextImage(out ImageInfo imageInfo)
        {
            imageInfo = null;
            var result = false;

            try
            {
                // Count is read outside the lock; the read and the index advance happen inside it.
                if (imageInfos.Count > 0)
                {
                    lock (imageInfos)
                    {
                        imageInfo = imageInfos[_currentIndex];
                        _currentIndex = (_currentIndex + 1) % imageInfos.Count; // Loop back to the beginning
                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e);
            }

            return result;
        }

        private BitmapImage CreateBitmapImage(byte[] imageData)
        {
            BitmapImage bitmapImage = null;
            // Null or empty data gives a null image.
            if (imageData != null && imageData.Length > 0)
            {
                using (var stream = new MemoryStream(imageData))
                {
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad decodes everything during EndInit, so the stream can be disposed
                    // right after. Freeze lets an image created on a pool thread be used on the UI
                    // thread.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                }
            }
            return bitmapImage;
        }

        /// <summary>
        /// Runs at most one loop at a time; a call while the loop runs does nothing. After a stop,
        /// a new token source replaces the old one.
        /// </summary>
        public void StartImageLoop()
        {
            // Only schedule a new task if we don't have any other task scheduled or processed.
            if (processingTask == null || processingTask.IsCompleted)
            {
                cancellationTokenSource = new CancellationTokenSource();
                processingTask = Task.Run(RunImageLoopAsync);
            }
        }


        /// <summary>
        /// Blocks until the loop ends. Cancellation also ends the current delay at once. Exceptions
        /// from the loop are swallowed.
        /// </summary>
        public void StopImageLoop()
        {
            cancellationTokenSource?.Cancel();
            if (processingTask != null)
            {
                try
                {
                    processingTask.Wait();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// ImageChanged is raised on a pool thread, not the UI thread.
        /// </summary>
        private async Task RunImageLoopAsync()
        {
            try
            {
                await WaitForImageDownloads();

                // Cancelling throws out of the Delay below, which is caught, so the loop exits
                // without waiting out the interval.
                while (!cancellationTokenSource.IsCancellationRequested)
                {
                    if (TryGetNextImage(out var nextImageInfo))
                    {
                        ImageChanged?.Invoke(this, nextImageInfo);
                    }

                    // Wait
                    await Task.Delay(imageChangeIntervalMs, cancellationTokenSource.Token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                logger.LogError(e);
            }
        }

        /// <summary>
        /// Waits until DownloadImagesAsync has put the downloaded images in the list, or the loop is
        /// stopped. Errors are only logged. If downloads never started, WhenAll throws on the null
        /// list, and the loop then finds no entries.
        /// </summary>
        private async Task WaitForImageDownloads()
        {
            try
            {
                await Task.WhenAll(downloadTasks);
                await Task.WhenAny(imageInfosFilled.Task, Task.Delay(Timeout.Infinite, cancellationTokenSource.Token));

            }
            catch (Exception e)
            {
                logger.LogError(e);
            }
        }


        #region IDisposable Support

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dispose managed state (managed objects)
                    StopImageLoop();
                    // The loop is stopped first, so it never uses a disposed token source.
                    downloadCancellationTokenSource?.Dispose();
                    cancellationTokenSource?.Dispose();
                }

                disposedValue = true;
            }
        }


        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
