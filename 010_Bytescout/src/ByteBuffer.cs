/*
 * Wraps a byte array and an offset; the three-argument constructor chains to the two-argument one,
 * which copies the data, and then sets IsEnabled.
 */
using System;

internal class ByteBuffer
{
    public byte[] Data;
    public int Offset;
    public ByteBuffer(byte[] data, int offset, bool isEnabled) : this(data, offset)
    {
        this.IsEnabled = isEnabled;
    }
    public bool IsEnabled = false;
    public ByteBuffer(byte[] data, int offset)
    {
        while (true)
        {
            if (data == null)
            {
                this.Data = null;
                break;
            }
            // Copies the array, so later writes to the caller's array do not reach Data; Offset is
            // stored unchecked against the length.
            this.Data = new byte[data.Length];
            Array.Copy(data, 0, this.Data, 0, data.Length);
            break;
        }
        this.Offset = offset;
    }
}
