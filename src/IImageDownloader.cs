namespace QuareFen.AppCenter;

/// <summary>
/// Downloads the data of an image.
/// </summary>
internal interface IImageDownloader
{
    Task<byte[]> DownloadImageDataAsync(Uri uri, CancellationToken cancellationToken);
}
