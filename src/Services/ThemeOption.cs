/*
 * Holds one selectable theme: its name, label, palette and accent colors, a frozen brush of the
 * accent for drawing a swatch, and an IsCurrent flag that raises PropertyChanged so bound views
 * follow the selection.
 */
using System.Windows.Media;

namespace BlueMusic.Services;

public class ThemeOption : System.ComponentModel.INotifyPropertyChanged
{
    public string Name { get; }
    public string Label { get; }
    public ThemePalette Palette { get; }
    public Color Accent { get; }
    public Color AccentHover { get; }
    public SolidColorBrush AccentSwatchBrush { get; }
    private bool _isCurrent;
    /// <summary>
    /// The event fires only on a real change, so setting the same value again raises nothing.
    /// </summary>
    public bool IsCurrent { get => _isCurrent; set { if (_isCurrent != value) { _isCurrent = value; Notify(); } } }

    public ThemeOption(string name, string label, ThemePalette palette, Color accent, Color hover)
    {
        Name = name;
        Label = label;
        Palette = palette;
        Accent = accent;
        AccentHover = hover;
        AccentSwatchBrush = new SolidColorBrush(accent);
        // A frozen WPF brush is read-only and can be shared across threads.
        AccentSwatchBrush.Freeze();
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// CallerMemberName fills n with the caller's name, so the IsCurrent setter reports
    /// "IsCurrent".
    /// </summary>
    private void Notify([System.Runtime.CompilerServices.CallerMemberName] string n = "")
        => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(n));
}
