using System;
using Microsoft.Win32;

namespace rootcap.Services;

/// <summary>
/// Adds or removes rootcap in the current user's Windows Run key.
/// </summary>
public static class StartupService
{
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string ValueName = "rootcap";

    public static void Enable()
    {
        using var key = Registry.CurrentUser.CreateSubKey(RunKey);
        // Quoted so a path with spaces runs as one command.
        key.SetValue(ValueName, $"\"{Environment.ProcessPath}\"");
    }

    public static void Disable()
    {
        using var key = Registry.CurrentUser.OpenSubKey(RunKey, writable: true);
        // A missing key or value is ignored, so disabling twice works.
        key?.DeleteValue(ValueName, throwOnMissingValue: false);
    }
}
