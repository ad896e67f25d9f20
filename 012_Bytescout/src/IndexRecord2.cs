/*
 * Exposes the word at offset 0 of a record as Index, read-only.
 */
using System;
using System.Runtime.CompilerServices;

internal class IndexRecord2 : BiffRecord2
{
	internal IndexRecord2(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal IndexRecord2(byte[] data) : this(data, 0u)
	{
	}

	public ushort Index
	{
		get
		{
			return ReadUInt16(0);
		}
	}
}
