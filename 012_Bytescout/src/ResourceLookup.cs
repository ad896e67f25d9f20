/// <summary>
/// Stand-in accessor for the library's hidden strings looked up by number. The texts stay
/// hidden: the placeholder "#" + id is returned.
/// </summary>
internal static class ResourceLookup
{
	internal static string GetString(int id)
	{
		return "#" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
