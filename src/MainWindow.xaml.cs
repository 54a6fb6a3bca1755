using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using BlueMusic.Localization;
using BlueMusic.Models;
using BlueMusic.Services;
using BlueMusic.ViewModels;

namespace BlueMusic;

/// <summary>
/// The window over MainViewModel: it runs the jobs that need WPF or the disk (scan, tag reading,
/// playback, system media controls, settings) and hands their results to the view model.
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>How many distinct songs the Recent view remembers.</summary>
    private const int MaxRecent = 50;

    private readonly AppSettings _settings;
    private readonly MainViewModel _vm;
    private readonly TagCache _tagCache = TagCache.Load();
    private CancellationTokenSource? _tagReadCts;
    private readonly MediaPlayer _player = new();
    private readonly DispatcherTimer _positionTimer = new() { Interval = TimeSpan.FromMilliseconds(250) };
    private readonly SmtcController _smtc = new();
    private readonly Random _random = new();

    public MainWindow()
    {
        InitializeComponent();
        _settings = App.TakeStartupSettings();
        _vm = new MainViewModel { Volume = _settings.Volume, Shuffle = _settings.Shuffle, Repeat = _settings.Repeat };
        _vm.SetRecent(_settings.Recent);
        LoadLibrary(_settings.LibraryPaths);
        DataContext = _vm;
        LanguageBox.SelectedValue = _settings.Language;

        _player.Volume = _vm.Volume;
        _player.MediaOpened += Player_MediaOpened;
        _player.MediaEnded += Player_MediaEnded;
        _player.MediaFailed += Player_MediaFailed;
        _positionTimer.Tick += (_, _) => _vm.Position = _player.Position;

        // The overlay raises its events off the UI thread.
        _smtc.PlayRequested += () => Dispatcher.InvokeAsync(Play);
        _smtc.PauseRequested += () => Dispatcher.InvokeAsync(Pause);
        _smtc.NextRequested += () => Dispatcher.InvokeAsync(Next);
        _smtc.PreviousRequested += () => Dispatcher.InvokeAsync(Previous);
        _smtc.StopRequested += () => Dispatcher.InvokeAsync(Stop);
        _vm.CurrentArtChanged += () => _smtc.UpdateMetadata(_vm.CurrentTrack, _vm.CurrentArt?.Bytes);

        ReadTags();
    }

    /// <summary>The overlay needs the window handle, which exists only from here on.</summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        if (!_smtc.Initialize(new WindowInteropHelper(this).Handle))
            _vm.StatusText = Localizer.Instance.T("MediaControlsUnavailable", _smtc.LastError);
    }

    protected override void OnClosed(EventArgs e)
    {
        _tagReadCts?.Cancel();
        _settings.Volume = _vm.Volume;
        _settings.Shuffle = _vm.Shuffle;
        _settings.Repeat = _vm.Repeat;
        _settings.Save();
        _player.Close();
        _smtc.Dispose();
        base.OnClosed(e);
    }

    // ---- Library: scan and tags ----

    /// <summary>New Track objects replace the library, with their likes from the settings.</summary>
    private void LoadLibrary(IEnumerable<string> paths)
    {
        var liked = new HashSet<string>(_settings.Liked, StringComparer.OrdinalIgnoreCase);
        _vm.Tracks.ReplaceAll(paths.Select(p => new Track(p) { IsLiked = liked.Contains(p) }));
    }

    private async void Scan_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFolderDialog();
        if (dialog.ShowDialog(this) != true) return;
        var folder = dialog.FolderName;
        // The old read stops, and its last callbacks no longer own the progress line.
        _tagReadCts?.Cancel();
        _tagReadCts = null;
        _vm.ScanProgressText = Localizer.Instance.T("Scanning", folder);
        try
        {
            // Subfolders that can't be opened are skipped; a root that can't be read throws.
            var paths = await Task.Run(() => Directory
                .EnumerateFiles(folder, "*", new EnumerationOptions { RecurseSubdirectories = true })
                .Where(SupportedFormats.IsSupported)
                .ToList());
            LoadLibrary(paths);
            _settings.LibraryPaths = paths;
            _settings.Save();
            ReadTags();
        }
        catch (Exception ex)
        {
            _vm.ScanProgressText = "";
            _vm.SetError(Localizer.Instance.T("ScanFailed", folder, ex.Message));
        }
    }

    /// <summary>
    /// Reads the library's tags in the background; a newer read cancels this one, and only the
    /// newest may write the progress line.
    /// </summary>
    private void ReadTags()
    {
        _tagReadCts?.Cancel();
        var cts = _tagReadCts = new CancellationTokenSource();
        void Show(string text)
        {
            if (_tagReadCts == cts) _vm.ScanProgressText = text;
        }
        TagReader.ReadTagsAsync(_vm.Tracks.ToList(), _tagCache,
            (done, total) => Dispatcher.InvokeAsync(() => Show(Localizer.Instance.T("ReadingTags", done, total))),
            _vm.ApplyFilter,
            () => Show(""),
            cts.Token);
    }

    // ---- Browsing ----

    private void Nav_Click(object sender, RoutedEventArgs e)
        => _vm.Nav = (LibraryFilter)((FrameworkElement)sender).Tag;

    /// <summary>The SearchText setter doesn't filter, so the list is filtered here.</summary>
    private void Search_TextChanged(object sender, TextChangedEventArgs e)
    {
        _vm.SearchText = SearchBox.Text;
        _vm.ApplyFilter();
    }

    /// <summary>A click on the sorted column flips its direction; another column sorts ascending.</summary>
    private void Header_Click(object sender, RoutedEventArgs e)
    {
        if ((e.OriginalSource as GridViewColumnHeader)?.Tag is not SortKey key) return;
        if (_vm.SortKey == key) _vm.SortAscending = !_vm.SortAscending;
        else
        {
            _vm.SortKey = key;
            _vm.SortAscending = true;
        }
        _vm.ApplyFilter();
    }

    /// <summary>The box also follows header clicks, which have filtered already.</summary>
    private void Sort_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (SortBox.SelectedValue is not SortKey key || key == _vm.SortKey) return;
        _vm.SortKey = key;
        _vm.ApplyFilter();
    }

    /// <summary>The view model sorts by the group key; the list's view draws the group headers.</summary>
    private void Group_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (GroupModeBox.SelectedValue is not GroupMode mode) return;
        _vm.Group = mode;
        var groups = CollectionViewSource.GetDefaultView(_vm.FilteredTracks).GroupDescriptions;
        groups.Clear();
        if (mode != GroupMode.None)
            groups.Add(new PropertyGroupDescription(
                mode == GroupMode.Artist ? nameof(Track.GroupKey) : nameof(Track.AlbumGroupKey)));
    }

    private void Artist_Click(object sender, RoutedEventArgs e)
        => _vm.ArtistFilter = ((Track)((FrameworkContentElement)sender).DataContext).Artist;

    private void Album_Click(object sender, RoutedEventArgs e)
        => _vm.AlbumFilter = ((Track)((FrameworkContentElement)sender).DataContext).Album;

    private void ClearArtist_Click(object sender, RoutedEventArgs e) => _vm.ArtistFilter = null;

    private void ClearAlbum_Click(object sender, RoutedEventArgs e) => _vm.AlbumFilter = null;

    /// <summary>The binding has toggled IsLiked; the settings keep likes of songs outside this library too.</summary>
    private void Like_Click(object sender, RoutedEventArgs e)
    {
        var track = (Track)((FrameworkElement)sender).DataContext;
        _settings.Liked.RemoveAll(p => string.Equals(p, track.Path, StringComparison.OrdinalIgnoreCase));
        if (track.IsLiked) _settings.Liked.Add(track.Path);
        _settings.Save();
        _vm.ApplyFilter();
    }

    private void Theme_Click(object sender, RoutedEventArgs e)
    {
        var theme = (ThemeOption)((FrameworkElement)sender).DataContext;
        ThemeManager.Apply(theme);
        _settings.Theme = theme.Name;
        _settings.Save();
    }

    private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (LanguageBox.SelectedValue is not string code) return;
        Localizer.Instance.SetLanguage(code);
        _settings.Language = code;
        _settings.Save();
        _vm.OnCultureChanged();
    }

    // ---- Playback ----

    private void Song_DoubleClick(object sender, MouseButtonEventArgs e)
        => PlayTrack((Track)((FrameworkElement)sender).DataContext);

    private void SongList_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && SongList.SelectedItem is Track track) PlayTrack(track);
    }

    private void PlayTrack(Track track)
    {
        _vm.CurrentTrack = track;
        _vm.Position = TimeSpan.Zero;
        _player.Open(new Uri(track.Path));
        _player.Play();
        SetPlaying();
        if (_vm.TouchRecent(track.Path, MaxRecent))
        {
            _settings.Recent = _vm.RecentPaths.ToList();
            _settings.Save();
        }
    }

    private void SetPlaying()
    {
        _vm.IsPlaying = true;
        _positionTimer.Start();
        _smtc.SetPlaying();
    }

    /// <summary>Resumes the current song where it is; with none, starts the selected or the first shown one.</summary>
    private void Play()
    {
        if (_vm.CurrentTrack == null)
        {
            if ((SongList.SelectedItem as Track ?? _vm.FilteredTracks.FirstOrDefault()) is { } first) PlayTrack(first);
            return;
        }
        _player.Play();
        SetPlaying();
    }

    private void Pause()
    {
        _player.Pause();
        _vm.IsPlaying = false;
        _positionTimer.Stop();
        _smtc.SetPaused();
    }

    private void Stop()
    {
        _player.Stop();
        _vm.IsPlaying = false;
        _positionTimer.Stop();
        _vm.Position = TimeSpan.Zero;
        _smtc.SetStopped();
    }

    /// <summary>
    /// The song <paramref name="step"/> places away in the shown order; past either end it wraps
    /// only under Repeat All. Shuffle picks a random shown song for next.
    /// </summary>
    private Track? Neighbour(int step)
    {
        var shown = _vm.FilteredTracks;
        if (shown.Count == 0) return null;
        if (_vm.Shuffle && step > 0) return shown[_random.Next(shown.Count)];
        int i = _vm.CurrentTrack is { } current ? shown.IndexOf(current) : -1;
        if (i < 0) return shown[0];
        i += step;
        if (i >= 0 && i < shown.Count) return shown[i];
        return _vm.Repeat == RepeatMode.All ? shown[(i + shown.Count) % shown.Count] : null;
    }

    private void Next()
    {
        if (Neighbour(1) is { } track) PlayTrack(track);
    }

    private void Previous()
    {
        if (Neighbour(-1) is { } track) PlayTrack(track);
    }

    private void PlayPause_Click(object sender, RoutedEventArgs e)
    {
        if (_vm.IsPlaying) Pause();
        else Play();
    }

    private void Stop_Click(object sender, RoutedEventArgs e) => Stop();
    private void Next_Click(object sender, RoutedEventArgs e) => Next();
    private void Previous_Click(object sender, RoutedEventArgs e) => Previous();

    private void Repeat_Click(object sender, RoutedEventArgs e)
        => _vm.Repeat = _vm.Repeat switch
        {
            RepeatMode.None => RepeatMode.All,
            RepeatMode.All => RepeatMode.One,
            _ => RepeatMode.None
        };

    /// <summary>The timer's own updates arrive equal to PositionSeconds; any other value is the user seeking.</summary>
    private void Position_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (Math.Abs(e.NewValue - _vm.PositionSeconds) < 0.5) return;
        _player.Position = TimeSpan.FromSeconds(e.NewValue);
        _vm.Position = _player.Position;
    }

    private void Volume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        => _player.Volume = e.NewValue;

    /// <summary>The player knows the real length; a track whose tags gave none takes it too.</summary>
    private void Player_MediaOpened(object? sender, EventArgs e)
    {
        if (!_player.NaturalDuration.HasTimeSpan) return;
        _vm.Duration = _player.NaturalDuration.TimeSpan;
        if (_vm.CurrentTrack is { Duration: null } track) track.Duration = _vm.Duration;
    }

    private void Player_MediaEnded(object? sender, EventArgs e)
    {
        if (_vm.Repeat == RepeatMode.One)
        {
            _player.Position = TimeSpan.Zero;
            _player.Play();
        }
        else if (Neighbour(1) is { } next) PlayTrack(next);
        else Stop();
    }

    private void Player_MediaFailed(object? sender, ExceptionEventArgs e)
    {
        Stop();
        _vm.SetError(Localizer.Instance.T("PlaybackFailed", _vm.CurrentTrack?.DisplayTitle, e.ErrorException.Message));
    }
}
