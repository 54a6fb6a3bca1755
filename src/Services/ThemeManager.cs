/*
 * Keeps a fixed list of named theme options and writes the chosen one's colours into the
 * application resources as frozen brushes. ApplySettings turns the saved theme name into an
 * option, falling back to the first, and passes it to Apply. Apply replaces each brush and marks
 * exactly one option as current. Application.Current must already exist, so both must run after
 * the WPF application object is created.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace BlueMusic.Services;

/// <summary>
/// Puts the chosen theme's brushes into the application resources under fixed keys, so every
/// DynamicResource in the window follows a theme change at once.
/// </summary>
public static class ThemeManager
{
    /// <summary>The first one is the default.</summary>
    public static IReadOnlyList<ThemeOption> Themes { get; } = new[]
    {
        new ThemeOption("blue", "Blue",
            new ThemePalette(Color.FromRgb(0x0F, 0x1A, 0x2E), Color.FromRgb(0x18, 0x27, 0x42),
                             Color.FromRgb(0xE8, 0xEE, 0xF7), Color.FromRgb(0x93, 0xA4, 0xBF)),
            Color.FromRgb(0x2F, 0x80, 0xED), Color.FromRgb(0x56, 0x9B, 0xF2)),
        new ThemeOption("dark", "Dark",
            new ThemePalette(Color.FromRgb(0x16, 0x16, 0x16), Color.FromRgb(0x24, 0x24, 0x24),
                             Color.FromRgb(0xF0, 0xF0, 0xF0), Color.FromRgb(0x9E, 0x9E, 0x9E)),
            Color.FromRgb(0x1D, 0xB9, 0x54), Color.FromRgb(0x3C, 0xD3, 0x70)),
        new ThemeOption("light", "Light",
            new ThemePalette(Color.FromRgb(0xF5, 0xF7, 0xFA), Color.FromRgb(0xFF, 0xFF, 0xFF),
                             Color.FromRgb(0x1A, 0x1A, 0x1A), Color.FromRgb(0x5F, 0x6B, 0x7A)),
            Color.FromRgb(0x00, 0x67, 0xC0), Color.FromRgb(0x33, 0x85, 0xCD)),
    };

    /// <summary>
    /// The name comparison is ordinal and case-sensitive, so a null, unknown or differently cased
    /// name gives the first theme.
    /// </summary>
    public static void ApplySettings(AppSettings settings)
        => Apply(Themes.FirstOrDefault(t => t.Name == settings.Theme) ?? Themes[0]);

    public static void Apply(ThemeOption option)
    {
        // Application.Current is null when no WPF application is running, and this line then
        // throws.
        var resources = Application.Current.Resources;
        // A new brush object is stored under the same key rather than the old one being edited.
        // DynamicResource references pick up the replacement, and the frozen old brush could not
        // be edited anyway.
        resources["BackgroundBrush"] = Frozen(option.Palette.Background);
        resources["SurfaceBrush"] = Frozen(option.Palette.Surface);
        resources["TextBrush"] = Frozen(option.Palette.Text);
        resources["SecondaryTextBrush"] = Frozen(option.Palette.SecondaryText);
        resources["AccentBrush"] = Frozen(option.Accent);
        resources["AccentHoverBrush"] = Frozen(option.AccentHover);
        // Sets IsCurrent on the option passed in and clears it on the others, so the picker shows
        // a single selection.
        foreach (var theme in Themes) theme.IsCurrent = theme == option;
    }

    /// <summary>Frozen brushes are read-only and cheaper to render.</summary>
    private static SolidColorBrush Frozen(Color color)
    {
        var brush = new SolidColorBrush(color);
        // A frozen brush cannot change and can also be used from threads other than the one that
        // created it.
        brush.Freeze();
        return brush;
    }
}
