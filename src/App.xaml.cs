using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BlueMusic.Localization;
using BlueMusic.Services;

namespace BlueMusic;

public partial class App : Application
{
    private static AppSettings? _startupSettings;
    /// <summary>
    /// MinValue lets the first error always show a dialog.
    /// </summary>
    private DateTime _lastErrorDialogUtc = DateTime.MinValue;

    /// <summary>
    /// Hands the settings over once and clears them, so a second call returns null despite the
    /// non-null return type.
    /// </summary>
    internal static AppSettings TakeStartupSettings()
    {
        AppSettings? settings = _startupSettings;
        _startupSettings = null;
        return settings!;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        // Handlers are hooked before anything else so failures during the rest of startup still
        // reach the crash log.
        DispatcherUnhandledException += OnDispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += OnDomainUnhandledException;
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        base.OnStartup(e);
        // Load settings and apply the UI language before any window is
        // constructed, so every localised string is present from first paint.
        _startupSettings = AppSettings.Load();
        Localizer.Instance.SetLanguage(_startupSettings.Language);
        ThemeManager.ApplySettings(_startupSettings);
    }

    // Last-resort handler for exceptions that escape the dispatcher (an
    // async-void event handler, or a throw inside a render callback the
    // per-event guards cannot see). Without this the CLR aborts, the process
    // vanishes without a word, and nothing is written to disk.
    private void OnDispatcherUnhandledException(
        object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        CrashLog.Write("UI", e.Exception);
        e.Handled = true; // keep the app alive after logging

        // A storm of exceptions (e.g. a faulting render callback) must not
        // become a storm of modal dialogs.
        if ((DateTime.UtcNow - _lastErrorDialogUtc).TotalSeconds < 30) return;
        _lastErrorDialogUtc = DateTime.UtcNow;

        MessageBox.Show(
            Localizer.Instance.T("ErrorDialogBody", e.Exception.Message,
                                 CrashLog.LogPath),
            "BLUE MUSIC", MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    private void OnDomainUnhandledException(object sender,
                                            UnhandledExceptionEventArgs e)
    {
        // A thrown object that is not an Exception arrives here as null.
        CrashLog.Write("AppDomain", e.ExceptionObject as Exception);
    }

    private void OnUnobservedTaskException(object? sender,
                                            UnobservedTaskExceptionEventArgs e)
    {
        CrashLog.Write("Task", e.Exception);
        // Marks it observed so it is only logged, not escalated.
        e.SetObserved();
    }
}
