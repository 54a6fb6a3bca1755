/*
 * Decides whether a path is playable by checking its extension, case-insensitively, against a
 * fixed set of audio extensions.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BlueMusic.Services;

public static class SupportedFormats
{
    public static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".mp3", ".flac", ".wav", ".m4a", ".wma", ".aac", ".webm", ".opus"
    };

    public static bool IsSupported(string path) => Extensions.Contains(Path.GetExtension(path));
}
