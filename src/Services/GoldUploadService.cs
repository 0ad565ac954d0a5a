using System.Net.Http;

namespace rootcap.Services;

/// <summary>
/// Uploads through the capture service with a Gold key.
/// </summary>
public class GoldUploadService : IUploadService
{
    /// <summary>
    /// One client for every request to the capture service.
    /// </summary>
    public static HttpClient SharedClient { get; } = new();
}
