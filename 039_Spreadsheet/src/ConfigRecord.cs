/*
 * Reads five 16-bit fields of a 10-byte-body record and builds one with three constant values, a
 * boolean and a count.
 */
using System;

internal class ConfigRecord : RecordBase
{
	internal ConfigRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal ConfigRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public ushort Row => ReadUInt16(0);

	public ushort Column => ReadUInt16(2);

	public ushort Span => ReadUInt16(4);

	/// <summary>
	/// True only when the stored word is exactly 1; any other nonzero value reads as false.
	/// </summary>
	public bool IsActive => ReadUInt16(6) == 1;

	public ushort Extent => ReadUInt16(8);

	public static byte[] BuildConfig(bool wantCustomBuiltins, ushort count)
	{
		int num = 10;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4192).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		BitConverter.GetBytes((ushort)9135).CopyTo(array, 4);
		BitConverter.GetBytes((ushort)5805).CopyTo(array, 6);
		BitConverter.GetBytes((ushort)200).CopyTo(array, 8);
		// The boolean is stored as a full 16-bit 0 or 1, which matches the exact-1 test in
		// IsActive.
		BitConverter.GetBytes((ushort)(wantCustomBuiltins ? 1u : 0u)).CopyTo(array, 10);
		BitConverter.GetBytes(count).CopyTo(array, 12);
		return array;
	}
}
