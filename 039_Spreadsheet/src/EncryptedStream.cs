/*
 * Presents a base stream as a seekable stream whose contents pass through CryptoHelpers transforms
 * one 4096-byte block at a time. Only one block is held in memory: MoveTo writes it back if it
 * changed and loads the block holding the new position, so Read and Write only copy to and from
 * that buffer. Block data starts 8 bytes into the base stream. The logical length is taken from
 * the base stream at construction and passed to aacn when Flush finds it changed.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal class EncryptedStream : Stream
{
    private EncryptionParameters parameters;
    private Stream baseStream;

    /// <summary>
    /// Holds the block at index Position / 4096; blockDirty records whether it has changed since it
    /// was loaded.
    /// </summary>
    private byte[] block = new byte[4096];
    private long streamPosition = 0;
    /// <summary>
    /// Logical length, kept apart from the base stream's size, which SetLength and Flush round up
    /// to parameters.asek and offset by 8.
    /// </summary>
    private long streamLength = 0;
    private bool lengthChanged = false;
    private bool blockDirty = false;
    public override bool CanRead
    {
        get
        {
            return baseStream.CanRead;
        }
    }

    public override bool CanSeek
    {
        get
        {
            return baseStream.CanSeek;
        }
    }

    public override bool CanWrite
    {
        get
        {
            return baseStream.CanWrite;
        }
    }

    public override long Length
    {
        get
        {
            return streamLength;
        }
    }

    public override long Position
    {
        get
        {
            return streamPosition;
        }
        set
        {
            MoveTo(value, false);
        }
    }

    public EncryptedStream(EncryptionParameters parameters, Stream baseStream)
    {
        this.parameters = parameters;

        this.baseStream = baseStream;
        // An empty base stream is left untouched: the length stays 0 and the buffer starts as all
        // zeros.
        if (baseStream.Length > 0)
        {
            baseStream.Position = 0;
            streamLength = CryptoHelpers.aack(baseStream);
            // reload forces block 0 into the buffer even though Position is already 0.
            MoveTo(0, true);
        }
    }

    public override void SetLength(long value)
    {
        // Sizes the base stream to the new length rounded up to a multiple of parameters.asek,
        // plus the 8 leading bytes; the buffered block is not reloaded here.
        baseStream.SetLength(ToPhysicalOffset(AlignToBlock(value)));
        UpdateLength(value);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        if (origin == SeekOrigin.Begin)
        {
            Position = offset;
        }
        else if (origin == SeekOrigin.Current)
        {
            Position = Position + offset;
        }
        else if (origin == SeekOrigin.End)
        {
            Position = Length + offset;
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }

        return Position;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        int start = offset;

        // Clamps the request to the bytes left before Length, so a read at or past the end returns
        // 0.
        count = (int)Math.Min(count, Math.Max(0, Length - Position));

        while (count > 0)
        {
            int index = (int)(Position % block.Length);
            int length = Math.Min(block.Length - index, count);
            Buffer.BlockCopy(block, index, buffer, offset, length);
            // When the copy reaches a block boundary, this loads the next block before the next
            // chunk is copied.
            MoveTo(Position + length, false);
            offset += length;
            count -= length;
        }

        return offset - start;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        // Only the first chunk can start inside a block; later chunks start at offset 0 of the
        // block MoveTo just loaded.
        int index = (int)(Position % block.Length);
        while (count > 0)
        {
            int length = Math.Min(block.Length - index, count);
            Buffer.BlockCopy(buffer, offset, block, index, length);
            // The block is marked dirty before MoveTo, so leaving this block writes it back.
            blockDirty = true;
            MoveTo(Position + length, false);
            offset += length;
            count -= length;
            index = 0;
        }

        // Writing past the end grows Length; writing inside the stream never shrinks it.
        if (Position > Length)
        {
            UpdateLength(Position);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Flush();
        }
        base.Dispose(disposing);

    }

    public override void Flush()
    {
        if (blockDirty)
        {
            long position = Position;
            // Reloading the current block writes the dirty buffer back and then reads the same
            // block into the buffer again.
            MoveTo(position, true);
        }
        if (lengthChanged)
        {
            if (Length > 0)
            {
                long length = AlignToBlock(Length);
                baseStream.SetLength(ToPhysicalOffset(length));
                baseStream.Position = 0;
                CryptoHelpers.aacn(baseStream, Length);
            }
            else
            {
                // A zero length truncates the base stream completely, including the 8 leading
                // bytes, which matches the constructor's empty check.
                baseStream.SetLength(0);
            }
            lengthChanged = false;
        }
        baseStream.Flush();
    }

    private void UpdateLength(long value)
    {
        if (Length != value)
        {
            lengthChanged = true;
            streamLength = value;
        }
    }

    private long ToPhysicalOffset(long offset)
    {
        return offset + 8;
    }

    private long AlignToBlock(long value)
    {
        // Rounds up to a multiple of parameters.asek using integer division; with asek 16, a value
        // of 20 gives 35 / 16 = 2, so 32, and 32 stays 32.
        return (value + parameters.asek - 1) / parameters.asek * parameters.asek;
    }

    private void MoveTo(long newPosition, bool reload)
    {
        long oldBufferIndex = Position / block.Length;
        long newBufferIndex = newPosition / block.Length;

        // The buffer is swapped only when the block index changes or reload is set; a move within
        // one block only updates streamPosition.
        if (oldBufferIndex != newBufferIndex || reload)
        {
            ICryptoTransform encryptionTransform;
            // The buffer is run through aacw with the aacs transform and all 4096 bytes are
            // written at that block's offset; the read that follows then overwrites the buffer.
            if (blockDirty)
            {
                encryptionTransform = CryptoHelpers.aacs(parameters, (int)oldBufferIndex, 0);
                using (encryptionTransform)
                {
                    CryptoHelpers.aacw(encryptionTransform, block, 0, block.Length);
                }
                baseStream.Position = ToPhysicalOffset(oldBufferIndex * block.Length);
                baseStream.Write(block, 0, block.Length);
                blockDirty = false;
            }
            baseStream.Position = ToPhysicalOffset(newBufferIndex * block.Length);
            int count = baseStream.Read(block, 0, block.Length);
            // When fewer than 4096 bytes come back, the rest of the buffer is filled with random
            // bytes rather than keeping data from the previous block.
            if (count < block.Length)
            {
                byte[] pad = new byte[block.Length - count];
                RandomNumberGenerator.Create().GetBytes(pad);
                Array.Copy(pad, 0, block, count, pad.Length);
            }
            // Only the count bytes actually read go through the aacu transform; the random tail is
            // left as it is.
            using (encryptionTransform = CryptoHelpers.aacu(parameters, (int)newBufferIndex, 0))
            {
                CryptoHelpers.aacw(encryptionTransform, block, 0, count);
            }
        }
        streamPosition = newPosition;
    }
}
