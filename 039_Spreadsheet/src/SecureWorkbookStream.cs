/*
 * Encrypts and decrypts a container that keeps several streams behind an encrypted table of
 * contents. The layout starts with an encrypted 8-byte header giving the table's offset and
 * length. The encrypted stream payloads come next, then the table, which is a 32-bit count
 * followed by one DirectoryEntry record per stream. Serialize writes the workbook's secure entries
 * and then the summary and document-summary streams, each encrypted with a key derived from its
 * stream id. Decrypt reverses this and sorts streams by name: the two summary streams go to
 * readers, the others to the entry and payload arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Bytescout.MSCompoundFile;
using System.IO;

using Bytescout.Spreadsheet;

class SecureWorkbookStream : EncryptionInfo
{
    /// <summary>
    /// These four fields are filled only by Decrypt and stay null until it runs.
    /// </summary>
    SummaryInformationStream summaryStream;
    DocumentSummaryReader documentSummaryReader;
    DirectoryEntry[] directoryEntries;
    byte[][] entryPayloads;
    public SecureWorkbookStream(Stream stream,
           EncryptionContext context,
           uint start,
           uint length
           )
           : base(stream, context, start, length)
    {
    }

    public SecureWorkbookStream(Workbook workbook)
    {
        RawData = Serialize(workbook);
        StartOffset = 0;
    }
    public void Decrypt(string path, uint keylength, byte[] key)
    {
        // One base key decrypts both the 8-byte header and the table; each payload uses a key
        // derived from its own StreamId.
        byte[] dec_key = KeyDerivation.DeriveBaseKey(2, keylength, key, path);
        byte[] myfile = new byte[8];

        byte[] mystream = RawData;

        byte[] buf = myfile;
        System.Array.Copy(mystream, 0, buf, 0, 8);
        buf = CipherUtil.Transform(dec_key, buf);

        uint offset = System.BitConverter.ToUInt32(buf, 0);

        uint num = System.BitConverter.ToUInt32(buf, 4);
        // Both values come from decrypted data, so they are checked against the buffer before
        // anything is copied.
        CheckRange(mystream, offset, num);
        buf = new byte[num];
        System.Array.Copy(mystream, (int)offset, buf, 0, (int)num);

        buf = CipherUtil.Transform(dec_key, buf);

        uint num_streams = System.BitConverter.ToUInt32(buf, 0);
        // A record with an empty name is 18 bytes (16 header bytes plus two), so this limits the
        // count by the table's size.
        if (num_streams > (uint)(buf.Length - 4) / 18u)
            throw new ArgumentOutOfRangeException(nameof(num_streams));
        int pos = 4;
        DirectoryEntry[] streams = new DirectoryEntry[num_streams];
        for (int i = 0; i < num_streams; i++)
        {
            streams[i] = new DirectoryEntry(buf, pos);
            // Records vary in length with their names, so each record's RecordLength moves pos to
            // the next one.
            pos += (int)streams[i].RecordLength;

            // The data range is checked before any branch copies the payload.
            CheckRange(mystream, streams[i].DataOffset, streams[i].DataSize);

            // The two summary streams are kept as parsed readers rather than as raw payloads.
            if (streams[i].Name == "\u0005SummaryInformation")
            {
                byte[] sumbuf = new byte[streams[i].DataSize];
                Array.Copy(mystream, (int)streams[i].DataOffset, sumbuf, 0, (int)streams[i].DataSize);

                dec_key = KeyDerivation.DeriveStreamKey(2, keylength, key, path, streams[i].StreamId);
                sumbuf = CipherUtil.Transform(dec_key, sumbuf);

                summaryStream = new SummaryInformationStream(sumbuf);
            }
            else if (streams[i].Name == "\u0005DocumentSummaryInformation")
            {
                byte[] sumbuf = new byte[streams[i].DataSize];
                Array.Copy(mystream, (int)streams[i].DataOffset, sumbuf, 0, (int)streams[i].DataSize);

                dec_key = KeyDerivation.DeriveStreamKey(2, keylength, key, path, streams[i].StreamId);
                sumbuf = CipherUtil.Transform(dec_key, sumbuf);

                documentSummaryReader = new DocumentSummaryReader(sumbuf);
            }
            else
            {
                // The arrays are created when the first other stream is met, sized to leave out
                // the two summary streams.
                if (directoryEntries == null)
                {
                    directoryEntries = new DirectoryEntry[num_streams - 2];
                    entryPayloads = new byte[directoryEntries.Length][];
                }

                directoryEntries[i] = streams[i];

                byte[] streambuf = new byte[streams[i].DataSize];
                Array.Copy(mystream, (int)streams[i].DataOffset, streambuf, 0, (int)streams[i].DataSize);

                dec_key = KeyDerivation.DeriveStreamKey(2, keylength, key, path, streams[i].StreamId);

                entryPayloads[i] = CipherUtil.Transform(dec_key, streambuf);
            }
        }
    }

    private static void CheckRange(byte[] source, uint offset, uint count)
    {
        // Widening to ulong stops the sum from wrapping: offset 0xFFFFFFF0 plus count 0x20 would
        // wrap to 0x10 in 32 bits and pass the check.
        if ((ulong)offset + count > (ulong)source.Length)
            throw new ArgumentOutOfRangeException(nameof(count));
    }

    public Bytescout.MSCompoundFile.SummaryInformation SummaryInformation
    {
        get
        {
            // Null until Decrypt has found a stream with this name.
            if (summaryStream != null) return summaryStream.ReadProperties();
            return null;
        }
    }
    public Bytescout.MSCompoundFile.DocumentSummaryInformation DocumentSummaryInformation
    {
        get
        {
            if (documentSummaryReader != null) return documentSummaryReader.ReadSummary();
            return null;
        }
    }

    public DirectoryEntry[] DirectoryEntries
    {
        get
        {
            if (directoryEntries != null) return directoryEntries;
            return null;
        }
    }
    public byte[][] EntryPayloads
    {
        get
        {
            if (entryPayloads != null) return entryPayloads;
            return null;
        }
    }

    public static byte[] Serialize(Bytescout.Spreadsheet.Workbook workbook)
    {
        ByteList data = new ByteList();
        ByteList toc_stream = new ByteList();
        // Stream ids count up from 0 across the secure entries and both summaries, and the final
        // value becomes the table's record count.
        int streamId = 0;
        if (workbook.SecureEntryPayloads != null)
        {
            for (int u = 0; u < workbook.SecureEntryPayloads.Length; u++)
            {
                // The workbook's own entry objects get their StreamId set, so serializing changes
                // them.
                workbook.SecureEntries[u].StreamId = (ushort)streamId;
                toc_stream.AddRange(workbook.SecureEntries[u].ToBytes());

                byte[] key = KeyDerivation.DeriveStreamKey(2, workbook.EncryptionKeyLength, workbook.EncryptionKeyBytes, workbook.Password, streamId);

                data.AddRange(CipherUtil.Transform(key, workbook.SecureEntryPayloads[u]));
                streamId++;
            }
        }

        byte[] corestream = SummaryInformationStream.BuildStream(workbook.Properties);
        DirectoryEntry toc_corestream = new DirectoryEntry(CompoundFile.StreamId.SummaryInformation);

        toc_corestream.StreamId = (ushort)streamId;
        // The 8 allows for the header inserted at the front at the end, so offsets refer to the
        // final buffer. For example, with no secure entries and a 100-byte transformed summary,
        // the summary starts at 8 and the document summary at 108.
        toc_corestream.DataOffset = (uint)(data.Count + 8);
        toc_corestream.DataSize = (uint)corestream.Length;

        toc_stream.AddRange(toc_corestream.ToBytes());

        byte[] key1 = KeyDerivation.DeriveStreamKey(2, workbook.EncryptionKeyLength, workbook.EncryptionKeyBytes, workbook.Password, streamId);

        data.AddRange(CipherUtil.Transform(key1, corestream));
        streamId++;


        byte[] externalstream = DocumentSummaryReader.SerializeSummary(workbook.DocumentProperties);
        DirectoryEntry toc_externalstream = new DirectoryEntry(CompoundFile.StreamId.DocumentSummmaryInformation);

        toc_externalstream.StreamId = (ushort)streamId;
        toc_externalstream.DataOffset = (uint)(data.Count + 8);
        toc_externalstream.DataSize = (uint)externalstream.Length;

        toc_stream.AddRange(toc_externalstream.ToBytes());

        byte[] key2 = KeyDerivation.DeriveStreamKey(2, workbook.EncryptionKeyLength, workbook.EncryptionKeyBytes, workbook.Password, streamId);

        data.AddRange(CipherUtil.Transform(key2, externalstream));
        streamId++;

        ByteList tmp = new ByteList();
        // The first header word is where the table will begin (data length plus the 8-byte
        // header). The second is the table's length, including the 4-byte count inserted next.
        tmp.AddRange(System.BitConverter.GetBytes((UInt32)(data.Count + 8)));
        tmp.AddRange(System.BitConverter.GetBytes((UInt32)(toc_stream.Count + 4)));

        // The count is put in front only after the length was taken, which is why 4 was added
        // above.
        toc_stream.InsertRange(0, System.BitConverter.GetBytes((UInt32)streamId));

        // The table and the header are both transformed with the key for stream id 0.
        byte[] tocenc = KeyDerivation.DeriveStreamKey(2, workbook.EncryptionKeyLength, workbook.EncryptionKeyBytes, workbook.Password, 0);

        data.AddRange(CipherUtil.Transform(tocenc, toc_stream.ToArray()));

        // The header goes to the front last, after every offset has been computed with the +8
        // allowance.
        data.InsertRange(0, CipherUtil.Transform(tocenc, tmp.ToArray()));

        return data.ToArray();
    }
}
