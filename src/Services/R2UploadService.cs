using System;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using rootcap.Models;

namespace rootcap.Services;

/// <summary>
/// Uploads to the user's own Cloudflare R2 bucket over the S3 API.
/// </summary>
public class R2UploadService : IUploadService, IDisposable
{
    private readonly AmazonS3Client _client;
    private readonly string _bucketName;

    public R2UploadService(AppSettings settings)
    {
        _bucketName = settings.R2BucketName;
        // Path-style addressing puts the bucket in the URL path, not the host name; requests are
        // signed for region "auto".
        _client = new AmazonS3Client(settings.R2AccessKey, settings.R2SecretKey, new AmazonS3Config
        {
            ServiceURL = settings.R2Endpoint,
            ForcePathStyle = true,
            AuthenticationRegion = "auto"
        });
    }

    /// <summary>
    /// Lists at most one object of the bucket; throws when the bucket or the keys are not accepted.
    /// </summary>
    public async Task ValidateAsync()
    {
        // MaxKeys 1 keeps the check to one short listing.
        await _client.ListObjectsV2Async(new ListObjectsV2Request { BucketName = _bucketName, MaxKeys = 1 });
    }

    /// <summary>
    /// The service cannot upload after this.
    /// </summary>
    public void Dispose() => _client.Dispose();
}
