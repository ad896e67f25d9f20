internal static partial class ContentTypes
{
    private const string OctetStream = "application/octet-stream";

    /// <summary>
    /// Backing field for ContentType; it stays null until the setter first runs.
    /// </summary>
    private static string contentType;

    private static readonly System.Collections.Generic.Dictionary<string, string> mimeTypes;

    internal static string ContentType
    {
        get
        {
            return contentType;
        }

        set
        {
            // A null value is replaced by the string that ResourceStrings.GetString returns.
            contentType = value ?? ResourceStrings.GetString("", 57691);
        }
    }
}
