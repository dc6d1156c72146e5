using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuareFen.AppCenter
{
    /// <summary>
    /// Fetches raw image bytes from a file URI or over HTTP. One HttpClient serves all requests and
    /// is released on Dispose.
    /// </summary>
    class ImageDownloader : IImageDownloader, IDisposable
    {
        private readonly HttpClient httpClient;

        public ImageDownloader()
        {
            httpClient = new HttpClient();
        }

        public async Task<byte[]> DownloadImageDataAsync(Uri uri, CancellationToken cancellationToken)
        {
            // Check if the URI is a local file path or a remote URL
            if (uri.Scheme == "file")
            {
                // Read the file directly from the local file path
                string filePath = uri.LocalPath;
                // File URIs are read synchronously from disk. The cancellation token is not
                // checked on this path.
                return File.ReadAllBytes(filePath);
            }
            else
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, uri.AbsoluteUri))
                using (var response = await httpClient.SendAsync(request, cancellationToken))
                {
                    // A non-success status throws HttpRequestException, so the caller never
                    // receives an error body as image data.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
        }

        #region IDisposable Support

        private bool disposedValue;

        /// <summary>
        /// Calls after the first do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dispose managed state (managed objects)
                    httpClient?.Dispose();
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
