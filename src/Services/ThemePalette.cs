using System.Windows.Media;

namespace BlueMusic.Services;

/// <summary>The colours of a theme apart from its accent, which ThemeOption holds.</summary>
public record ThemePalette(Color Background, Color Surface, Color Text, Color SecondaryText);
