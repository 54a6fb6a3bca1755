/*
 * Holds the state of a music player window as bindable properties, each setter raising
 * PropertyChanged for itself and for any properties derived from it. Tracks is the full library,
 * and ApplyFilter rebuilds FilteredTracks from it by applying the nav slice, the artist and album
 * filters and the search text, then grouping or sorting and numbering the result. Setters that
 * change the slice or the filters call ApplyFilter themselves, and so does any change to Tracks
 * unless SuppressFilter is set. The CurrentTrack setter moves the IsCurrent flag and the title
 * subscription from the old track to the new one, then starts a token-guarded background load of
 * album art. The recently-played list stores file paths rather than Track objects and is matched
 * against the library each time it is filtered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using BlueMusic.Collections;
using BlueMusic.Localization;
using BlueMusic.Models;
using BlueMusic.Services;
using AlbumArt = BlueMusic.Services.AlbumArt;

namespace BlueMusic.ViewModels;

public class MainViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Only ApplyFilter and the counts read this. The list shown on screen is FilteredTracks, which
    /// is rebuilt from this one.
    /// </summary>
    public RangeObservableCollection<Track> Tracks { get; } = new();       // full library
    public RangeObservableCollection<Track> FilteredTracks { get; } = new();   // view
    /// <summary>
    /// While true, changes to Tracks do not refilter, so a caller doing a bulk edit should call
    /// ApplyFilter itself once it is done.
    /// </summary>
    public bool SuppressFilter { get; set; }

    public MainViewModel()
    {
        // Filter on (re)population too — needed for post-scan rescan
        Tracks.CollectionChanged += (_, _) =>
        {
            // Runs once for each CollectionChanged event Tracks raises, so each event costs a full
            // filter, search and sort pass.
            if (!SuppressFilter) ApplyFilter();
        };
    }

    private Track? _currentTrack;
    public Track? CurrentTrack
    {
        get => _currentTrack;
        set
        {
            // Unhook the outgoing track first so later edits to its tags no longer refresh the
            // header, and clear its IsCurrent flag.
            if (_currentTrack is not null)
            {
                _currentTrack.PropertyChanged -= CurrentTrack_PropertyChanged;
                _currentTrack.IsCurrent = false;
            }
            _currentTrack = value;
            if (_currentTrack is not null)
            {
                // Only the current track is subscribed, so at most one track feeds
                // CurrentTrack_PropertyChanged at a time.
                _currentTrack.PropertyChanged += CurrentTrack_PropertyChanged;
                _currentTrack.IsCurrent = true;
            }
            // Art comes from the (async, cached) loader, not the track.
            LoadCurrentArtAsync(_currentTrack?.Path);
            // CurrentTitle, CurrentSubtitle and WindowTitle all derive from the track, so they are
            // re-raised along with it.
            Notify(nameof(CurrentTrack));
            Notify(nameof(CurrentTitle));
            Notify(nameof(CurrentSubtitle));
            Notify(nameof(WindowTitle));
        }
    }

    // Token guards against a slow load overwriting a newer one when the user
    // skips tracks quickly.
    private int _artToken;

    /// <summary>
    /// Each call takes a new token and clears the art at once. The result is applied only if no
    /// later call has run since. Example: a load for track A gets token 5, the user skips to B
    /// (token 6), and when A finishes 5 != 6, so A's image is discarded.
    /// </summary>
    private void LoadCurrentArtAsync(string? path)
    {
        var token = ++_artToken;
        CurrentArt = null; // show the placeholder while loading
        // An empty path still bumped the token, so any load still in flight for the previous track
        // is ignored and the placeholder stays.
        if (string.IsNullOrEmpty(path)) return;

        // AlbumArt.Load runs on the thread pool. The continuation runs only on success, on the
        // synchronization context captured here, so a faulted load leaves CurrentArt null.
        System.Threading.Tasks.Task.Run(() => AlbumArt.Load(path))
            .ContinueWith(t =>
            {
                if (token == _artToken) CurrentArt = t.Result;
            }, System.Threading.CancellationToken.None,
               System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion,
               System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
    }

    private AlbumArt? _currentArt;
    /// <summary>Extracted album art + background, or null (placeholder).</summary>
    public AlbumArt? CurrentArt
    {
        get => _currentArt;
        // Private because only the art loader sets it. CurrentArtChanged fires after the property
        // notifications, including when the value becomes null.
        private set
        {
            _currentArt = value;
            Notify(nameof(CurrentArt));
            Notify(nameof(CurrentAlbumArt));
            Notify(nameof(HasAlbumArt));
            CurrentArtChanged?.Invoke();
        }
    }

    /// <summary>Back-compat helper for any bindings expecting a bitmap.</summary>
    public ImageSource? CurrentAlbumArt => _currentArt?.Image;
    public bool HasAlbumArt => _currentArt != null;

    public event Action? CurrentArtChanged;

    /// <summary>
    /// Only changes to title, artist or album refresh the header texts, and only for the track that
    /// is current now.
    /// </summary>
    private void CurrentTrack_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(Track.Title) or nameof(Track.DisplayTitle)
            or nameof(Track.Artist) or nameof(Track.Album))
        {
            Notify(nameof(CurrentTitle));
            Notify(nameof(CurrentSubtitle));
            Notify(nameof(WindowTitle));
        }
    }

    /// <summary>
    /// With no track, the localized "NoTrackPlaying" text is shown.
    /// </summary>
    public string CurrentTitle => _currentTrack?.DisplayTitle ?? Localizer.Instance.Get("NoTrackPlaying");

    /// <summary>App version (e.g. "1.7.6") shown in the window title / display.</summary>
    public static string AppVersion { get; } = ComputeAppVersion();

    private static string ComputeAppVersion()
    {
        var v = Assembly.GetExecutingAssembly().GetName().Version;
        return v is null ? "" : $"{v.Major}.{v.Minor}.{v.Build}";
    }

    public string WindowTitle => _currentTrack == null
        ? $"BLUE MUSIC v{AppVersion}"
        : $"{_currentTrack.DisplayTitle} · BLUE MUSIC v{AppVersion}";

    /// <summary>
    /// Blank or whitespace-only values count as missing. Artist "X" with no album gives "X", no
    /// artist with album "Y" gives "Y", both give "X  •  Y", neither gives "".
    /// </summary>
    public string CurrentSubtitle
    {
        get
        {
            if (_currentTrack == null) return "";
            var artist = _currentTrack.Artist ?? "";
            var album = _currentTrack.Album ?? "";
            var hasArtist = !string.IsNullOrWhiteSpace(artist);
            var hasAlbum = !string.IsNullOrWhiteSpace(album);
            if (!hasArtist && !hasAlbum) return "";
            if (!hasArtist) return album;
            if (!hasAlbum) return artist;
            return artist + "  •  " + album;
        }
    }

    private bool _isPlaying;
    public bool IsPlaying
    {
        get => _isPlaying;
        set { _isPlaying = value; Notify(nameof(IsPlaying)); }
    }

    private TimeSpan _position;
    private int _lastPosSecond = -1;
    /// <summary>
    /// Setting Position raises no notification under its own name; bindings follow PositionSeconds
    /// and PositionText instead.
    /// </summary>
    public TimeSpan Position
    {
        get => _position;
        set
        {
            _position = value;
            // Slider hosts bind to PositionSeconds (double) for smooth dragging
            Notify(nameof(PositionSeconds));
            // Only up-notify the time label when the displayed second actually
            // changes (the position monitor pushes frequently)
            int s = (int)value.TotalSeconds;
            // Whole seconds are truncated: 12.3 s and then 12.9 s both give 12, so the label is
            // not re-raised, while 13.0 s is. The -1 start makes the first set always notify.
            if (s != _lastPosSecond) { _lastPosSecond = s; Notify(nameof(PositionText)); }
        }
    }

    private TimeSpan _duration;
    public TimeSpan Duration
    {
        get => _duration;
        set { _duration = value; Notify(nameof(Duration)); Notify(nameof(DurationText)); Notify(nameof(DurationSeconds)); }
    }

    public string PositionText => Track.FormatTime(_position);
    /// <summary>
    /// A zero duration shows "0:00" instead of going through FormatTime.
    /// </summary>
    public string DurationText => _duration == TimeSpan.Zero ? "0:00" : Track.FormatTime(_duration);
    public double PositionSeconds => _position.TotalSeconds;
    public double DurationSeconds => _duration.TotalSeconds;

    /// <summary>
    /// Starts at 0.7; the setter stores any value as given.
    /// </summary>
    private float _volume = 0.7f;
    public float Volume
    {
        get => _volume;
        set { _volume = value; Notify(nameof(Volume)); }
    }

    private bool _shuffle;
    public bool Shuffle { get => _shuffle; set { _shuffle = value; Notify(nameof(Shuffle)); } }

    private RepeatMode _repeat;
    public RepeatMode Repeat
    {
        get => _repeat;
        set
        {
            _repeat = value;
            Notify(nameof(Repeat));
            Notify(nameof(IsRepeatActive));
            Notify(nameof(IsRepeatOne));
            Notify(nameof(RepeatTooltip));
        }
    }
    public bool IsRepeatActive => _repeat != RepeatMode.None;
    public bool IsRepeatOne => _repeat == RepeatMode.One;
    /// <summary>
    /// The default arm covers values outside the three named modes.
    /// </summary>
    public string RepeatTooltip => _repeat switch
    {
        RepeatMode.None => Localizer.Instance.Get("Repeat_None"),
        RepeatMode.All => Localizer.Instance.Get("Repeat_All"),
        RepeatMode.One => Localizer.Instance.Get("Repeat_One"),
        _ => Localizer.Instance.Get("Repeat")
    };

    private LibraryFilter _nav = LibraryFilter.All;
    public LibraryFilter Nav
    {
        get => _nav;
        set
        {
            // Returns early on an unchanged value so the list is not rebuilt for nothing.
            if (_nav == value) return;
            _nav = value;
            Notify(nameof(Nav)); Notify(nameof(ShowLikedOnly));
            Notify(nameof(IsNavAll)); Notify(nameof(IsNavLiked)); Notify(nameof(IsNavRecent));
            Notify(nameof(LibraryTitle));
            ApplyFilter();
        }
    }
    // Radio-style active states for the sidebar nav buttons
    public bool IsNavAll => _nav == LibraryFilter.All;
    public bool IsNavLiked => _nav == LibraryFilter.Liked;
    public bool IsNavRecent => _nav == LibraryFilter.Recent;
    public bool ShowLikedOnly => _nav == LibraryFilter.Liked;
    /// <summary>
    /// All and any other value map to the "NavAllTracks" key.
    /// </summary>
    public string LibraryTitle => Localizer.Instance.Get(_nav switch
    {
        LibraryFilter.Liked => "NavLiked",
        LibraryFilter.Recent => "NavRecent",
        _ => "NavAllTracks"
    });

    // Path-only MRU ("Recently played" = the last N *distinct* songs played).
    // Track instances are rebuilt on replace-scan, so we store paths and
    // resolve at filter time; entries whose file is gone simply don't resolve,
    // and plays of tracks not in the indexed library don't appear.
    private readonly List<string> _recent = new();

    public IReadOnlyList<string> RecentPaths => _recent;

    /// <summary>
    /// Replaces the list, skipping blank paths and case-insensitive duplicates while keeping the
    /// first copy's order: ["a.mp3", "A.MP3", "b.mp3"] becomes ["a.mp3", "b.mp3"]. No length cap is
    /// applied here.
    /// </summary>
    public void SetRecent(IEnumerable<string>? paths)
    {
        _recent.Clear();
        if (paths != null)
            foreach (var p in paths)
                if (!string.IsNullOrWhiteSpace(p)
                    && !_recent.Contains(p, StringComparer.OrdinalIgnoreCase))
                    _recent.Add(p);
        NotifyCounts();
        // The list is only rebuilt when the Recent slice is on screen, because only that slice
        // depends on it.
        if (_nav == LibraryFilter.Recent) ApplyFilter();
    }

    /// <summary>Moves/adds a path to the front, capped at <paramref name="max"/>.
    /// Returns true if the list changed.</summary>
    public bool TouchRecent(string path, int max)
    {
        if (string.IsNullOrWhiteSpace(path)) return false;
        // Touching the path that is already first changes nothing and returns false, so neither
        // the counts nor the list are refreshed.
        if (_recent.Count > 0
            && string.Equals(_recent[0], path, StringComparison.OrdinalIgnoreCase))
            return false; // already most-recent
        // Removes any older copy, differing only in case, so the path appears once. It then goes
        // to the front as the newest entry.
        _recent.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
        _recent.Insert(0, path);
        // Trims from the end: [x, y, z] touched with y and max 2 becomes [y, x, z] and then [y,
        // x]. A max of 0 empties the list, yet the method still returns true.
        if (_recent.Count > max)
            _recent.RemoveRange(max, _recent.Count - max);
        NotifyCounts();
        if (_nav == LibraryFilter.Recent) ApplyFilter();
        return true;
    }

    public int AllCount => Tracks.Count;
    /// <summary>
    /// Counted afresh on every read by scanning the whole library.
    /// </summary>
    public int LikedCount => Tracks.Count(t => t.IsLiked);
    public int RecentCount
    {
        get
        {
            // Rebuilt on each read, so paths whose track is no longer in Tracks are not counted
            // even though they stay in _recent.
            var set = new HashSet<string>(Tracks.Select(t => t.Path), StringComparer.OrdinalIgnoreCase);
            return _recent.Count(set.Contains); // present in library & not deleted
        }
    }
    public void NotifyCounts()
    {
        Notify(nameof(AllCount));
        Notify(nameof(LikedCount));
        Notify(nameof(RecentCount));
    }

    private string _searchText = "";
    public string SearchText
    {
        get => _searchText;
        set { _searchText = value; Notify(nameof(SearchText)); }
    }

    private string? _artistFilter;   // set from an artist gallery card
    public string? ArtistFilter
    {
        get => _artistFilter;
        set
        {
            // Blank or whitespace-only input clears the filter. The change check is an exact,
            // case-sensitive comparison, so "Abba" after "ABBA" still refilters.
            var normalized = string.IsNullOrWhiteSpace(value) ? null : value;
            if (_artistFilter == normalized) return;
            _artistFilter = normalized;
            Notify(nameof(ArtistFilter));
            Notify(nameof(IsArtistFilterActive));
            ApplyFilter();
        }
    }
    public bool IsArtistFilterActive => !string.IsNullOrEmpty(_artistFilter);

    private string? _albumFilter;    // filters the song list to a single album
    public string? AlbumFilter
    {
        get => _albumFilter;
        set
        {
            var normalized = string.IsNullOrWhiteSpace(value) ? null : value;
            if (_albumFilter == normalized) return;
            _albumFilter = normalized;
            Notify(nameof(AlbumFilter));
            Notify(nameof(IsAlbumFilterActive));
            ApplyFilter();
        }
    }
    public bool IsAlbumFilterActive => !string.IsNullOrEmpty(_albumFilter);

    // Column sort (View = table header click, Library = Sort dropdown)
    private SortKey _sortKey = SortKey.None;
    private bool _sortAscending = true;
    /// <summary>
    /// Neither sort setter calls ApplyFilter, so FilteredTracks keeps its old order until the
    /// caller refilters; only the header arrows update at once.
    /// </summary>
    public SortKey SortKey
    {
        get => _sortKey;
        set { _sortKey = value; Notify(nameof(SortKey)); NotifySortArrows(); }
    }
    public bool SortAscending
    {
        get => _sortAscending;
        set { _sortAscending = value; Notify(nameof(SortAscending)); NotifySortArrows(); }
    }
    /// <summary>
    /// Only the active column gets an arrow: with Artist descending, SortArrowArtist is "  ▼" and
    /// the others are "".
    /// </summary>
    private string Arrow(SortKey k) => _sortKey != k ? "" : (_sortAscending ? "  ▲" : "  ▼");
    public string SortArrowTitle => Arrow(SortKey.Title);
    public string SortArrowArtist => Arrow(SortKey.Artist);
    public string SortArrowAlbum => Arrow(SortKey.Album);
    public string SortArrowDuration => Arrow(SortKey.Duration);
    private void NotifySortArrows()
    {
        Notify(nameof(SortArrowTitle));
        Notify(nameof(SortArrowArtist));
        Notify(nameof(SortArrowAlbum));
        Notify(nameof(SortArrowDuration));
    }

    private GroupMode _group = GroupMode.None;
    public GroupMode Group
    {
        get => _group;
        set
        {
            if (_group == value) return;
            _group = value;
            Notify(nameof(Group)); Notify(nameof(GroupByArtist));
            Notify(nameof(IsGroupByArtist)); Notify(nameof(IsGroupByAlbum));
            ApplyFilter();
        }
    }
    public bool IsGroupByArtist => _group == GroupMode.Artist;
    public bool IsGroupByAlbum => _group == GroupMode.Album;
    public bool GroupByArtist => _group == GroupMode.Artist;

    private string _statusText = "";
    /// <summary>General status + transient action feedback.</summary>
    public string StatusText
    {
        get => _statusText;
        // A normal status message always clears the error flag set by SetError.
        set { _statusText = value; _statusIsError = false; Notify(nameof(StatusText)); Notify(nameof(StatusIsError)); }
    }

    private bool _statusIsError;
    /// <summary>True when the last failed action produced <see cref="StatusText"/> (load, resume, playback).</summary>
    public bool StatusIsError => _statusIsError;

    /// <summary>Sets <see cref="StatusText"/> through the error path so <see cref="StatusIsError"/> stays true until the next normal action.</summary>
    public void SetError(string message)
    {
        // Writes the field directly, not through StatusText, because that setter would reset the
        // error flag.
        _statusText = message;
        _statusIsError = true;
        Notify(nameof(StatusText));
        Notify(nameof(StatusIsError));
    }

    private string _scanProgressText = "";
    /// <summary>Progress line while a folder scan is running; empty when no folder scan is active.</summary>
    public string ScanProgressText
    {
        get => _scanProgressText;
        set { _scanProgressText = value; Notify(nameof(ScanProgressText)); }
    }

    // Total count + duration for the currently visible (filtered) list
    public string TotalSummary
    {
        get
        {
            // An empty view gives "". Tracks without a duration add nothing, and if the total is
            // still zero the count-only text is used.
            var count = FilteredTracks.Count;
            if (count == 0) return "";
            TimeSpan total = TimeSpan.Zero;
            foreach (var t in FilteredTracks)
                if (t.Duration is { } d) total += d;
            return total > TimeSpan.Zero
                ? Localizer.Instance.T("SongCountWithTime", count, Track.FormatTime(total))
                : Localizer.Instance.T("SongCount", count);
        }
    }

    /// <summary>
    /// Filters are applied in this order: slice, artist, album, search. Grouping or sorting comes
    /// next, then ordinals are assigned and the counts refreshed.
    /// </summary>
    public void ApplyFilter()
    {
        var searchTerms = SearchMatcher.Parse(_searchText);
        IEnumerable<Track> query = Tracks;
        bool preserveOrder = false;

        switch (_nav)
        {
            case LibraryFilter.Liked:
                query = query.Where(t => t.IsLiked);
                break;
            case LibraryFilter.Recent:
                var rank = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                // Index 0 is the most recently played, so a lower rank comes first. Tracks whose
                // path is not in _recent are dropped.
                for (int i = 0; i < _recent.Count; i++) rank[_recent[i]] = i;
                query = query.Where(t => rank.ContainsKey(t.Path)).OrderBy(t => rank[t.Path]);
                // Preserve recency order unless the user explicitly sorts/groups
                preserveOrder = _group == GroupMode.None && _sortKey == SortKey.None;
                break;
        }

        if (!string.IsNullOrEmpty(_artistFilter))
        {
            var af = _artistFilter;
            // A track matches if its Artist, AlbumArtist or GroupKey equals the filter, ignoring
            // case, so a card's name also finds tracks where that name is only the album artist.
            query = query.Where(t => string.Equals(t.Artist, af, StringComparison.OrdinalIgnoreCase)
                                  || string.Equals(t.AlbumArtist, af, StringComparison.OrdinalIgnoreCase)
                                  || string.Equals(t.GroupKey, af, StringComparison.OrdinalIgnoreCase));
        }

        if (!string.IsNullOrEmpty(_albumFilter))
        {
            var alf = _albumFilter;
            query = query.Where(t => string.Equals(t.Album, alf, StringComparison.OrdinalIgnoreCase));
        }

        if (searchTerms.Length > 0)
        {
            // Each track is matched through its SearchIndex against the terms parsed once above.
            query = query.Where(t => SearchMatcher.Matches(searchTerms, t.SearchIndex));
        }

        // Grouping takes precedence over the column sort; the column sort
        // applies only when there is no grouping.
        IEnumerable<Track> ordered;
        if (preserveOrder)
        {
            ordered = query;
        }
        else
        {
            // Grouping wins over the column sort. With no grouping and SortKey.None, ApplySort
            // returns the query unchanged, so the library order stands.
            ordered = _group switch
            {
                GroupMode.Artist => SortForArtistGroup(query),
                GroupMode.Album => SortForAlbumGroup(query),
                _ => ApplySort(query)
            };
        }

        // Materialized once so the ordinals match the exact order passed to ReplaceAll. Ordinals
        // start at 1.
        var finalList = ordered.ToList();
        for (int i = 0; i < finalList.Count; i++) finalList[i].Ordinal = i + 1;
        FilteredTracks.ReplaceAll(finalList);
        Notify(nameof(TotalSummary));
        // The counts are refreshed here as well, since a filter pass often follows changes that
        // affect them.
        NotifyCounts();
    }

    // Artist grouping: GroupKey A–Z, then Album A–Z,
    // then in-album sequence, then title fallback.
    private static IEnumerable<Track> SortForArtistGroup(IEnumerable<Track> source)
    {
        // Comparison uses the current culture and ignores case, so the order can differ between UI
        // languages.
        var cmp = StringComparer.CurrentCultureIgnoreCase;
        return source.OrderBy(t => t.GroupKey, cmp)
                     .ThenBy(t => t.Album ?? "", cmp)
                     .ThenBy(t => t.TrackNumber)
                     .ThenBy(t => t.DisplayTitle, cmp);
    }

    // Album grouping: AlbumGroupKey A–Z, then in-album sequence, then title fallback.
    private static IEnumerable<Track> SortForAlbumGroup(IEnumerable<Track> source)
    {
        var cmp = StringComparer.CurrentCultureIgnoreCase;
        // Tracks are placed by AlbumGroupKey, then by TrackNumber, then by DisplayTitle.
        return source.OrderBy(t => t.AlbumGroupKey, cmp)
                     .ThenBy(t => t.TrackNumber)
                     .ThenBy(t => t.DisplayTitle, cmp);
    }

    // Explicit column / dropdown sort. Artist and Album keys carry tertiary +
    // quaternary fallbacks (#n / title) so tie order is deterministic.
    private IEnumerable<Track> ApplySort(IEnumerable<Track> source)
    {
        var cmp = StringComparer.CurrentCultureIgnoreCase;
        bool asc = _sortAscending;
        // A missing duration sorts as zero. Descending applies only to the primary key; the Artist
        // and Album tie-breaks stay ascending. Title and Duration have no tie-breaks, so ties keep
        // their incoming order.
        return _sortKey switch
        {
            SortKey.Title => asc
                ? source.OrderBy(t => t.DisplayTitle, cmp)
                : source.OrderByDescending(t => t.DisplayTitle, cmp),
            SortKey.Artist => (asc
                    ? source.OrderBy(t => t.GroupKey, cmp)
                    : source.OrderByDescending(t => t.GroupKey, cmp))
                .ThenBy(t => t.Album ?? "", cmp)
                .ThenBy(t => t.TrackNumber)
                .ThenBy(t => t.DisplayTitle, cmp),
            SortKey.Album => (asc
                    ? source.OrderBy(t => t.Album ?? "", cmp)
                    : source.OrderByDescending(t => t.Album ?? "", cmp))
                .ThenBy(t => t.TrackNumber)
                .ThenBy(t => t.DisplayTitle, cmp),
            SortKey.Duration => asc
                ? source.OrderBy(t => t.Duration ?? TimeSpan.Zero)
                : source.OrderByDescending(t => t.Duration ?? TimeSpan.Zero),
            _ => source
        };
    }

    /// <summary>
    /// Re-raises only the properties built from localized strings so the bound text is fetched
    /// again in the new language.
    /// </summary>
    public void OnCultureChanged()
    {
        Notify(nameof(CurrentTitle));
        Notify(nameof(RepeatTooltip));
        Notify(nameof(TotalSummary));
        Notify(nameof(LibraryTitle));
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// CallerMemberName fills the name when called with no argument from inside a property.
    /// </summary>
    protected void Notify([CallerMemberName] string name = "")
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
