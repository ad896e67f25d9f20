using System.Collections.Generic;

/// <summary>
/// List helpers.
/// </summary>
internal static class ListUtils
{
	/// <summary>
	/// Whether the list holds the value, compared with the comparer (the default one when null).
	/// </summary>
	internal static bool Contains<T>(List<T> list, T value, IEqualityComparer<T> comparer)
	{
		if (comparer == null)
			comparer = EqualityComparer<T>.Default;
		foreach (T item in list)
		{
			if (comparer.Equals(item, value))
				return true;
		}
		return false;
	}
}
