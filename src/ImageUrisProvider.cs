/*
 * Builds the absolute screenshot image URIs for the installed product. A base URL chosen by the
 * environment's build type is joined with a fixed list of relative paths, and that list is picked
 * by the first product in the install configuration data. GetUris calls GetBaseUrl, then
 * GetRelativeUris, then TryBuildImageUri for each path, and keeps only the paths that give a valid
 * absolute URI. A path that fails is logged and sent to telemetry instead of thrown, while an
 * unknown build type or product throws NotSupportedException out of GetUris.
 */
using QuareFen.AppCenter.Configuration;
using BuildType = QuareFen.Constants.Environment.BuildType;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Telemetry;

namespace QuareFen.AppCenter;

internal class ImageUrisProvider : IImageUrisProvider
{
    private readonly ILogger logger;
    private readonly ITelemetry telemetry;
    private readonly IEnvironmentContext environmentContext;
    private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;

    /// <summary>
    /// Each product has four paths relative to the base URL; their order sets the order of the
    /// returned URIs.
    /// </summary>
    private readonly IReadOnlyList<string> mobiOfficeRelativeUris =
    [
        "202503/mobioffice_screen1.png",
        "202503/mobioffice_screen2.png",
        "202503/mobioffice_screen3.png",
        "202503/mobioffice_screen4.png"
    ];
    
    private readonly IReadOnlyList<string> mobiPdfRelativeUris =
    [
        "202503/mobipdf_screen1.png",
        "202503/mobipdf_screen2.png",
        "202503/mobipdf_screen3.png",
        "202503/mobipdf_screen4.png"
    ];
    
    private readonly IReadOnlyList<string> mobiDriveRelativeUris =
    [
        "202503/mobidrive_screen1.png",
        "202503/mobidrive_screen2.png",
        "202503/mobidrive_screen3.png",
        "202503/mobidrive_screen4.png"
    ];

    public ImageUrisProvider(
        ILogger logger,
        ITelemetry telemetry,
        IEnvironmentContext environmentContext,
        IInstallConfigurationDataProvider installConfigurationDataProvider)
    {
        this.logger = logger;
        this.telemetry = telemetry;
        this.environmentContext = environmentContext;
        this.installConfigurationDataProvider = installConfigurationDataProvider;
    }
    
    /// <summary>
    /// Returns an empty list when the configuration lists no products. Because the base URL is
    /// resolved first, an unsupported build type throws before the product is checked.
    /// </summary>
    public IReadOnlyList<Uri> GetUris()
    {
        var uris = new List<Uri>();
        var baseUrl = GetBaseUrl();
        var relativeUris = GetRelativeUris();
        foreach (var relativeUri in relativeUris)
        {
            if (TryBuildImageUri(baseUrl, relativeUri, out var uri))
            {
                uris.Add(uri);
            }
        }
        
        return uris;
    }

    private string GetBaseUrl()
    {
        // Several non-production build types share one base URL; a build type with no case throws
        // NotSupportedException.
        return environmentContext.BuildType switch
        {
            BuildType.Production => "https://cfg.vendor.example/_data/banners/",
            BuildType.Test => "https://storage.googleapis.com/example-apps-bucket-test/_data/banners/",
            BuildType.Experimental => "https://storage.googleapis.com/example-apps-bucket-exp/_data/banners/",
            BuildType.Night => "https://storage.googleapis.com/example-apps-bucket-exp/_data/banners/",
            BuildType.Development => "https://storage.googleapis.com/example-apps-bucket-exp/_data/banners/",
            _ => throw new NotSupportedException($"BuildType {environmentContext.BuildType} is not supported")
        };
    }

    /// <summary>
    /// Returns true and a non-null uri only on success; on any failure uri stays null and the error
    /// is reported, not rethrown.
    /// </summary>
    private bool TryBuildImageUri(string baseUrl, string relativePath, out Uri? uri)
    {
        var result = false;
        uri = null;
        try
        {
            // Trimming both sides leaves exactly one slash at the join: a base ending in
            // "banners/" with "a/x.png" or "/a/x.png" both give "banners/a/x.png".
            var trimmedBaseUrl = baseUrl.TrimEnd('/');
            var trimmedRelativePath = relativePath.TrimStart('/');
            var url = $"{trimmedBaseUrl}/{trimmedRelativePath}";
            // Uri.TryCreate returns false instead of throwing on a malformed string, so this
            // branch handles bad text; the catch covers exceptions from the rest of the block,
            // such as a null base or path.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                result = true;
            }
            else
            {
                logger.LogError($"The URL '{url}' is not a valid URI.");
                telemetry.SendMessage($"The URL '{url}' is not a valid URI.", SeverityLevel.Warning);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
            telemetry.SendException(ex);
        }
        
        return result;
    }

    private IReadOnlyList<string> GetRelativeUris()
    {
        // Starts empty so that a configuration with no products yields no URIs instead of an
        // error.
        IReadOnlyList<string> uris = new List<string>();
        
        var installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();
        
        // Only the first product decides the images, and any further products are ignored. The
        // string match is case-sensitive, so "MobiPDF" would throw.
        var products = installConfigurationData.Products.ToList();
        if(products.Count > 0)
        {
            var firstProduct = products[0];
            uris = firstProduct switch
            {
                "mobioffice" => mobiOfficeRelativeUris,
                "mobipdf" => mobiPdfRelativeUris,
                "mobidrive" => mobiDriveRelativeUris,
                _ => throw new NotSupportedException($"Product '{firstProduct}' is not supported."),
            };
        }
        
        return uris;
    }
}
