/*
 * Keeps its own copy of a byte array, plus an offset and a lock flag; a null array stays null.
 */
using System;

internal class ByteSnapshot {
	public byte[] Bytes;
	public Int32 Offset;
	/// <summary>
	/// Runs the copying constructor first, then sets the lock flag.
	/// </summary>
	public ByteSnapshot(byte[] a, Int32 b, Boolean c) : this (a, b) => IsLocked = c;
	public Boolean IsLocked = false;
	public ByteSnapshot(byte[] a, Int32 b) {
		while (true) {
			if (a == null) {
				Bytes = null;
				break;
			}

			Bytes = new byte[a.Length];
			Array.Copy(a, 0, Bytes, 0, a.Length);
			break;
		}
		Offset = b;
	}
}
