/// <summary>
/// Writes bytes one at a time into an array a subclass supplies through SetBuffer, counting down
/// free space; when the array fills, WriteByte returns whatever the subclass's TryFlush returns.
/// </summary>
internal abstract class BufferWriter
{
    private byte[] buffer;
    private int position;
    private int remaining;

    public abstract void Reset();

    public abstract bool TryFlush();

    public abstract void Finish();

    public virtual bool WriteByte(int a)
    {
        this.buffer[this.position] = (byte)a;
        this.position++;
        this.remaining--;
        if (this.remaining == 0)
        {
            return this.TryFlush();
        }
        return true;
    }

    protected void SetBuffer(byte[] a, int b)
    {
        this.buffer = a;
        // Writing starts at offset b; a 10-byte array with b of 4 leaves 6 bytes free.
        this.remaining = a.Length - b;
        this.position = b;
    }

    protected int Remaining
    {
        get
        {
            return this.remaining;
        }
    }
}
