/*
 * Carries the output stream, scratch buffers, an optional encryptor with the current object and
 * generation numbers, and the compression mode; copies of this struct share the same buffer and
 * stream instances.
 */
using System.IO;

internal struct WriteContext {
    public MemoryStream streamBuffer;

    public MemoryStream stringBuffer;

    public Stream output;

    public SecurityHandler encryptor;

    public int objectNumber;

    public int generation;

    public Bytescout.PDF.Compression compression;

    public bool RawKeys;

    internal WriteContext(Stream stream) {
        output = stream;
        streamBuffer = new MemoryStream();
        stringBuffer = null;
        encryptor = null;
        objectNumber = 0;
        generation = 0;
        compression = Bytescout.PDF.Compression.None;
        RawKeys = true;
    }
}
