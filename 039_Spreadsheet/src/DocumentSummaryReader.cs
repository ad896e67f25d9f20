/*
 * Converts between a document summary property set and a DocumentSummaryInformation object, in
 * both directions. A reader is built from stream sectors, from raw bytes, or from an object that
 * SerializeSummary first turns into bytes, so ReadSummary on that last kind reads back what was
 * written. ReadSummary walks the section's table of property id and offset pairs and decodes each
 * value from the shared raw buffer. It hands the vector values to GetHeadingPair and GetDocParts,
 * which call CheckLength before trusting a stored count or size. SerializeSummary builds the
 * property table and the value area as two separate byte lists, and each table entry records where
 * its value will land once both are joined behind a fixed header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Bytescout.MSCompoundFile;

/// <summary>
/// Reads and writes the document summary information property set.
/// </summary>
internal class DocumentSummaryReader : PropertySetReader
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentSummaryReader"/> class.
    /// </summary>
    /// <param name="s">The stream.</param>
    /// <param name="compoundFile">The compoundfile.</param>
    /// <param name="reference">The sector reference.</param>
    /// <param name="size">The size.</param>
    public DocumentSummaryReader(Stream s, EncryptionContext compoundFile, uint reference, uint size)
        : base(s, compoundFile, reference, size)
    {

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentSummaryReader"/> class.
    /// </summary>
    /// <param name="raw">The sector data.</param>
    public DocumentSummaryReader(byte[] raw) : base(raw)
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentSummaryReader"/> class.
    /// </summary>
    /// <param name="dsi">The DocumentSummaryInformation.</param>
    public DocumentSummaryReader(DocumentSummaryInformation dsi) : base(SerializeSummary(dsi))
    { }

    /// <summary>
    /// Gets the description of the document summary.
    /// </summary>
    /// <returns>The CompoundFile.DocumentSummaryInformation.</returns>
    public DocumentSummaryInformation ReadSummary()
    {            
        // Properties that are absent, or whose ids have no case below (such as 18, 25 or any id
        // above 29), leave the new object's fields as they start.
        DocumentSummaryInformation dsi = new DocumentSummaryInformation();
        uint sectionCount = SectionCount;
        // The header takes 28 bytes (byte order, version, OS version, 16-byte class id, section
        // count) and each section list entry 20 more (16-byte format id and 4-byte offset), so the
        // first section body starts at 28 + 20 = 48 with one section and at 68 with two; any count
        // other than one uses 68.
        int class_id_offset;
        if (sectionCount == 1)
            class_id_offset = 48;
        else
            class_id_offset = 68;
        
        // The section body begins with its 4-byte size, so the property count sits at +4 and the
        // id/offset table at +8, eight bytes per entry; each stored offset is relative to the
        // section start.
        uint propertyCount = BitConverter.ToUInt32(raw, class_id_offset + 4);
        // Entries are handled in table order, so a string stored before the codepage entry is
        // decoded as 1252; SerializeSummary writes the codepage entry first, so its own output is
        // decoded with the stored codepage.
        ushort codepage = 1252;
        // default value
        for (int i = 0; i < propertyCount; i++)
        {
            // Entry i sits at class_id_offset + 8 + 8*i: with one section, entry 2 has its id at
            // 48 + 8 + 16 = 72 and its offset at 76.
            uint dwPropertyTag = BitConverter.ToUInt32(raw, i * 8 + class_id_offset + 8);
            uint dwOffset = BitConverter.ToUInt32(raw, i * 8 + class_id_offset + 12);
            switch (dwPropertyTag)
            {
                // PIDDSI_CODEPAGE
                case 1:
                    // Each value starts with a 2-byte type and 2 padding bytes, so scalars are
                    // read at +4; the codepage is read unsigned, so 65001 survives here.
                    codepage = BitConverter.ToUInt16(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // PIDDSI_CATEGORY
                case 2:
                    // ReadStringValue decodes VT_LPSTR with the current codepage and VT_LPWSTR as
                    // UTF-16, and returns null for any other type.
                    dsi.Category = ReadStringValue((int)(dwOffset + class_id_offset), codepage);
                    break;
                // PIDDSI_PRESFORMAT
                case 3:
                    dsi.Presformat = ReadStringValue((int)(dwOffset + class_id_offset), codepage);
                    break;
                // PIDDSI_BYTECOUNT
                case 4:
                    dsi.Bytecount = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // PIDDSI_LINECOUNT
                case 5:
                    dsi.Linecount = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // PIDDSI_PARACOUNT
                case 6:
                    dsi.Paracount = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // PIDDSI_SLIDECOUNT
                case 7:                        
                    dsi.Slidecount = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // PIDDSI_NOTECOUNT
                case 8:                        
                    dsi.Notecount = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // PIDDSI_HIDDENCOUNT
                case 9:                        
                    dsi.Hiddencount = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // PIDDSI_MMCLIPCOUNT
                case 10:                        
                    dsi.Mmclipcount = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // PIDDSI_SCALE
                case 11:                        
                    // Booleans are read as 4 bytes and any nonzero value counts as true;
                    // WriteBoolProperty stores true as 65535 in 4 bytes.
                    dsi.Scale = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4)) != 0;
                    break;
                // PIDDSI_HEADINGPAIR
                case 12:
                
                    // Both vector readers return null for an unexpected value type, which
                    // SerializeSummary then treats as an absent property.
                    dsi.Headingpair = GetHeadingPair((int)(dwOffset + class_id_offset), codepage);
                    break;
                // PIDDSI_DOCPARTS
                case 13:                        
                    dsi.Docparts = GetDocParts((int)(dwOffset + class_id_offset), codepage);
                    break;
                // PIDDSI_MANAGER
                case 14:
                    dsi.Manager = ReadStringValue((int)(dwOffset + class_id_offset), codepage);
                    break;
                // PIDDSI_COMPANY
                case 15:
                    dsi.Company = ReadStringValue((int)(dwOffset + class_id_offset), codepage);
                    break;
                // PIDDSI_LINKSDIRTY
                case 16:
                    dsi.Linksdirty = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4)) != 0;
                    break;
                // PIDDSI_CCHWITHSPACES
                case 17:
                    dsi.Cchwithspaces = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // PIDDSI_SHAREDDOC
                case 19:
                    dsi.Shareddoc = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4)) != 0;
                    break;
                // 20
                case 20:
                    // Ids 20, 21 and 24 are matched, but their values are dropped.
                    break;
                // 21
                case 21:
                    break;
                // PIDDSI_HYPERLINKSCHANGED
                case 22:
                    dsi.Hyperlinkschanged = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4)) != 0;
                    break;
                // PIDDSI_VERSION
                case 23:
                    dsi.Version = BitConverter.ToInt32(raw, (int)(dwOffset + class_id_offset + 4));
                    break;
                // 24
                case 24:
                    break;
                // PIDDSI_CONTENTTYPE
                case 26:
                    dsi.Contenttype = ReadStringValue((int)(dwOffset + class_id_offset), codepage);
                    break;
                // PIDDSI_CONTENTSTATUS
                case 27:
                    dsi.Contentstatus = ReadStringValue((int)(dwOffset + class_id_offset), codepage);
                    break;
                // PIDDSI_LANGUAGE
                case 28:
                    dsi.Language = ReadStringValue((int)(dwOffset + class_id_offset), codepage);
                    break;
                // PIDDSI_DOCVERSION
                case 29:
                    dsi.Docversion = ReadStringValue((int)(dwOffset + class_id_offset), codepage);
                    break;
            }
        }
        // The cast to short turns 65001 into -535; SerializeSummary casts back with (ushort) and
        // recovers 65001.
        dsi.Codepage = (short)codepage;
        return dsi;            
    }

    /// <summary>
    /// Gets the heading pair.
    /// </summary>
    /// <param name="offset">The offset.</param>
    /// <param name="codepage">The codepage.</param>
    /// <returns>Array of heading pairs.</returns>
    private VtHeadingPair[] GetHeadingPair(int offset, ushort codepage)
    {
        // VT_VECTOR | VT_VARIANT
        short type = BitConverter.ToInt16(raw, offset);
        // Skips the 2-byte type and its 2 padding bytes.
        offset += 4;
        if (type == 4108)
        {
            // The stored count is in variants, two per pair, so 6 means 3 pairs; integer division
            // drops an odd final variant.
            uint NumPairs = BitConverter.ToUInt32(raw, offset) / 2;
            offset += 4;
            // each pair takes at least 12 bytes of the stream
            CheckLength(offset, (long)NumPairs * 12);

            // The array is allocated only after CheckLength, so a huge stored count throws
            // InvalidDataException before any memory is reserved.
            VtHeadingPair[] headings = new VtHeadingPair[NumPairs];

            for (int i = 0; i < NumPairs; i++)
            {
                headings[i] = new VtHeadingPair();

                // Each pair is a string variant (type, padding, size, characters) followed by an
                // integer variant, whose 4-byte type header is skipped by the +4 after the string.
                short srtType = BitConverter.ToInt16(raw, offset);
                offset += 4;

                uint srtSize = BitConverter.ToUInt32(raw, offset);
                offset += 4;

                if (srtType == 30)// VT_LPSTR
                {
                    // For VT_LPSTR, srtSize is a byte count that includes the terminator, and
                    // ReadCodepageString stops at the first zero byte; no padding follows,
                    // matching AddHeadingPairs.
                    CheckLength(offset, srtSize);
                    headings[i].headingString = ReadCodepageString(offset, srtSize, codepage);
                    // Example: "Sheets" written in 1252 has srtSize 7, so offset moves 7 + 4 = 11
                    // bytes and lands on headerParts.
                    offset += (int)srtSize + 4;
                }
                else if (srtType == 31)// VT_LPWSTR
                {
                    // For VT_LPWSTR, srtSize counts UTF-16 characters, so the byte length is
                    // doubled and checked as a long so the product cannot overflow.
                    CheckLength(offset, (long)srtSize * 2);
                    headings[i].headingString = ReadUnicodeString(offset, srtSize * 2);

                    // Pads the byte length to a multiple of 4: 5 characters are 10 bytes, 10 % 4 =
                    // 2, so 2 pad bytes; 4 characters are 8 bytes and need none.
                    uint bullshit = (((srtSize * 2) % 4) == 0) ? 0u : (4 - ((srtSize * 2) % 4));

                    // Skips the characters, the padding and the integer variant's type header: for
                    // 5 characters, offset advances 10 + 2 + 4 = 16.
                    offset += (int)srtSize * 2 + (int)bullshit + 4;
                }

                // headerParts is the 4-byte value of the integer variant; offset then points at
                // the next pair's string variant.
                headings[i].headerParts = BitConverter.ToInt32(raw, offset);
                offset += 4;
            }
            return headings;
        }
        else
        {
            // Any type other than VT_VECTOR | VT_VARIANT yields null rather than an empty array.
            return null;
        }        
    }

    /// <summary>
    /// Gets the doc parts.
    /// </summary>
    /// <param name="offset">The offset.</param>
    /// <param name="codepage">The codepage.</param>
    /// <returns>Array of doc parts.</returns>
    private string[] GetDocParts(int offset, ushort codepage)
    {
        // Reads the 16-bit vector type and skips its padding; value is the number of strings in
        // the vector.
        short type = BitConverter.ToInt16(raw, offset);
        offset += 4;
        uint value = BitConverter.ToUInt32(raw, offset);
        offset += 4;
        // each part takes at least 4 bytes of the stream
        CheckLength(offset, (long)value * 4);

        // The array is allocated before the type test, but only after CheckLength has bounded
        // value by the bytes that remain.
        string[] strs = new string[value];

        // VT_VECTOR | VT_LPSTR
        if (type == 4126)
        {
            for (int i = 0; i < value; i++)
            {
                // Each VT_LPSTR element is a 4-byte byte count followed by that many bytes,
                // terminator included and no padding, as AddStrings writes them; "Sheet1" in 1252
                // is stored with size 7, and the next element starts 4 + 7 = 11 bytes later.
                uint srtSize = BitConverter.ToUInt32(raw, offset);
                offset += 4;
                CheckLength(offset, srtSize);
                strs[i] = ReadCodepageString(offset, srtSize, codepage);
                offset += (int)srtSize;
            }
            return strs;
        }
        // VT_VECTOR | VT_LPWSTR
        if (type == 4127)
        {
            for (int i = 0; i < value; i++)
            {
                // In the wide form the element size counts characters, so the checked byte length
                // is twice the stored value.
                uint srtSize = BitConverter.ToUInt32(raw, offset);
                offset += 4;
                CheckLength(offset, (long)srtSize * 2);
                strs[i] = ReadUnicodeString(offset, srtSize * 2);
                // Here srtSize counts characters, as in heading pairs, so the byte length is
                // twice that, rounded up to 4.
                uint bullshit = (((srtSize * 2) % 4) == 0) ? 0u : (4 - ((srtSize * 2) % 4));
                offset += (int)(srtSize * 2 + bullshit);
            }
            return strs;
        }
        // Any other vector type yields null.
        return null;
    }

    /// <summary>
    /// Ensures that the given number of bytes is available in the stream data from the offset.
    /// </summary>
    /// <param name="offset">The offset.</param>
    /// <param name="length">The number of bytes.</param>
    private void CheckLength(int offset, long length)
    {
        // Widening to long keeps raw.Length - offset and the length from overflowing, and a
        // negative offset from casting a large uint is rejected; with raw.Length 100 and offset 90
        // only 10 bytes are allowed, so a length of 12 throws.
        if (offset < 0 || length < 0 || length > raw.Length - (long)offset)
            throw new InvalidDataException("Property value exceeds the property set data.");
    }

    /// <summary>
    /// Serializes DocumentSummaryInformation into property set data.
    /// </summary>
    /// <param name="dsi">The DocumentSummaryInformation.</param>
    /// <returns>The property set data.</returns>
    public static byte[] SerializeSummary(DocumentSummaryInformation dsi)
    {
        // Always writes a single-section set: a 28-byte header, one 20-byte section entry pointing
        // at offset 48, then the section body of size, count, property table and values.
        ByteList baResult = new ByteList();
        // Byte Order 
        baResult.AddRange(BitConverter.GetBytes((ushort)0xFFFE));
        // Version
        baResult.AddRange(BitConverter.GetBytes((ushort)0x0000));
        // OS Version
        baResult.AddRange(BitConverter.GetBytes((uint)0x00020006));
        // Class ID
        baResult.AddRange(BitConverter.GetBytes((ulong)0x00000000));
        // The two zero ulongs make up the 16-byte class id.
        baResult.AddRange(BitConverter.GetBytes((ulong)0x00000000));
        // # of Property Sets!
        baResult.AddRange(BitConverter.GetBytes((uint)1));
        // FMTID0 
        baResult.AddRange(BitConverter.GetBytes((uint)0xD5CDD502));
        // The format id is laid out as a uint, three ushorts and then six raw bytes, 16 bytes in
        // all.
        baResult.AddRange(BitConverter.GetBytes((ushort)0x2E9C));
        baResult.AddRange(BitConverter.GetBytes((ushort)0x101B));
        baResult.AddRange(BitConverter.GetBytes((ushort)0x9793));
        // Binary
        baResult.AddRange(new byte[] { 0x08, 0x00, 
                                  0x2B, 0x2C, 0xF9, 0xAE 
                    });
        // Offset 0
        baResult.AddRange(BitConverter.GetBytes((uint)48));

        // calculate properties count

        uint count = 0;

        // count must equal the number of properties written below, because it fixes where the
        // value area starts; this first increment is for the codepage, which is always written.
        count++;
        if (dsi.Category != null) count++;
        if (dsi.Presformat != null) count++;
        // Integers are written only when nonzero, and strings and arrays only when non-null, so
        // zero and null both mean absent on output.
        if (dsi.Bytecount != 0) count++;
        if (dsi.Linecount != 0) count++;
        if (dsi.Paracount != 0) count++;
        if (dsi.Slidecount != 0) count++;
        if (dsi.Notecount != 0) count++;
        if (dsi.Hiddencount != 0) count++;
        if (dsi.Mmclipcount != 0) count++;
        if (dsi.Headingpair != null) count++;
        if (dsi.Docparts != null) count++;
        if (dsi.Manager != null) count++;
        if (dsi.Company != null) count++;
        if (dsi.Cchwithspaces != 0) count++;
        // These five are always written: Version as 3, Scale and Shareddoc as false whatever dsi
        // holds, and Linksdirty and Hyperlinkschanged taken from dsi.
        count += 5;             // Scale
                                // Linksdirty
                                // Shareddoc
                                // HyperlinksChanged
                                // Version
        if (dsi.Contenttype != null) count++;
        if (dsi.Contentstatus != null) count++;
        if (dsi.Language != null) count++;
        if (dsi.Docversion != null) count++;
        // Values start after the 4-byte section size, the 4-byte count and 8 bytes per table
        // entry: with only Codepage and Company set, count is 1 + 1 + 5 = 7 and OffsetAdd is 8 +
        // 56 = 64.
        uint OffsetAdd = (8 + 8 * count);

        // Each Write or Add call appends a table entry holding OffsetAdd plus the current
        // baVals.Count, so the offsets are still right once the two lists are joined.
        ByteList baProps = new ByteList();
        ByteList baVals = new ByteList();

        // PIDDSI_CODEPAGE support
        if (dsi.Codepage != 0)
            WriteShortProperty(baProps, baVals, 1u, OffsetAdd, dsi.Codepage);
        else
        {
            // A zero codepage is written as 1252, and dsi.Codepage is set to match so that the
            // string properties below are encoded with it.
            WriteShortProperty(baProps, baVals, 1u, OffsetAdd, 1252);
            dsi.Codepage = 1252;
        }

        // PIDDSI_CATEGORY
        if (dsi.Category != null)
            WriteStringProperty(baProps, baVals, 2u, OffsetAdd, dsi.Category, (ushort)dsi.Codepage);

        // PIDDSI_PRESFORMAT
        if (dsi.Presformat != null)
            WriteStringProperty(baProps, baVals, 3u, OffsetAdd, dsi.Presformat, (ushort)dsi.Codepage);

        // PIDDSI_BYTECOUNT
        if (dsi.Bytecount != 0)
            WriteIntProperty(baProps, baVals, 4u, OffsetAdd, dsi.Bytecount);
        // PIDDSI_LINECOUNT
        if (dsi.Linecount != 0)
            WriteIntProperty(baProps, baVals, 5u, OffsetAdd, dsi.Linecount);
        // PIDDSI_PARACOUNT
        if (dsi.Paracount != 0)
            WriteIntProperty(baProps, baVals, 6u, OffsetAdd, dsi.Paracount);
        // PIDDSI_SLIDECOUNT
        if (dsi.Slidecount != 0)
            WriteIntProperty(baProps, baVals, 7u, OffsetAdd, dsi.Slidecount);
        // PIDDSI_NOTECOUNT
        if (dsi.Notecount != 0)
            WriteIntProperty(baProps, baVals, 8u, OffsetAdd, dsi.Notecount);
        // PIDDSI_HIDDENCOUNT
        if (dsi.Hiddencount != 0)
            WriteIntProperty(baProps, baVals, 9u, OffsetAdd, dsi.Hiddencount);
        // PIDDSI_MMCLIPCOUNT
        if (dsi.Mmclipcount != 0)
            WriteIntProperty(baProps, baVals, 10u, OffsetAdd, dsi.Mmclipcount);
         // PIDDSI_MANAGER
        if (dsi.Manager != null)
            WriteStringProperty(baProps, baVals, 14u, OffsetAdd, dsi.Manager, (ushort)dsi.Codepage);
        // PIDDSI_COMPANY
        if (dsi.Company != null)
            WriteStringProperty(baProps, baVals, 15u, OffsetAdd, dsi.Company, (ushort)dsi.Codepage);
        // PIDDSI_CCHWITHSPACES
        if (dsi.Cchwithspaces != 0)
            WriteIntProperty(baProps, baVals, 17u, OffsetAdd, dsi.Cchwithspaces);
        // PIDDSI_CONTENTTYPE
        if (dsi.Contenttype != null)
            WriteStringProperty(baProps, baVals, 26u, OffsetAdd, dsi.Contenttype, (ushort)dsi.Codepage);
        // PIDDSI_CONTENTSTATUS
        if (dsi.Contentstatus != null)
            WriteStringProperty(baProps, baVals, 27u, OffsetAdd, dsi.Contentstatus, (ushort)dsi.Codepage);
        // PIDDSI_LANGUAGE
        if (dsi.Language != null)
            WriteStringProperty(baProps, baVals, 28u, OffsetAdd, dsi.Language, (ushort)dsi.Codepage);
        // PIDDSI_DOCVERSION
        if (dsi.Docversion != null)
            WriteStringProperty(baProps, baVals, 29u, OffsetAdd, dsi.Docversion, (ushort)dsi.Codepage);
        // PIDDSI_VERSION
        WriteIntProperty(baProps, baVals, 23u, OffsetAdd, 3);
        // PIDDSI_SCALE
        WriteBoolProperty(baProps, baVals, 11u, OffsetAdd, false);
        // PIDDSI_LINKSDIRTY
        WriteBoolProperty(baProps, baVals, 16u, OffsetAdd, dsi.Linksdirty);
        // PIDDSI_SHAREDDOC
        WriteBoolProperty(baProps, baVals, 19u, OffsetAdd, false);
        // PIDDSI_HYPERLINKSCHANGED
        WriteBoolProperty(baProps, baVals, 22u, OffsetAdd, dsi.Hyperlinkschanged);
        // PIDDSI_DOCPARTS
        if(dsi.Docparts != null)
            AddStrings(baProps, baVals, 13u, OffsetAdd, dsi.Docparts, (ushort)dsi.Codepage);

        // PIDDSI_HEADINGPAIR
        if(dsi.Headingpair != null )
             AddHeadingPairs(baProps, baVals, 12u, OffsetAdd, dsi.Headingpair, (ushort)dsi.Codepage);

        // The section size counts the 8 bytes of its own size and count fields plus the table and
        // the values; with count 7 the table is 56 bytes.
        baResult.AddRange(BitConverter.GetBytes((uint)(baProps.Count + baVals.Count + 8)));
        baResult.AddRange(BitConverter.GetBytes((uint)count));
        // The table must come directly before the values, since OffsetAdd assumes the values start
        // right after it.
        baResult.AddRange(baProps.ToArray());
        baResult.AddRange(baVals.ToArray());

        return baResult.ToArray();
    }

    /// <summary>
    /// Adds the heading pairs.
    /// </summary>
    /// <param name="props">The props.</param>
    /// <param name="values">The values.</param>
    /// <param name="tag">The tag.</param>
    /// <param name="offset">The offset.</param>
    /// <param name="hpairs">The hpairs.</param>
    /// <param name="codepage">The codepage.</param>
    private static void AddHeadingPairs(ByteList props, ByteList values, uint tag, uint offset, VtHeadingPair[] hpairs, ushort codepage)
    {
        // type
        props.AddRange(BitConverter.GetBytes(tag));
        // offset
        props.AddRange(BitConverter.GetBytes((uint)(offset + values.Count)));
        // value type: VT_VECTOR | VT_VARIANT
        values.AddRange(BitConverter.GetBytes((ushort)4108));
        // padding
        values.AddRange(BitConverter.GetBytes((ushort)0x0000));
        // size
        values.AddRange(BitConverter.GetBytes((uint)(hpairs.Length * 2)));
        // The vector size is written as twice the pair count, which GetHeadingPair halves back;
        // each pair becomes a VT_LPSTR variant followed by a VT_I4 variant.
        for (int i = 0; i < hpairs.Length; i++)
        {
            // VT_LPSTR
            values.AddRange(BitConverter.GetBytes((ushort)30));
            // Two padding bytes complete the 4-byte type header of the string variant.
            values.AddRange(BitConverter.GetBytes((ushort)0x0000));
            // The length counts encoded bytes + 1 for the terminator. No padding is added after
            // the terminator.
            byte[] name = (codepage == 65001 ? Encoding.UTF8 : Encoding.GetEncoding(codepage)).GetBytes(hpairs[i].headingString);
            values.AddRange(BitConverter.GetBytes((uint)(name.Length + 1)));
            values.AddRange(name);
            // null terminator

            values.Add(0);
            // The value 3 is the VT_I4 type together with its two padding bytes, written as one
            // uint; GetHeadingPair skips it with its +4, so "Sheets" takes 4 + 4 + 7 + 4 + 4 = 23
            // bytes per pair.
            values.AddRange(BitConverter.GetBytes((uint)3));
            values.AddRange(BitConverter.GetBytes(hpairs[i].headerParts));
        }
    }

    /// <summary>
    /// Adds the strings.
    /// </summary>
    /// <param name="props">The props.</param>
    /// <param name="values">The values.</param>
    /// <param name="tag">The tag.</param>
    /// <param name="offset">The offset.</param>
    /// <param name="strs">The strs.</param>
    /// <param name="codepage">The codepage.</param>
    private static void AddStrings(ByteList props, ByteList values, uint tag, uint offset, string[] strs, ushort codepage)
    {
        // type
        props.AddRange(BitConverter.GetBytes(tag));
        // offset
        props.AddRange(BitConverter.GetBytes((uint)(offset + values.Count)));
        // value type: VT_VECTOR | VT_LPSTR
        values.AddRange(BitConverter.GetBytes((ushort)4126));
        // padding
        values.AddRange(BitConverter.GetBytes((ushort)0x0000));
        // count
        values.AddRange(BitConverter.GetBytes((uint)strs.Length));
        for (int i = 0; i < strs.Length; i++)
        {
            // As with heading pairs, the length is the encoded byte count + 1, and the strings are
            // left unpadded.
            byte[] part = (codepage == 65001 ? Encoding.UTF8 : Encoding.GetEncoding(codepage)).GetBytes(strs[i]);
            // Each part is stored as a byte count, the encoded bytes and a zero terminator, and
            // GetDocParts advances by exactly that count; codepage 65001 is encoded as UTF-8 and
            // any other codepage through Encoding.GetEncoding.
            values.AddRange(BitConverter.GetBytes((uint)(part.Length + 1)));
            values.AddRange(part);
            // null terminator
            values.Add(0);
        }
    }
}
