internal static partial class ContentTypes {
  private const string DefaultContentType = "application/octet-stream";

  /// <summary>
  /// This field keeps the local value of the property
  /// </summary>
  private static string mimeType;

  private static readonly System.Collections.Generic.Dictionary<string, string> contentTypesByExtension;

  internal static string MimeType { get => mimeType; set => mimeType = value ?? StringDecryptor.DecryptString("", 58186); }
}
