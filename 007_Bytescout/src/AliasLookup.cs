internal static partial class AliasLookup
{
    private const string FallbackContentType = "application/octet-stream";
    private static string defaultContentType;

    private static readonly System.Collections.Generic.Dictionary<string, string> aliasTable;

    /// <summary>
    /// Backed by defaultContentType; reads return the field as it is.
    /// </summary>
    internal static string DefaultContentType
    {
        get { return defaultContentType; }
        // Null is never stored through this setter; it substitutes the string returned by
        // StringLookup.agku for these arguments.
        set { defaultContentType = (value != null) ? value : StringLookup.agku("-c;_lat.}l", 62198); }
    }
}
