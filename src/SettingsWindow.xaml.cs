/*
 * Loads the app settings, shows four boolean options as checkboxes, and saves each toggle straight
 * back through the settings service. When the window loads or is refreshed, it shows the upload
 * mode and checks the connection. A Gold key is validated with a bearer-authenticated GET request.
 * Otherwise an R2 service is validated, reusing the injected one when it is an R2UploadService.
 * Reset clears the stored credentials, saves, and then reruns the mode display and validation.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using rootcap.Services;

namespace rootcap.Views;

public partial class SettingsWindow : Window
{
    private readonly SettingsService _settingsService;
    private readonly IUploadService? _uploadService;
    /// <summary>
    /// Every toggle handler changes this one instance and saves it whole, so each Save writes all
    /// current fields, not only the one just toggled. Refresh replaces it with a freshly loaded
    /// copy.
    /// </summary>
    private Models.AppSettings _settings;

    public SettingsWindow(SettingsService settingsService, IUploadService? uploadService = null)
    {
        InitializeComponent();
        _settingsService = settingsService;
        _uploadService = uploadService;
        _settings = settingsService.Load();

        ChkStartup.IsChecked = _settings.RunAtStartup;
        ChkNotifications.IsChecked = _settings.ShowUploadNotifications;
        ChkSendToTerminal.IsChecked = _settings.SendToTerminal;
        ChkClipboard.IsChecked = _settings.CaptureToClipboard;

        UpdateModeDisplay();

        // Validation starts on Loaded rather than in the constructor. ValidateConnectionAsync
        // catches its own errors, so this async lambda does not throw.
        Loaded += async (_, _) => await ValidateConnectionAsync();
    }

    /// <summary>
    /// Callers cannot await this async void method. The catch keeps a failed Load or validation
    /// from escaping as an unhandled exception and shows a red status instead.
    /// </summary>
    public async void Refresh()
    {
        try
        {
            _settings = _settingsService.Load();
            ChkStartup.IsChecked = _settings.RunAtStartup;
            ChkNotifications.IsChecked = _settings.ShowUploadNotifications;
            ChkSendToTerminal.IsChecked = _settings.SendToTerminal;
            ChkClipboard.IsChecked = _settings.CaptureToClipboard;
            UpdateModeDisplay();
            await ValidateConnectionAsync();
        }
        catch (Exception)
        {
            SetStatus("Refresh failed", System.Windows.Media.Brushes.Red);
        }
    }

    private void UpdateModeDisplay()
    {
        // Gold wins when both are configured, matching the branch order in
        // ValidateConnectionAsync.
        if (_settings.IsGoldConfigured)
        {
            TxtMode.Text = "Gold";
        }
        else if (_settings.IsR2Configured)
        {
            TxtMode.Text = "Free (R2)";
        }
        else
        {
            TxtMode.Text = "Not configured";
        }
    }

    private async Task ValidateConnectionAsync()
    {
        if (!_settings.IsConfigured)
        {
            // With nothing configured, no network call is made.
            SetStatus("No configuration received", System.Windows.Media.Brushes.Gray);
            return;
        }

        SetStatus("Validating...", System.Windows.Media.Brushes.Gray);

        try
        {
            if (_settings.IsGoldConfigured)
            {
                using var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "https://capture-service.example/api/auth/validate");
                request.Headers.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settings.GoldKey);
                var response = await GoldUploadService.SharedClient.SendAsync(request);
                // A non-success status code is turned into an exception, so it reaches the same
                // catch as network errors.
                if (!response.IsSuccessStatusCode)
                    throw new Exception("Gold key validation failed");
            }
            else
            {
                // The injected service is reused only when it is R2. Otherwise a temporary service
                // is built from the current settings and disposed after validating.
                var r2 = _uploadService as R2UploadService;
                if (r2 != null)
                {
                    await r2.ValidateAsync();
                }
                else
                {
                    using var service = new R2UploadService(_settings);
                    await service.ValidateAsync();
                }
            }

            SetStatus("Connected", System.Windows.Media.Brushes.Green);
        }
        catch
        {
            // Every failure ends in the same red status, and the exception details are discarded.
            SetStatus("Connection failed", System.Windows.Media.Brushes.Red);
        }
    }

    private void SetStatus(string text, System.Windows.Media.Brush color)
    {
        TxtStatus.Text = text;
        TxtStatus.Foreground = color;
    }

    private void OnStartupToggled(object sender, RoutedEventArgs e)
    {
        // IsChecked is a nullable bool, so an indeterminate null state is stored as false.
        _settings.RunAtStartup = ChkStartup.IsChecked == true;
        _settingsService.Save(_settings);

        // The flag is saved before the startup registration changes, so an exception from Enable
        // or Disable leaves the saved value already updated.
        if (_settings.RunAtStartup)
            StartupService.Enable();
        else
            StartupService.Disable();
    }

    private void OnNotificationsToggled(object sender, RoutedEventArgs e)
    {
        _settings.ShowUploadNotifications = ChkNotifications.IsChecked == true;
        _settingsService.Save(_settings);
    }

    private void OnSendToTerminalToggled(object sender, RoutedEventArgs e)
    {
        _settings.SendToTerminal = ChkSendToTerminal.IsChecked == true;
        _settingsService.Save(_settings);
    }

    private void OnClipboardToggled(object sender, RoutedEventArgs e)
    {
        _settings.CaptureToClipboard = ChkClipboard.IsChecked == true;
        _settingsService.Save(_settings);
    }

    private void OnOpenWebSettings(object sender, RoutedEventArgs e)
    {
        // UseShellExecute lets the shell open the URL in the default browser instead of treating
        // it as an executable path.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://capture-service.example/settings") { UseShellExecute = true });
    }

    private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
            Close();
    }

    private async void OnResetConfig(object sender, RoutedEventArgs e)
    {
        var result = MessageBox.Show(
            "This will delete your upload configuration. You'll need to configure the app again from capture-service.example/settings.\n\nContinue?",
            "Reset Configuration",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        if (result != MessageBoxResult.Yes)
            return;

        // Only the credential fields are emptied; the four checkbox options are kept as they are.
        _settings.GoldKey = "";
        _settings.R2Endpoint = "";
        _settings.R2BucketName = "";
        _settings.R2AccessKey = "";
        _settings.R2SecretKey = "";
        _settings.CustomDomain = "";
        _settingsService.Save(_settings);

        UpdateModeDisplay();
        await ValidateConnectionAsync();
    }
}
