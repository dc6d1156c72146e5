namespace QuareFen.AppCenter;

/// <summary>
/// The addresses of the images shown during install.
/// </summary>
internal interface IImageUrisProvider
{
    IReadOnlyList<Uri> GetUris();
}
