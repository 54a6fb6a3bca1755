/*
 * Keeps two fixed string tables under the same keys and one shared instance whose current table
 * SetLanguage swaps. Every lookup goes through Get, which tries the current table, then English,
 * then returns the key itself. T formats that text with positional arguments. After a switch, the
 * indexer change notification makes XAML bindings read every key again. Text that view models
 * build in code through T is not covered by that notification, so their own properties have to be
 * re-raised, as the tests do through OnCultureChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BlueMusic.Localization;

/// <summary>
/// The UI strings in English and German. XAML binds to the indexer, which is re-raised on a
/// language change so the window follows it without a restart.
/// </summary>
public sealed class Localizer : INotifyPropertyChanged
{
    /// <summary>
    /// One process-wide instance holds the current language, so a switch made anywhere, including
    /// in a test, stays in effect until the next SetLanguage.
    /// </summary>
    public static Localizer Instance { get; } = new();

    /// <summary>
    /// This table is both the start-up language and the fallback for any key missing elsewhere.
    /// Keys with {0} or {1} must be read through T with at least that many arguments, or
    /// string.Format throws a FormatException.
    /// </summary>
    private static readonly Dictionary<string, string> English = new()
    {
        ["NoTrackPlaying"] = "No track playing",
        ["Repeat"] = "Repeat",
        ["Repeat_None"] = "Repeat: off",
        ["Repeat_All"] = "Repeat: all",
        ["Repeat_One"] = "Repeat: one",
        ["NavAllTracks"] = "All tracks",
        ["NavLiked"] = "Liked",
        ["NavRecent"] = "Recently played",
        ["SongCount"] = "{0} songs",
        ["SongCountWithTime"] = "{0} songs, {1} total time",
        ["ErrorDialogBody"] = "Something went wrong: {0}\n\nDetails were written to {1}",
        ["ScanFolder"] = "Scan folder…",
        ["Scanning"] = "Searching {0} …",
        ["ScanFailed"] = "Can't read {0}: {1}",
        ["ReadingTags"] = "Reading tags {0} / {1}",
        ["Search"] = "Search",
        ["Sort"] = "Sort",
        ["SortNone"] = "Unsorted",
        ["Group"] = "Group",
        ["GroupNone"] = "No groups",
        ["ColTitle"] = "Title",
        ["ColArtist"] = "Artist",
        ["ColAlbum"] = "Album",
        ["ColDuration"] = "Time",
        ["Language"] = "Language",
        ["PlayPause"] = "Play / pause",
        ["Stop"] = "Stop",
        ["Previous"] = "Previous",
        ["Next"] = "Next",
        ["Shuffle"] = "Shuffle",
        ["Volume"] = "Volume",
        ["PlaybackFailed"] = "Can't play {0}: {1}",
        ["MediaControlsUnavailable"] = "System media controls unavailable: {0}",
    };

    /// <summary>
    /// Must use the same keys and the same placeholder indexes as English. A key left out here
    /// shows the English text through Get instead of failing.
    /// </summary>
    private static readonly Dictionary<string, string> German = new()
    {
        ["NoTrackPlaying"] = "Kein Titel wird gespielt",
        ["Repeat"] = "Wiederholen",
        ["Repeat_None"] = "Wiederholen: aus",
        ["Repeat_All"] = "Wiederholen: alle",
        ["Repeat_One"] = "Wiederholen: einen",
        ["NavAllTracks"] = "Alle Titel",
        ["NavLiked"] = "Favoriten",
        ["NavRecent"] = "Zuletzt gespielt",
        ["SongCount"] = "{0} Titel",
        ["SongCountWithTime"] = "{0} Titel, Gesamtdauer {1}",
        ["ErrorDialogBody"] = "Etwas ist schiefgegangen: {0}\n\nEinzelheiten stehen in {1}",
        ["ScanFolder"] = "Ordner einlesen…",
        ["Scanning"] = "Durchsuche {0} …",
        ["ScanFailed"] = "{0} kann nicht gelesen werden: {1}",
        ["ReadingTags"] = "Lese Tags {0} / {1}",
        ["Search"] = "Suche",
        ["Sort"] = "Sortierung",
        ["SortNone"] = "Unsortiert",
        ["Group"] = "Gruppierung",
        ["GroupNone"] = "Keine Gruppen",
        ["ColTitle"] = "Titel",
        ["ColArtist"] = "Interpret",
        ["ColAlbum"] = "Album",
        ["ColDuration"] = "Dauer",
        ["Language"] = "Sprache",
        ["PlayPause"] = "Wiedergabe / Pause",
        ["Stop"] = "Stopp",
        ["Previous"] = "Zurück",
        ["Next"] = "Weiter",
        ["Shuffle"] = "Zufällige Wiedergabe",
        ["Volume"] = "Lautstärke",
        ["PlaybackFailed"] = "{0} kann nicht abgespielt werden: {1}",
        ["MediaControlsUnavailable"] = "System-Mediensteuerung nicht verfügbar: {0}",
    };

    /// <summary>
    /// The comparer ignores case, so "DE" or "En" also selects a table.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> ByCode =
        new(StringComparer.OrdinalIgnoreCase) { ["en"] = English, ["de"] = German };

    /// <summary>Code and display name of each language, for the window's picker.</summary>
    public IReadOnlyDictionary<string, string> Languages { get; } =
        new Dictionary<string, string> { ["en"] = "English", ["de"] = "Deutsch" };

    /// <summary>
    /// Starts on English until SetLanguage is first called.
    /// </summary>
    private Dictionary<string, string> _current = English;

    /// <summary>An unknown or blank code gives English.</summary>
    public void SetLanguage(string? code)
    {
        // The blank check comes first because Dictionary.TryGetValue throws on a null key. For
        // example, "de" gives German, while "xx", "  " or null give English.
        _current = !string.IsNullOrWhiteSpace(code) && ByCode.TryGetValue(code, out var strings) ? strings : English;
        // "Item[]" is the property name that WPF bindings watch for indexer changes, so one event
        // refreshes every bound key. It fires even when the language did not change.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
    }

    /// <summary>
    /// XAML binds to this indexer, so a missing key shows the key name on screen.
    /// </summary>
    public string this[string key] => Get(key);

    /// <summary>Falls back to English, then to the key itself, so a missing string still shows something.</summary>
    public string Get(string key)
        => _current.TryGetValue(key, out var text) || English.TryGetValue(key, out text) ? text : key;

    /// <summary>
    /// For example, T("SongCount", 3) gives "3 songs" in English and "3 Titel" in German. For an
    /// unknown key, the key itself becomes the format string.
    /// </summary>
    public string T(string key, params object?[] args) => string.Format(Get(key), args);

    /// <summary>
    /// Raised only by SetLanguage.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;
}
