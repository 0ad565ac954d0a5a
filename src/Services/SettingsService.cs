/*
 * Round-trips AppSettings through one JSON file. Load returns defaults when the file is missing or
 * holds a JSON null, and lets malformed JSON throw.
 */
using System;
using System.IO;
using System.Text.Json;
using rootcap.Models;

namespace rootcap.Services;

/// <summary>
/// Stores <see cref="AppSettings"/> as JSON in %APPDATA%\rootcap\settings.json.
/// </summary>
public class SettingsService
{
    private readonly string _path = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "rootcap", "settings.json");

    public AppSettings Load()
    {
        if (!File.Exists(_path))
            return new AppSettings();

        return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(_path)) ?? new AppSettings();
    }

    public void Save(AppSettings settings)
    {
        // The folder may not exist before the first save, and WriteAllText does not create it.
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        File.WriteAllText(_path, JsonSerializer.Serialize(settings));
    }
}
