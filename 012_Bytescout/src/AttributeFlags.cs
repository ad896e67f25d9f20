using System;

[Flags]
internal enum AttributeFlags : byte
{
	/// <summary>
	/// Byte flag set whose values 1, 2, 8 and 16 combine bitwise.
	/// </summary>
	Flag1 = 1,
	Flag2 = 2,
	Flag8 = 8,
	Flag16 = 16,
}
