internal static partial class MimeTypes
{
	private const string DefaultBinaryType = "application/octet-stream";
	/// <summary>
	/// Static backing field shared by all callers; it stays null until the setter first runs.
	/// </summary>
	private static string contentType;
	private static readonly System.Collections.Generic.Dictionary<string, string> typesByExtension;

	internal static string ContentType
	{
		get
		{
			return contentType;
		}
		set
		{
			// A null assignment is not stored; the setter substitutes the string that
			// MessageCatalog.bcdp returns instead.
			contentType = value ?? MessageCatalog.bcdp("Ž[Zdƒ|kyzlw|¦€w~‹’‰Œ™Ÿ•´–œ§œ­³œ¦ª¸¬ ·³¿ÄÅÀÎÏÐÌÃÒ", 61768);
		}
	}
}
