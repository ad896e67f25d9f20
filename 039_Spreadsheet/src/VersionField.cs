/*
 * Reads a 32-bit value at a fixed offset in a byte array. The parameterless constructor makes its
 * own four-byte array holding the value 4, and ToBytes copies just those four bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

class VersionField
{
    byte[] data;
    int offset;
    /// <summary>
    /// Nothing is copied or checked here, so the offset must leave four bytes in the array by the
    /// time Value or ToBytes runs.
    /// </summary>
    public VersionField(byte[] data, int offset)
    {
        this.data = data;
        this.offset = offset;
    }

    public VersionField()
    {
        this.data = new byte[sizeof(UInt32)];
        this.offset = 0;

        System.BitConverter.GetBytes((UInt32)sizeof(UInt32)).CopyTo(this.data, 0);
    }

    public UInt32 Value
    {
        get { return System.BitConverter.ToUInt32(this.data, this.offset); }
    }

    public byte[] ToBytes()
    {
        byte[] ret = new byte[sizeof(UInt32)];
        Array.Copy(this.data, this.offset, ret, 0, sizeof(UInt32));

        return ret;
    }
}
