using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Media;
using Windows.Storage.Streams;
using BlueMusic.Models;

namespace BlueMusic.Services;

/// <summary>
/// Windows media controls.
///
/// Drives the system media overlay through SystemMediaTransportControls (SMTC):
/// enables the transport buttons, raises events when they are pressed, and keeps
/// the playback status and now-playing display up to date.
///
/// This class owns one SMTC instance bound to the window.
/// </summary>
public sealed class SmtcController : IDisposable
{
    private SystemMediaTransportControls? _smtc;
    private SystemMediaTransportControlsDisplayUpdater? _updater;
    private InMemoryRandomAccessStream? _thumbStream;

    /// <summary>Raised when the user presses a transport button.</summary>
    public event Action? PlayRequested;
    public event Action? PauseRequested;
    public event Action? NextRequested;
    public event Action? PreviousRequested;
    public event Action? StopRequested;

    /// <summary>True once Initialize() succeeded.</summary>
    public bool IsReady => _smtc != null;

    public string? LastError { get; private set; }

    /// <summary>
    /// Hooks the window. Returns false (with LastError set) when SMTC isn't
    /// available.
    /// </summary>
    public bool Initialize(IntPtr hwnd)
    {
        try
        {
            // If the lookup or any setup step throws, the catch clears both fields, so IsReady
            // stays false and every setter below becomes a no-op.
            _smtc = SmtcNativeInterop.GetForWindow(hwnd);
            _smtc.IsEnabled = true;
            _smtc.IsPlayEnabled = true;
            _smtc.IsPauseEnabled = true;
            _smtc.IsStopEnabled = true;
            _smtc.IsNextEnabled = true;
            _smtc.IsPreviousEnabled = true;
            _smtc.ButtonPressed += OnButtonPressed;

            _updater = _smtc.DisplayUpdater;
            _updater.Type = MediaPlaybackType.Music;
            _updater.Update();

            // Starts as Closed until the player reports a real state through SetPlaying, SetPaused
            // or SetStopped.
            _smtc.PlaybackStatus = MediaPlaybackStatus.Closed;
            LastError = null;
            return true;
        }
        catch (Exception ex)
        {
            // Keeps only the exception type and message; the caller decides whether to show it.
            LastError = ex.GetType().Name + ": " + ex.Message;
            _smtc = null;
            _updater = null;
            return false;
        }
    }

    private void OnButtonPressed(SystemMediaTransportControls sender,
        SystemMediaTransportControlsButtonPressedEventArgs args)
    {
        // Buttons other than these five are ignored, since only these are enabled in Initialize.
        switch (args.Button)
        {
            case SystemMediaTransportControlsButton.Play:     PlayRequested?.Invoke(); break;
            case SystemMediaTransportControlsButton.Pause:    PauseRequested?.Invoke(); break;
            case SystemMediaTransportControlsButton.Next:     NextRequested?.Invoke(); break;
            case SystemMediaTransportControlsButton.Previous: PreviousRequested?.Invoke(); break;
            case SystemMediaTransportControlsButton.Stop:     StopRequested?.Invoke(); break;
        }
    }

    public void SetPlaying()  { if (_smtc != null) _smtc.PlaybackStatus = MediaPlaybackStatus.Playing; }
    public void SetPaused()   { if (_smtc != null) _smtc.PlaybackStatus = MediaPlaybackStatus.Paused; }
    public void SetStopped()  { if (_smtc != null) _smtc.PlaybackStatus = MediaPlaybackStatus.Stopped; }

    /// <summary>
    /// Pushes the now-playing track (metadata + optional album art) to the overlay.
    /// The previous art stream is disposed only after the new one has been set.
    /// </summary>
    public void UpdateMetadata(Track? track, byte[]? albumArt = null)
    {
        if (_updater == null)
        {
            return;
        }

        if (track == null)
        {
            _updater.MusicProperties.Title = "";
            _updater.MusicProperties.Artist = "";
            _updater.MusicProperties.AlbumTitle = "";
        }
        else
        {
            _updater.MusicProperties.Title = track.DisplayTitle;
            _updater.MusicProperties.Artist = track.Artist ?? "";
            _updater.MusicProperties.AlbumTitle = track.Album ?? "";
        }

        // The old stream is kept in a local so it stays alive until Update() has switched the
        // overlay to the new art.
        var oldStream = _thumbStream;
        _thumbStream = null;
        // Cleared first so a track with no art, or art that fails to load, doesn't keep showing
        // the previous track's picture.
        _updater.Thumbnail = null;
        if (albumArt != null && albumArt.Length > 0)
        {
            try
            {
                var s = new InMemoryRandomAccessStream();
                // Blocks until the bytes are written, because the stream has to hold the whole
                // image before it is rewound and handed to the overlay.
                s.WriteAsync(albumArt.AsBuffer()).AsTask().GetAwaiter().GetResult();
                // Rewinds to the start, because writing leaves the position at the end and the
                // overlay would read nothing.
                s.Seek(0);
                // Stored before the thumbnail is set, so Dispose or the next update can release
                // it.
                _thumbStream = s;
                _updater.Thumbnail = RandomAccessStreamReference.CreateFromStream(s);
            }
            catch
            {
                // Bad art must never break the metadata update.
            }
        }

        _updater.Update();

        // Release last track's art only after the new one is in place.
        try { oldStream?.Dispose(); } catch { }
    }

    /// <summary>
    /// Safe to call more than once or after a failed Initialize, because every field is
    /// null-checked and then cleared.
    /// </summary>
    public void Dispose()
    {
        if (_smtc != null)
        {
            try
            {
                // Unhooks before disabling, so a late button press can't raise events on a
                // disposed controller.
                _smtc.ButtonPressed -= OnButtonPressed;
                _smtc.IsEnabled = false;
            }
            catch { }
            _smtc = null;
        }
        _updater = null;
        try { _thumbStream?.Dispose(); } catch { }
        _thumbStream = null;
    }
}
