/*
 * Immutable record pairing an image's name and URL with its WPF ImageSource.
 */
using System.Windows.Media;

namespace QuareFen.AppCenter;

public record ImageInfo(string Name, string Url, ImageSource ImageSource);
