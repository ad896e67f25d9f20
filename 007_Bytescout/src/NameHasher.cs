/// <summary>
/// The 32-bit FNV-1a hash of a string, as used to dispatch on names in switch statements.
/// </summary>
internal static class NameHasher
{
	internal static uint Compute(string text)
	{
		uint hash = 2166136261u;
		if (text != null)
		{
			for (int i = 0; i < text.Length; i++)
				hash = (text[i] ^ hash) * 16777619u;
		}
		return hash;
	}

	internal static uint Hash(string text)
	{
		return Compute(text);
	}
}
