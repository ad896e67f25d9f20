/*
 * Wraps a byte array so it can act as a dictionary key that is compared by content rather than by
 * reference. Equality first checks the lengths and then calls the C runtime memcmp over the whole
 * array. The hash folds every byte in order, so equal contents always give equal hashes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

[DebuggerDisplay("<{System.BitConverter.ToString(Bytes).Replace(\"-\", string.Empty)}>")]
class ByteKey
{
	internal readonly byte[] Bytes;
	private static readonly EqualityComparer<byte> ByteComparer = EqualityComparer<byte>.Default;

	[DllImport("msvcrt.dll", EntryPoint = "memcmp", CallingConvention=CallingConvention.Cdecl)]
	private static extern int MemCompare(byte[] first, byte[] second, long count);
	public ByteKey(byte[] bytes)
	{
		this.Bytes = bytes;
	}

	protected bool BytesEqual(ByteKey other)
	{
		return ((this.Bytes.Length == other.Bytes.Length) && (MemCompare(this.Bytes, other.Bytes, (long) this.Bytes.Length) == 0));
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (this == obj)
		{
			return true;
		}
		// The runtime types must match exactly, so an instance of a subclass never equals a plain
		// ByteKey.
		if (obj.GetType() != base.GetType())
		{
			return false;
		}
		return this.BytesEqual((ByteKey) obj);
	}

	public override int GetHashCode()
	{
		if (this.Bytes != null)
		{
			int hash = 0x11;
			for (int i = 0; i < this.Bytes.Length; i++)
			{
				byte value = this.Bytes[i];
				hash = (hash * 0x1f) + ByteComparer.GetHashCode(value);
			}
			return hash;
		}
		return 0;
	}
}
