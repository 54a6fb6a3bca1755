namespace BlueMusic.ViewModels;

/// <summary>Which slice of the library is shown in the song list.</summary>
public enum LibraryFilter
{
    All,
    Liked,
    Recent
}

public enum SortKey
{
    /// <summary>
    /// None leaves the incoming order; in Recent this keeps recency order.
    /// </summary>
    None,
    Title,
    Artist,
    Album,
    Duration
}

public enum GroupMode
{
    None,
    Artist,
    Album
}

public enum RepeatMode
{
    None,
    All,
    One
}
