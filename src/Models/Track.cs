using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BlueMusic.Models;

/// <summary>
/// One library entry. It raises PropertyChanged for every settable property, and for the derived
/// ones with what they derive from, so the song list, grouping and search follow tag updates.
/// </summary>
public class Track : INotifyPropertyChanged
{
    public string Path { get; }

    /// <summary>
    /// The title starts as the file name, which stays when the tags can't be read.
    /// </summary>
    public Track(string path)
    {
        Path = path;
        _title = FileName;
    }

    private string FileName => System.IO.Path.GetFileNameWithoutExtension(Path);

    private string? _title;
    public string? Title
    {
        get => _title;
        set { if (Set(ref _title, value)) { Notify(nameof(DisplayTitle)); Notify(nameof(SearchIndex)); } }
    }

    private string? _artist;
    public string? Artist
    {
        get => _artist;
        set { if (Set(ref _artist, value)) NotifyKeys(); }
    }

    private string? _album;
    public string? Album
    {
        get => _album;
        set { if (Set(ref _album, value)) NotifyKeys(); }
    }

    private string? _albumArtist;
    public string? AlbumArtist
    {
        get => _albumArtist;
        set { if (Set(ref _albumArtist, value)) NotifyKeys(); }
    }

    private int _trackNumber;
    public int TrackNumber { get => _trackNumber; set => Set(ref _trackNumber, value); }

    private TimeSpan? _duration;
    public TimeSpan? Duration
    {
        get => _duration;
        set { if (Set(ref _duration, value)) Notify(nameof(DurationText)); }
    }

    private bool _isMissing;
    public bool IsMissing { get => _isMissing; set => Set(ref _isMissing, value); }

    private bool _isCurrent;
    public bool IsCurrent { get => _isCurrent; set => Set(ref _isCurrent, value); }

    private bool _isLiked;
    public bool IsLiked { get => _isLiked; set => Set(ref _isLiked, value); }

    private int _ordinal;
    /// <summary>1-based place in the shown list, set by ApplyFilter.</summary>
    public int Ordinal { get => _ordinal; set => Set(ref _ordinal, value); }

    /// <summary>TagReader writes "" for an untagged file, so a blank title falls back to the file name.</summary>
    public string DisplayTitle => string.IsNullOrWhiteSpace(_title) ? FileName : _title;

    /// <summary>The artist key for artist grouping, sorting and artist cards.</summary>
    public string GroupKey => !string.IsNullOrWhiteSpace(_albumArtist) ? _albumArtist
        : !string.IsNullOrWhiteSpace(_artist) ? _artist : "";

    /// <summary>The artist is part of the key, so same-named albums of different artists stay apart.</summary>
    public string AlbumGroupKey => $"{_album} · {GroupKey}";

    /// <summary>The song list's time column; blank until the tags or the player give a length.</summary>
    public string DurationText => _duration is { } d ? FormatTime(d) : "";

    /// <summary>The text that SearchMatcher looks in.</summary>
    public string SearchIndex => $"{_title}\n{_artist}\n{_album}\n{_albumArtist}\n{FileName}";

    private void NotifyKeys()
    {
        Notify(nameof(GroupKey));
        Notify(nameof(AlbumGroupKey));
        Notify(nameof(SearchIndex));
    }

    /// <summary>"m:ss", and "h:mm:ss" from one hour on, since TotalSummary passes a whole list's length.</summary>
    public static string FormatTime(TimeSpan t) => t.TotalHours >= 1
        ? $"{(int)t.TotalHours}:{t.Minutes:00}:{t.Seconds:00}"
        : $"{t.Minutes}:{t.Seconds:00}";

    public event PropertyChangedEventHandler? PropertyChanged;

    private bool Set<T>(ref T field, T value, [CallerMemberName] string name = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        Notify(name);
        return true;
    }

    private void Notify(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
