/*
 * Checks the files the app saves and a few small rules: the tag cache and settings round-trips
 * through disk, crash log appending, format detection by extension, and Track's fallbacks and time
 * formatting. Before each test, the constructor points XDG_CONFIG_HOME at a new temp folder, so
 * each test starts with no saved files. Environment variables are process-wide, so this depends on
 * the assembly-level switch that runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BlueMusic.Models;
using BlueMusic.Services;
using BlueMusic.ViewModels;
using Xunit;

namespace BlueMusic.Tests;

/// <summary>
/// The files kept under %APPDATA%\BlueMusic, and the rules the library rests on. On Linux that
/// folder comes from XDG_CONFIG_HOME, pointed here at a new temp folder for each test.
/// </summary>
public class ServiceTests
{
    public ServiceTests()
        => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);

    [Fact]
    public void TagCacheIsSavedAndLoadedWithPathsIgnoringCase()
    {
        var cache = new TagCache();
        // The key is stored in one case and read back in capitals, so the reloaded dictionary must
        // compare paths ignoring case.
        cache.Entries["/Music/a.mp3"] = new TagCache.TagEntry { Size = 10, Mtime = 20, Title = "A", DurationSeconds = 61 };
        cache.Save();

        var loaded = TagCache.Load();
        Assert.True(loaded.Entries.TryGetValue("/MUSIC/A.MP3", out var entry));
        Assert.Equal((10L, 20L, "A", 61.0), (entry!.Size, entry.Mtime, entry.Title, entry.DurationSeconds));

        // An unreadable cache file gives an empty cache instead of an exception.
        File.WriteAllText(TagCache.CachePath, "{ not json");
        Assert.Empty(TagCache.Load().Entries);
    }

    [Fact]
    public void AppSettingsAreSavedAndLoadedAndACorruptFileGivesDefaults()
    {
        // With no file yet, the volume defaults to 0.7.
        Assert.Equal(0.7f, AppSettings.Load().Volume);
        var settings = new AppSettings
        {
            Language = "de", Theme = "dark", Volume = 0.25f, Shuffle = true, Repeat = RepeatMode.One,
            LibraryPaths = { "/m/a.mp3", "/m/b.mp3" }, Liked = { "/m/b.mp3" }, Recent = { "/m/a.mp3" }
        };
        settings.Save();

        var loaded = AppSettings.Load();
        Assert.Equal(("de", "dark", 0.25f, true, RepeatMode.One), (loaded.Language, loaded.Theme, loaded.Volume, loaded.Shuffle, loaded.Repeat));
        Assert.Equal(settings.LibraryPaths, loaded.LibraryPaths);
        Assert.Equal(settings.Liked, loaded.Liked);
        Assert.Equal(settings.Recent, loaded.Recent);

        // Content that is not valid JSON gives default settings, including English.
        File.WriteAllText(AppSettings.SettingsPath, "[1,");
        Assert.Equal("en", AppSettings.Load().Language);
    }

    [Fact]
    public void CrashLogAppendsEachEntryWithItsSource()
    {
        CrashLog.Write("UI", new InvalidOperationException("boom"));
        // A null exception is allowed and is written as placeholder text. Both entries stay in the
        // file, so each write appends.
        CrashLog.Write("AppDomain", null);

        var log = File.ReadAllText(CrashLog.LogPath);
        Assert.Contains("UI: System.InvalidOperationException: boom", log);
        Assert.Contains("AppDomain: (no exception object)", log);
    }

    [Fact]
    public void SupportedFormatsGoByExtensionIgnoringCase()
    {
        Assert.True(SupportedFormats.IsSupported("/m/Song.FLAC"));
        Assert.False(SupportedFormats.IsSupported("/m/cover.jpg"));
        // "mp3" without a dot is part of the file name, not an extension.
        Assert.False(SupportedFormats.IsSupported("/m/mp3"));
    }

    [Fact]
    public void TrackFallsBackToFileNameAndAlbumArtistAndFormatsTime()
    {
        // The title comes from the file name without its extension, and an empty Title still uses
        // it.
        var track = new Track("/m/01 Intro.mp3");
        Assert.Equal("01 Intro", track.DisplayTitle);
        track.Title = "";
        Assert.Equal("01 Intro", track.DisplayTitle);

        Assert.Equal("", track.GroupKey);
        track.Artist = "Guest";
        Assert.Equal("Guest", track.GroupKey);
        var raised = new List<string?>();
        track.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
        // Setting AlbumArtist takes over GroupKey from Artist and raises a GroupKey change.
        track.AlbumArtist = "Band";
        Assert.Equal("Band", track.GroupKey);
        Assert.Contains(nameof(Track.GroupKey), raised);

        // Under an hour, minutes have no padding and seconds always have two digits. Hours do not
        // wrap at 24, so 25 hours gives "25:00:00".
        Assert.Equal("0:05", Track.FormatTime(TimeSpan.FromSeconds(5)));
        Assert.Equal("59:59", Track.FormatTime(TimeSpan.FromSeconds(3599)));
        Assert.Equal("25:00:00", Track.FormatTime(TimeSpan.FromHours(25)));
    }
}
