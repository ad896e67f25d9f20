/// <summary>
/// Picks a handler from a scheme string. The scheme is upper-cased with the invariant culture,
/// mapped through a static alias table filled once in the static constructor, and the resulting
/// name is compared with names returned by StringDecryptor.DecryptString. The Request overloads
/// just pass request.argp through, and any unmatched name raises UnsupportedSchemeException.
/// </summary>
internal sealed class HandlerFactory
{
	private static readonly System.Collections.Hashtable aliases;

	private HandlerFactory()
	{
	}

	static HandlerFactory()
	{
		aliases = new System.Collections.Hashtable();
		// The table holds a single alias, keyed by KeyConstants.aaoq.argp.
		aliases[KeyConstants.aaoq.argp] = StringDecryptor.DecryptString("", 62503);
	}

	public static IHandler CreateFromRequest(Request request)
	{
		return CreateByScheme(request.argp);
	}

	public static IHandler CreateByScheme(string scheme)
	{
		string name = ResolveName(scheme);
		// Two distinct names both yield a PrimaryHandler.
		if (name == StringDecryptor.DecryptString("", 59499) || name == StringDecryptor.DecryptString("", 61592))
		{
			return new PrimaryHandler();
		}
		if (name == StringDecryptor.DecryptString("", 63595))
		{
			return new SecondaryHandler();
		}
		if (name == StringDecryptor.DecryptString("", 58682))
		{
			return new TertiaryHandler();
		}
		throw new UnsupportedSchemeException(StringDecryptor.DecryptString("", 57398) + scheme + StringDecryptor.DecryptString("", 58626));
	}

	public static IHandler CreateFromRequestAt(Request request, string location)
	{
		return CreateBySchemeAt(request.argp, location);
	}

	public static IHandler CreateBySchemeAt(string scheme, string location)
	{
		string name = ResolveName(scheme);
		// Only one name is accepted with a location; every other scheme throws.
		if (name == StringDecryptor.DecryptString("", 58609))
		{
			return new RouteHandler(location, new HandlerWrapper(new DefaultOptions()));
		}
		throw new UnsupportedSchemeException(StringDecryptor.DecryptString("", 60789) + scheme + StringDecryptor.DecryptString("", 63040));
	}

	public static string GetHandlerName(Request request)
	{
		// The key is request.argp as given, without upper-casing, so a key differing only in case
		// returns null.
		return (string)aliases[request.argp];
	}

	private static string ResolveName(string scheme)
	{
		// A null scheme throws a NullReferenceException here.
		string key = scheme.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		string name = (string)aliases[key];
		// A scheme with no alias resolves to its own upper-cased form.
		if (name == null)
		{
			name = key;
		}
		return name;
	}
}
