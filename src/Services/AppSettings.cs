using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using BlueMusic.ViewModels;

namespace BlueMusic.Services;

/// <summary>
/// The user's settings, kept as JSON at %APPDATA%\BlueMusic\settings.json so the library, likes,
/// recent plays and player state survive a restart.
/// </summary>
public class AppSettings
{
    public string Language { get; set; } = "en";
    /// <summary>A ThemeOption name; an unknown one falls back to the first theme.</summary>
    public string Theme { get; set; } = "blue";
    /// <summary>The library's track paths, so startup doesn't have to scan again.</summary>
    public List<string> LibraryPaths { get; set; } = new();
    public List<string> Liked { get; set; } = new();
    /// <summary>Most recent first, as MainViewModel.RecentPaths hands it over.</summary>
    public List<string> Recent { get; set; } = new();
    public float Volume { get; set; } = 0.7f;
    public bool Shuffle { get; set; }
    public RepeatMode Repeat { get; set; }

    /// <summary>
    /// Creates the folder on every read, as TagCache does, so writing never fails for lack of it.
    /// </summary>
    internal static string DataPath(string fileName)
    {
        var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BlueMusic");
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, fileName);
    }

    public static string SettingsPath => DataPath("settings.json");

    /// <summary>A missing or unreadable file gives the defaults, so a bad file never stops startup.</summary>
    public static AppSettings Load()
    {
        try
        {
            if (!File.Exists(SettingsPath)) return new AppSettings();
            return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(SettingsPath)) ?? new AppSettings();
        }
        catch { return new AppSettings(); }
    }

    /// <summary>
    /// Writes a temp file and moves it over the real one, so a crash mid-write keeps the old settings.
    /// </summary>
    public void Save()
    {
        try
        {
            var path = SettingsPath;
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(this));
            File.Move(tmp, path, overwrite: true);
        }
        catch { }
    }
}
