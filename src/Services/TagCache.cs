/*
 * Persists per-file tag metadata as JSON in the user's application-data folder, keyed by path with
 * case-insensitive lookups. Load reads the file and rebuilds the dictionary. Save serializes the
 * whole cache to a temporary file and moves it over the old one under a shared lock.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;

namespace BlueMusic.Services;

/// <summary>
/// On-disk metadata cache keyed by full path, so startup doesn't have to re-read
/// tags from every file. Entries are validated against file size + last-write time
/// so re-encoded/retagged files are re-read automatically.
///
/// Stored at %APPDATA%\BlueMusic\tagcache.json.
/// </summary>
public class TagCache
{
    public class TagEntry
    {
        public long Size { get; set; }
        /// <summary>
        /// Last-write time in UTC ticks; together with Size it decides whether a cached entry still
        /// matches the file.
        /// </summary>
        public long Mtime { get; set; }
        public string Title { get; set; } = "";
        public string Artist { get; set; } = "";
        public string Album { get; set; } = "";
        public string AlbumArtist { get; set; } = "";
        public int TrackNumber { get; set; }
        public double DurationSeconds { get; set; }
    }

    public ConcurrentDictionary<string, TagEntry> Entries { get; set; } = new(StringComparer.OrdinalIgnoreCase);

    public static string CachePath
    {
        get
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BlueMusic");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "tagcache.json");
        }
    }

    private static readonly JsonSerializerOptions JsonOpts = new() { WriteIndented = false };
    private static readonly object SaveGate = new();

    public static TagCache Load()
    {
        // Any failure, such as a corrupt or unreadable file, yields an empty cache instead of an
        // exception.
        try
        {
            if (!File.Exists(CachePath)) return new TagCache();
            var cache = JsonSerializer.Deserialize<TagCache>(File.ReadAllText(CachePath)) ?? new TagCache();
            // Entries are copied into a dictionary with a case-insensitive comparer, so lookups
            // behave like those of a fresh cache. Keys that differ only by case collapse, and the
            // last one wins.
            var fixedDict = new ConcurrentDictionary<string, TagEntry>(StringComparer.OrdinalIgnoreCase);
            foreach (var kv in cache.Entries) fixedDict[kv.Key] = kv.Value;
            cache.Entries = fixedDict;
            return cache;
        }
        catch { return new TagCache(); }
    }

    public void Save()
    {
        try
        {
            lock (SaveGate)
            {
                var json = JsonSerializer.Serialize(this, JsonOpts);
                var path = CachePath;
                // Writing to a side file and then moving it into place keeps a half-written cache
                // from replacing the old one; any error is swallowed.
                var tmp = path + ".tmp";
                File.WriteAllText(tmp, json);
                File.Move(tmp, path, overwrite: true);
            }
        }
        catch { }
    }
}
