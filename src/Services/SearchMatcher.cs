using System;
using System.Linq;

namespace BlueMusic.Services;

public static class SearchMatcher
{
    /// <summary>
    /// Splits at white space, so each word is matched on its own and blank text gives no terms.
    /// </summary>
    public static string[] Parse(string text)
        => text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// Every term must occur somewhere in the index, ignoring case, so more words narrow the list.
    /// </summary>
    public static bool Matches(string[] terms, string index)
        => terms.All(term => index.Contains(term, StringComparison.OrdinalIgnoreCase));
}
