namespace QuareFen.AppCenter;

/// <summary>
/// Downloads the images shown during install and cycles through them, raising ImageChanged for
/// each one shown.
/// </summary>
internal interface IImageProvider : IDisposable
{
    event EventHandler<ImageInfo> ImageChanged;

    Task DownloadImagesAsync();

    void StartImageLoop();

    void StopImageLoop();
}
