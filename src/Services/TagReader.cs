/*
 * Reads tag metadata for a list of tracks on a worker thread. Entries whose size and last-write
 * time still match are taken from the cache, and the rest are read with TagLib. Changes are
 * gathered into batches of 40 and applied to the tracks through the WPF dispatcher, so this code
 * writes track properties only on the UI thread. After each full batch and at the end, it reports
 * progress and posts a callback. New entries are saved to the cache once at the end, and completed
 * is posted last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BlueMusic.Models;

namespace BlueMusic.Services;

/// <summary>
/// Reads tags on a background thread. Results are posted back onto the UI thread
/// in batches so tracks fill in live. Uses TagCache to avoid re-reading unchanged
/// files, and detects files that are gone from disk (moved/renamed/deleted) so the
/// UI can show them missing.
/// </summary>
public static class TagReader
{
    /// <param name="batchUpdated">called on the UI thread after each flushed batch.</param>
    /// <param name="progress">(done, total) callback, may be null.</param>
    public static Task ReadTagsAsync(IList<Track> tracks, TagCache cache,
        Action<int, int> progress, Action batchUpdated, Action completed,
        CancellationToken ct)
    {
        // Passing ct to Task.Run only prevents a task that has not started yet. Once the task is
        // running, cancellation is checked per track and breaks the loop, after which the final
        // flush, save and completion callback still run.
        return Task.Run(() =>
        {
            int total = tracks.Count;
            int done = 0;
            int cacheDirty = 0;
            int sinceFlush = 0;
            const int batchSize = 40;
            var pending = new List<(Track track, TagCache.TagEntry? entry, bool missing)>(batchSize);

            void Flush()
            {
                if (pending.Count == 0) return;
                // The batch is copied before clearing because the dispatcher runs the lambda
                // later, while the worker keeps refilling pending.
                var batch = pending.ToArray();
                pending.Clear();
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var (track, entry, missing) in batch)
                    {
                        if (missing)
                        {
                            track.IsMissing = true;
                            continue;
                        }
                        track.IsMissing = false;
                        if (entry == null) continue;
                        track.Title = entry.Title;
                        track.Artist = entry.Artist;
                        track.Album = entry.Album;
                        track.AlbumArtist = entry.AlbumArtist;
                        track.TrackNumber = entry.TrackNumber;
                        // Duration is filled only when the track has none, so a known duration is
                        // never overwritten by the tag's value.
                        if (entry.DurationSeconds > 0 && track.Duration == null)
                            track.Duration = TimeSpan.FromSeconds(entry.DurationSeconds);
                    }
                }));
            }

            foreach (var track in tracks)
            {
                if (ct.IsCancellationRequested) break;

                TagCache.TagEntry? entry = null;
                bool missing = false;
                try
                {
                    var fi = new FileInfo(track.Path);
                    if (!fi.Exists)
                    {
                        missing = true;
                    }
                    else
                    {
                        long size = fi.Length;
                        long mtime = fi.LastWriteTimeUtc.Ticks;

                        // A cached entry is reused only when both size and last-write ticks match
                        // exactly; any change forces a fresh tag read.
                        if (cache.Entries.TryGetValue(track.Path, out var cached)
                            && cached.Size == size && cached.Mtime == mtime)
                        {
                            entry = cached;
                        }
                        else
                        {
                            using var file = TagLib.File.Create(track.Path);
                            var performer = file.Tag.Performers?.FirstOrDefault();
                            // Falls back to the joined performer string when the first performer
                            // is null, empty or whitespace.
                            if (string.IsNullOrWhiteSpace(performer))
                                performer = file.Tag.JoinedPerformers ?? "";
                            var albumArtist = file.Tag.AlbumArtists?.FirstOrDefault();
                            if (string.IsNullOrWhiteSpace(albumArtist))
                                albumArtist = file.Tag.JoinedAlbumArtists ?? "";
                            entry = new TagCache.TagEntry
                            {
                                Size = size,
                                Mtime = mtime,
                                Title = file.Tag.Title ?? "",
                                Artist = performer ?? "",
                                Album = file.Tag.Album ?? "",
                                AlbumArtist = albumArtist ?? "",
                                TrackNumber = (int)file.Tag.Track,
                                DurationSeconds = file.Properties?.Duration.TotalSeconds ?? 0
                            };
                            // Writing into the shared cache bumps cacheDirty, which decides
                            // whether Save runs at the end.
                            cache.Entries[track.Path] = entry;
                            cacheDirty++;
                        }
                    }
                }
                catch
                {
                    entry = null; // keep whatever the track already had (filename)
                }

                if (missing)
                {
                    // A missing file is queued only if the track isn't already flagged, so
                    // repeated scans don't repost it.
                    if (!track.IsMissing) pending.Add((track, null, true));
                }
                else if (entry != null)
                {
                    // Only repost if something actually changed.
                    if (track.IsMissing || track.Title != entry.Title ||
                        track.Artist != entry.Artist || track.Album != entry.Album ||
                        track.AlbumArtist != entry.AlbumArtist ||
                        track.TrackNumber != entry.TrackNumber ||
                        (entry.DurationSeconds > 0 && track.Duration == null))
                    {
                        pending.Add((track, entry, false));
                    }
                }

                done++;
                // sinceFlush counts every processed track, not only queued ones. With 100 tracks,
                // progress is reported at 40 and 80, then at 100 after the loop.
                if (++sinceFlush >= batchSize)
                {
                    sinceFlush = 0;
                    progress?.Invoke(done, total);
                    Flush();
                    System.Windows.Application.Current?.Dispatcher.BeginInvoke(batchUpdated);
                }
            }

            Flush();
            progress?.Invoke(done, total);
            // Save writes the whole cache once, and only when at least one file was read from
            // disk.
            if (cacheDirty > 0) cache.Save();
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(completed);
        }, ct);
    }
}
