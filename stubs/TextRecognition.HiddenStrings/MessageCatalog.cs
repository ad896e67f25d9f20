// Stand-in for the hidden-string accessor of 029 (its table is not in the tree). It decodes nothing:
// it returns the text it is given unchanged, or a placeholder made from the id when none is given.
internal static class MessageCatalog
{
	internal static string bcdp(string text, int id)
	{
		return GetString(text, id);
	}

	internal static string GetString(string text, int id)
	{
		return string.IsNullOrEmpty(text) ? "#" + id : text;
	}
}
