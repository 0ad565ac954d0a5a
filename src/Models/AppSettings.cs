/*
 * Holds the user's options and upload credentials, and works out which upload modes are usable
 * from which strings are non-empty. The app counts as configured when the Gold key or all four R2
 * values are set.
 */
namespace rootcap.Models;

public class AppSettings
{
    public bool RunAtStartup { get; set; }
    public bool ShowUploadNotifications { get; set; }
    public bool SendToTerminal { get; set; }
    public bool CaptureToClipboard { get; set; }

    public string GoldKey { get; set; } = "";
    public string R2Endpoint { get; set; } = "";
    public string R2BucketName { get; set; } = "";
    public string R2AccessKey { get; set; } = "";
    public string R2SecretKey { get; set; } = "";
    public string CustomDomain { get; set; } = "";

    public bool IsGoldConfigured => !string.IsNullOrEmpty(GoldKey);

    // CustomDomain is optional
    public bool IsR2Configured =>
        !string.IsNullOrEmpty(R2Endpoint) &&
        !string.IsNullOrEmpty(R2BucketName) &&
        !string.IsNullOrEmpty(R2AccessKey) &&
        !string.IsNullOrEmpty(R2SecretKey);

    /// <summary>
    /// This is also true when both modes are configured at once.
    /// </summary>
    public bool IsConfigured => IsGoldConfigured || IsR2Configured;
}
