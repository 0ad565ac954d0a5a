namespace rootcap.Services;

/// <summary>
/// An upload destination: the capture service (Gold) or the user's own R2 bucket.
/// </summary>
public interface IUploadService
{
}
