using System;
using System.IO;
using System.Text.Json.Nodes;

namespace WoWLauncher;

/// <summary>
/// settings.json is read on every access; a missing file or key gives the default.
/// </summary>
public static class AppSettings
{
    private static readonly string SettingsPath = Path.Combine(AppContext.BaseDirectory, "settings.json");

    public static bool ClientDownloaded
    {
        get => (bool?)Load()["ClientDownloaded"] ?? false;
        set
        {
            JsonObject settings = Load();
            settings["ClientDownloaded"] = value;
            File.WriteAllText(SettingsPath, settings.ToJsonString());
        }
    }

    public static string ManifestUrl => (string?)Load()["ManifestUrl"] ?? "https://cdn.launcher.example/manifest.json";

    /// <summary>
    /// Null lets RssUtility use its own default feed.
    /// </summary>
    public static string? NewsFeedUrl => (string?)Load()["NewsFeedUrl"];

    private static JsonObject Load()
    {
        return File.Exists(SettingsPath) ? JsonNode.Parse(File.ReadAllText(SettingsPath))!.AsObject() : new JsonObject();
    }
}
