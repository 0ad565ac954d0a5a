/*
 * Checks ValidateAsync against a local S3-compatible endpoint. A correct bucket and key pass,
 * while a missing bucket or an unknown access key each surface as an AmazonS3Exception with the
 * matching error code.
 */
using System.Threading.Tasks;
using Amazon.S3;
using rootcap.Models;
using rootcap.Services;
using Xunit;

namespace rootcap.Tests;

/// <summary>
/// Runs against the R2 stand-in (s3rver) that ./test.sh starts on 127.0.0.1:4568 with the bucket rootcap-test.
/// </summary>
public class R2UploadServiceTests
{
    /// <summary>
    /// Only the bucket and the access key vary, with the endpoint and secret fixed, so each failing
    /// case changes exactly one input.
    /// </summary>
    private static R2UploadService Service(string bucketName, string accessKey) => new(new AppSettings
    {
        R2Endpoint = "http://127.0.0.1:4568",
        R2BucketName = bucketName,
        R2AccessKey = accessKey,
        R2SecretKey = "S3RVER"
    });

    [Fact]
    public async Task ValidateAsyncAcceptsOnlyAnExistingBucketWithAKnownKey()
    {
        using (var service = Service("rootcap-test", "S3RVER"))
            await service.ValidateAsync();

        using (var service = Service("no-such-bucket", "S3RVER"))
            Assert.Equal("NoSuchBucket", (await Assert.ThrowsAnyAsync<AmazonS3Exception>(service.ValidateAsync)).ErrorCode);

        using (var service = Service("rootcap-test", "UNKNOWN"))
            Assert.Equal("InvalidAccessKeyId", (await Assert.ThrowsAnyAsync<AmazonS3Exception>(service.ValidateAsync)).ErrorCode);
    }
}
