internal static partial class MimeTypeRegistry
{
    private const string DefaultMimeType = "application/octet-stream";
    /// <summary>
    /// Static backing field shared by all callers; it stays null until MimeType is first assigned.
    /// </summary>
    private static string mimeType;
    private static readonly System.Collections.Generic.Dictionary<string, string> mimeTypes;
    internal static string MimeType
    {
        get
        {
            return mimeType;
        }
        set
        {
            // A null value is not stored; a string looked up in StringTable is stored instead.
            mimeType = value ?? StringTable.GetString("", 63023);
        }
    }
}
