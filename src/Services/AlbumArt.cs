using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace BlueMusic.Services;

/// <summary>
/// A track's first embedded picture, as an image for the window and as bytes for the system
/// media overlay.
/// </summary>
public sealed class AlbumArt
{
    // Null is cached too, so a track without art isn't re-read on every play.
    private static readonly ConcurrentDictionary<string, AlbumArt?> Cache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Frozen, so the UI thread can use what a thread-pool load made.</summary>
    public BitmapImage Image { get; }
    public byte[] Bytes { get; }

    private AlbumArt(BitmapImage image, byte[] bytes)
    {
        Image = image;
        Bytes = bytes;
    }

    /// <summary>
    /// Null when the file has no picture. An unreadable file throws and is not cached, so a later
    /// load tries again.
    /// </summary>
    public static AlbumArt? Load(string path) => Cache.GetOrAdd(path, Read);

    private static AlbumArt? Read(string path)
    {
        using var file = TagLib.File.Create(path);
        var picture = file.Tag.Pictures?.FirstOrDefault();
        if (picture == null) return null;
        var bytes = picture.Data.Data;
        var image = new BitmapImage();
        image.BeginInit();
        // OnLoad decodes at once, so the stream isn't needed after EndInit.
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = new MemoryStream(bytes);
        image.EndInit();
        image.Freeze();
        return new AlbumArt(image, bytes);
    }
}
