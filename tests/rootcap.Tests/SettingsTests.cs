/*
 * Checks that settings survive a save and load, that loading falls back to defaults or throws on
 * bad JSON, and how the configured flags follow the strings. Each file-based test switches to a
 * fresh temporary config folder first. It builds its SettingsService only afterwards, because the
 * service fixes its path when it is constructed.
 */
using System;
using System.IO;
using System.Text.Json;
using rootcap.Models;
using rootcap.Services;
using Xunit;

namespace rootcap.Tests;

public class SettingsTests
{
    // ApplicationData follows XDG_CONFIG_HOME on Linux, once the folder exists
    private static string UseFreshConfigFolder()
    {
        // A new folder per call keeps one test's settings.json from showing up in another.
        var folder = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        return folder;
    }

    [Fact]
    public void WhatOneServiceSavesANewOneLoads()
    {
        UseFreshConfigFolder();
        new SettingsService().Save(new AppSettings
        {
            RunAtStartup = true,
            ShowUploadNotifications = true,
            SendToTerminal = true,
            CaptureToClipboard = true,
            GoldKey = "gold",
            R2Endpoint = "https://r2.example",
            R2BucketName = "bucket",
            R2AccessKey = "access",
            R2SecretKey = "secret",
            CustomDomain = "cdn.example"
        });

        // A second instance must read the file from disk, so the values cannot come from the
        // saving object.
        var loaded = new SettingsService().Load();

        Assert.True(loaded.RunAtStartup && loaded.ShowUploadNotifications && loaded.SendToTerminal && loaded.CaptureToClipboard);
        Assert.Equal(
            ("gold", "https://r2.example", "bucket", "access", "secret", "cdn.example"),
            (loaded.GoldKey, loaded.R2Endpoint, loaded.R2BucketName, loaded.R2AccessKey, loaded.R2SecretKey, loaded.CustomDomain));
    }

    [Fact]
    public void LoadGivesDefaultsInAFreshFolderAndThrowsForABrokenFile()
    {
        var folder = UseFreshConfigFolder();

        // No file exists in the new folder, so Load takes the early default branch.
        var defaults = new SettingsService().Load();
        Assert.False(defaults.RunAtStartup || defaults.ShowUploadNotifications || defaults.SendToTerminal || defaults.CaptureToClipboard);
        Assert.False(defaults.IsConfigured);

        // SettingsWindow.Refresh shows "Refresh failed" when Load throws
        Directory.CreateDirectory(Path.Combine(folder, "rootcap"));
        File.WriteAllText(Path.Combine(folder, "rootcap", "settings.json"), "{ not json");
        // ThrowsAny also accepts types derived from JsonException.
        Assert.ThrowsAny<JsonException>(() => new SettingsService().Load());
    }

    [Fact]
    public void ModeRules()
    {
        // Three of the four R2 values are set, so R2 is not yet configured. With no Gold key, the
        // app is not configured either.
        var settings = new AppSettings { R2Endpoint = "https://r2.example", R2BucketName = "bucket", R2AccessKey = "access" };
        Assert.False(settings.IsR2Configured);
        Assert.False(settings.IsConfigured);

        settings.R2SecretKey = "secret";
        Assert.True(settings.IsR2Configured);
        Assert.False(settings.IsGoldConfigured);
        Assert.True(settings.IsConfigured);

        settings.GoldKey = "gold";
        // Gold and R2 can both be configured at the same time.
        Assert.True(settings.IsGoldConfigured);

        // What Reset configuration clears
        settings.GoldKey = "";
        settings.R2Endpoint = "";
        settings.R2BucketName = "";
        settings.R2AccessKey = "";
        settings.R2SecretKey = "";
        settings.CustomDomain = "";
        // CustomDomain plays no part in any of the flags, so clearing the other five is what turns
        // them all off.
        Assert.False(settings.IsGoldConfigured || settings.IsR2Configured || settings.IsConfigured);
    }
}
