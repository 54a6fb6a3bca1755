/*
 * Drives the view model the way the window does: it loads tracks through Tracks.ReplaceAll,
 * changes navigation, search, filters, sorting and grouping, and reads FilteredTracks back by
 * display title. Some setters refresh the list themselves, while SearchText and SortKey need an
 * explicit ApplyFilter, and the tests check both behaviours. Because xUnit creates the class anew
 * for every test, each test gets a fresh view model, and the constructor puts the shared Localizer
 * back to English.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BlueMusic.Localization;
using BlueMusic.Models;
using BlueMusic.ViewModels;
using Xunit;

// The Localizer and the settings folder are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlueMusic.Tests;

/// <summary>The library view and the player state, as the window drives MainViewModel.</summary>
public class MainViewModelTests
{
    private readonly MainViewModel _vm = new();

    /// <summary>
    /// Localizer.Instance is shared, so without this a test that switched to German would change
    /// the texts expected in later tests.
    /// </summary>
    public MainViewModelTests() => Localizer.Instance.SetLanguage("en");

    /// <summary>
    /// Paths are relative, under "Music". A seconds value of 0 leaves Duration null, so the track
    /// counts as a song with no known length.
    /// </summary>
    private static Track Song(string file, string title = "", string artist = "", string album = "",
        string albumArtist = "", int number = 0, double seconds = 0)
        => new(System.IO.Path.Combine("Music", file))
        {
            Title = title, Artist = artist, Album = album, AlbumArtist = albumArtist, TrackNumber = number,
            Duration = seconds > 0 ? TimeSpan.FromSeconds(seconds) : null
        };

    private void Load(params Track[] tracks) => _vm.Tracks.ReplaceAll(tracks);

    /// <summary>
    /// Reads DisplayTitle, so an untitled track shows up under its file name.
    /// </summary>
    private List<string> Shown() => _vm.FilteredTracks.Select(t => t.DisplayTitle).ToList();

    [Fact]
    public void NavShowsAllLikedAndRecentInRecencyOrderWithCounts()
    {
        var a = Song("a.mp3", "A");
        var b = Song("b.mp3", "B");
        var c = Song("c.mp3", "C");
        b.IsLiked = true;
        Load(a, b, c);
        // "gone.mp3" matches no loaded track, so RecentCount is 2, not 3. The Recent view keeps
        // the list's order, C before A, and numbers the shown tracks 1 and 2.
        _vm.SetRecent(new[] { c.Path, "gone.mp3", a.Path });

        Assert.Equal(new[] { "A", "B", "C" }, Shown());
        Assert.Equal((3, 1, 2), (_vm.AllCount, _vm.LikedCount, _vm.RecentCount));
        _vm.Nav = LibraryFilter.Liked;
        Assert.Equal(new[] { "B" }, Shown());
        _vm.Nav = LibraryFilter.Recent;
        Assert.Equal(new[] { "C", "A" }, Shown());
        Assert.Equal("Recently played", _vm.LibraryTitle);
        Assert.Equal(new[] { 1, 2 }, _vm.FilteredTracks.Select(t => t.Ordinal));
    }

    [Fact]
    public void SearchNeedsEveryTermInAnyFieldIgnoringCase()
    {
        Load(Song("1.mp3", "Come Together", "The Beatles", "Abbey Road"),
             Song("2.mp3", "Something", "The Beatles", "Abbey Road"),
             Song("3.mp3", "Come As You Are", "Nirvana", "Nevermind"),
             Song("road trip.mp3"));

        // Every term must appear in some field: "Come Together" has "come" in its title and
        // "abbey" in its album, while "Come As You Are" has no "abbey".
        _vm.SearchText = "come ABBEY";
        Assert.Equal(4, _vm.FilteredTracks.Count); // the setter alone doesn't filter
        _vm.ApplyFilter();
        Assert.Equal(new[] { "Come Together" }, Shown());
        _vm.SearchText = "road";
        _vm.ApplyFilter();
        // The untitled fourth track matches "road" through its name taken from the file, and the
        // first two match through their album.
        Assert.Equal(new[] { "Come Together", "Something", "road trip" }, Shown());
        _vm.SearchText = "  ";
        _vm.ApplyFilter();
        // A search of only whitespace filters nothing.
        Assert.Equal(4, _vm.FilteredTracks.Count);
    }

    [Fact]
    public void ArtistAndAlbumFiltersNarrowTheListUntilCleared()
    {
        Load(Song("1.mp3", "One", "Guest", "Duets", albumArtist: "Queen"),
             Song("2.mp3", "Two", "queen", "Live"),
             Song("3.mp3", "Three", "Other", "Live"));

        // This setter refreshes the list at once. The match ignores case and also checks
        // AlbumArtist, so "One" by Guest counts because its album artist is Queen.
        _vm.ArtistFilter = "Queen";
        Assert.True(_vm.IsArtistFilterActive);
        Assert.Equal(new[] { "One", "Two" }, Shown());
        _vm.AlbumFilter = "live";
        Assert.Equal(new[] { "Two" }, Shown());
        // A blank value is stored as null and removes the artist filter, leaving only the album
        // filter.
        _vm.ArtistFilter = " ";
        Assert.Null(_vm.ArtistFilter);
        Assert.Equal(new[] { "Two", "Three" }, Shown());
    }

    [Fact]
    public void SortKeyOrdersBothWaysWithArrowOnItsColumn()
    {
        Load(Song("b.mp3", "b", seconds: 30), Song("c.mp3", "C", seconds: 10), Song("a.mp3", "a", seconds: 20));

        _vm.SortKey = SortKey.Title;
        _vm.ApplyFilter();
        // The title sort ignores case, so "C" comes after "b". The arrow text starts with two
        // spaces so that it can be appended to the column header.
        Assert.Equal(new[] { "a", "b", "C" }, Shown());
        Assert.Equal(("  ▲", ""), (_vm.SortArrowTitle, _vm.SortArrowDuration));
        _vm.SortKey = SortKey.Duration;
        _vm.SortAscending = false;
        _vm.ApplyFilter();
        // Descending by duration: 30, 20, 10 seconds gives b, a, C.
        Assert.Equal(new[] { "b", "a", "C" }, Shown());
        Assert.Equal(("", "  ▼"), (_vm.SortArrowTitle, _vm.SortArrowDuration));
    }

    [Fact]
    public void GroupingOrdersByArtistKeyOrByAlbumOfEachArtist()
    {
        // Group keys use the album artist, else the artist, which gives Band, Band, Abba, Band.
        Load(Song("1.mp3", "Z", "Band", "Hits", number: 2),
             Song("2.mp3", "Y", "Guest", "Hits", albumArtist: "Band", number: 1),
             Song("3.mp3", "X", "Abba", "Hits"),
             Song("4.mp3", "W", "Band", "Early"));

        _vm.Group = GroupMode.Artist;
        // Abba's track comes first. Within Band, W on "Early" comes before "Hits", where Y (number
        // 1) precedes Z (number 2).
        Assert.Equal(new[] { "X", "W", "Y", "Z" }, Shown());
        _vm.Group = GroupMode.Album;
        // Album groups follow the album name, and ties go by artist key: Band/Early, Abba/Hits,
        // Band/Hits.
        Assert.Equal(new[] { "W", "X", "Y", "Z" }, Shown());
        // The album "Hits" under two different artists forms two groups, so there are three
        // groups, not two.
        Assert.Equal(3, _vm.FilteredTracks.Select(t => t.AlbumGroupKey).Distinct().Count());
        // Grouping wins over the column sort.
        _vm.SortKey = SortKey.Title;
        _vm.ApplyFilter();
        Assert.Equal(new[] { "W", "X", "Y", "Z" }, Shown());
    }

    [Fact]
    public void TotalSummaryCountsTheShownSongsAndTheirTime()
    {
        // An empty library gives an empty string, not "0 songs".
        Assert.Equal("", _vm.TotalSummary);
        Load(Song("1.mp3"), Song("2.mp3"));
        Assert.Equal("2 songs", _vm.TotalSummary);
        Load(Song("1.mp3", seconds: 3599), Song("2.mp3", seconds: 124), Song("3.mp3"));
        // 3599 + 124 = 3723 seconds, which is 1:02:03. The track with no duration counts as a song
        // but adds no time.
        Assert.Equal("3 songs, 1:02:03 total time", _vm.TotalSummary);
    }

    [Fact]
    public void RecentKeepsDistinctPathsMostRecentFirstUpToTheMaximum()
    {
        // The blank entry is dropped, and "B" is dropped as a case-insensitive repeat of "b", so
        // the first spelling is kept.
        _vm.SetRecent(new[] { "b", "", "c", "B", "d" });
        Assert.Equal(new[] { "b", "c", "d" }, _vm.RecentPaths);

        // The existing "c" moves to the front under the new spelling "C". The result is true
        // because the list changed.
        Assert.True(_vm.TouchRecent("C", 3));
        Assert.Equal(new[] { "C", "b", "d" }, _vm.RecentPaths);
        // A path that is already first changes nothing, so the result is false.
        Assert.False(_vm.TouchRecent("c", 3));
        // The new path goes to the front, and the maximum of 3 drops the oldest entry, "d".
        Assert.True(_vm.TouchRecent("a", 3));
        Assert.Equal(new[] { "a", "C", "b" }, _vm.RecentPaths);
        Assert.False(_vm.TouchRecent(" ", 3));
    }

    [Fact]
    public void NowPlayingTextsFollowTheCurrentTrackAndItsTags()
    {
        // The art loader posts back to the caller's context, as on the UI thread.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        var first = Song("first.mp3", "First", "Artist");
        // The empty title falls back to the file name "second".
        var second = Song("second.mp3", "", album: "Album");
        Assert.Equal("No track playing", _vm.CurrentTitle);
        Assert.StartsWith("BLUE MUSIC v", _vm.WindowTitle);

        _vm.CurrentTrack = first;
        Assert.Equal(("First", "Artist"), (_vm.CurrentTitle, _vm.CurrentSubtitle));
        Assert.StartsWith("First · BLUE MUSIC v", _vm.WindowTitle);
        var raised = new List<string?>();
        _vm.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
        // A tag change on the current track raises CurrentSubtitle on the view model. The subtitle
        // joins artist and album with "  •  ".
        first.Album = "Album";
        Assert.Equal("Artist  •  Album", _vm.CurrentSubtitle);
        Assert.Contains(nameof(MainViewModel.CurrentSubtitle), raised);

        _vm.CurrentTrack = second;
        Assert.False(first.IsCurrent);
        Assert.True(second.IsCurrent);
        Assert.Equal(("second", "Album"), (_vm.CurrentTitle, _vm.CurrentSubtitle));
        raised.Clear();
        // Once another track is current, changes to the old one raise nothing through the view
        // model.
        first.Title = "Changed";
        Assert.Empty(raised);
    }

    [Fact]
    public void ErrorFlagStaysUntilTheNextNormalStatus()
    {
        _vm.SetError("Can't play x");
        Assert.True(_vm.StatusIsError);
        Assert.Equal("Can't play x", _vm.StatusText);
        // An ordinary StatusText assignment clears the error flag.
        _vm.StatusText = "Ready";
        Assert.False(_vm.StatusIsError);
    }

    [Fact]
    public void LanguageSwitchIsReRaisedForTheLocalisedTexts()
    {
        Load(Song("1.mp3"));
        _vm.Repeat = RepeatMode.All;
        var raised = new List<string?>();
        _vm.PropertyChanged += (_, e) => raised.Add(e.PropertyName);

        Localizer.Instance.SetLanguage("de");
        // The test expects exactly these four names in this order, so adding a re-raised property
        // or changing the order breaks it.
        _vm.OnCultureChanged();

        Assert.Equal(new[] { "CurrentTitle", "RepeatTooltip", "TotalSummary", "LibraryTitle" }, raised);
        Assert.Equal(("Alle Titel", "1 Titel", "Wiederholen: alle", "Kein Titel wird gespielt"),
                     (_vm.LibraryTitle, _vm.TotalSummary, _vm.RepeatTooltip, _vm.CurrentTitle));
        // "xx" is unknown and falls back to English. LibraryTitle reads the Localizer on each get,
        // so the new text shows without any re-raise.
        Localizer.Instance.SetLanguage("xx");
        Assert.Equal("All tracks", _vm.LibraryTitle);
        Assert.Equal("NoSuchKey", Localizer.Instance.Get("NoSuchKey"));
    }
}
