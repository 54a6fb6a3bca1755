using System;
using System.IO;

namespace BlueMusic.Services;

/// <summary>
/// Appends unhandled exceptions to %APPDATA%\BlueMusic\crash.log, so a failure leaves a trace on disk.
/// </summary>
public static class CrashLog
{
    private static readonly object WriteGate = new();

    public static string LogPath => AppSettings.DataPath("crash.log");

    /// <summary>
    /// Never throws, since it runs inside the last-resort handlers. AppDomain hands a thrown
    /// non-Exception in as null, which is noted instead.
    /// </summary>
    public static void Write(string source, Exception? exception)
    {
        try
        {
            var entry = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {source}: "
                        + (exception?.ToString() ?? "(no exception object)") + Environment.NewLine;
            lock (WriteGate) File.AppendAllText(LogPath, entry);
        }
        catch { }
    }
}
