// Accessor of the program's hidden strings. The string table itself is not in the project's files,
// so each id gives a placeholder made from the id ("#36143"); the texts stay hidden.
internal static class StringTable
{
	public static string cyb(int id)
	{
		return "#" + id;
	}

	public static string Get(int id)
	{
		return "#" + id;
	}
}
