/*
 * Keeps one shared current content type string, static across the process, that callers read and
 * assign.
 */
using System.Collections.Generic;

internal static partial class ContentTypes
{
	private const string DefaultContentType = "application/octet-stream";

	private static string currentContentType;

	private static readonly Dictionary<string, string> contentTypesByKey;

	internal static string CurrentContentType
	{
		get
		{
			return currentContentType;
		}
		set
		{
			// A null assignment stores the result of Messages.arpk instead of the null.
			currentContentType = value ?? Messages.arpk("", 57404);
		}
	}
}
