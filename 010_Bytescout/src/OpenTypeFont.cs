/*
 * Parses a TrueType/OpenType font, or the first font of a collection, from a byte array into a
 * dictionary of table objects keyed by tag, and writes subset fonts from it. The constructor
 * passes the data to Construct, which reads the offset table and directory records. LoadTables
 * then builds and reads each required table in an order that lets later tables take values from
 * earlier ones. Metric accessors read tables from that dictionary and scale font units to 1000 per
 * em through ConvertValue. WriteSubset asks each loaded table for its subset bytes and writes the
 * offset table, the directory records and then the table bodies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

// Specification: https://www.microsoft.com/typography/otspec/otff.htm#otttables

internal class OpenTypeFont
{
    // entries
    private readonly Dictionary<string, TableRecord> _tables = new Dictionary<string, TableRecord>();

    // accessors

    public string FamilyName
    {
        // Each accessor looks its table up by tag and casts it with as; a missing tag throws
        // KeyNotFoundException, and a table of another type becomes null, so the member access
        // throws.
        get { return (_tables[StringDecryptor.DecryptString("", 59485)].Table as NameTable).FamilyName; }
    }

    public bool HasLongLocaOffsets
    {
        get { return (_tables[StringDecryptor.DecryptString("", 58339)].Table as HeadTable).HasLongLocaOffsets; }
    }

    public Rectangle Bounds
    {
        // Each of X, Y, Width and Height is scaled on its own, so Width and Height stay relative
        // sizes rather than corner positions.
        get { return ConvertRect((_tables[StringDecryptor.DecryptString("", 61133)].Table as HeadTable).GetBounds()); }
    }

    public int OriginX
    {
        // Unlike the other metrics this value is not scaled; the short cast keeps only the low 16
        // bits as a signed number.
        get { return (short)(_tables[StringDecryptor.DecryptString("", 61927)].Table as PostTable).Origin.X; }
    }

    public int Ascender
    {
        get { return ConvertValue((_tables[StringDecryptor.DecryptString("", 59378)].Table as HheaTable).Ascender); }
    }

    public int Descender
    {
        get { return ConvertValue((_tables[StringDecryptor.DecryptString("", 62109)].Table as HheaTable).Descender); }
    }

    public int DefaultAdvanceWidth
    {
        // Glyph 0 is asked for explicitly, so this is the width of the fallback glyph in 1000-unit
        // em space.
        get { return ConvertValue((_tables[StringDecryptor.DecryptString("", 60862)].Table as HmtxTable).GetAdvanceWidth(0)); }
    }

    // dictionary 
    protected Dictionary<string, TableRecord> Tables
    {
        get { return _tables; }
    }


    // constructor
    public OpenTypeFont(byte[] data, long offset)
    {
        // The offset is where the data array begins within the font file; LoadTables subtracts it
        // from each table record offset before reading.
        Construct(new BigEndianReader(data), offset);
    }

    #region Public functions
    public ushort GlyphIndex(char c)
    {
        return (_tables[StringDecryptor.DecryptString("", 61203)].Table as CmapTable).GetGlyphIndex(c);
    }
    public int GetCharWidth(char c)
    {
        // get the glyph id
        ushort glyphID = GlyphIndex(c);
        // An unmapped character gives glyph 0, and this returns 0 instead of the fallback glyph's
        // width, which DefaultAdvanceWidth reports.
        if (glyphID == 0)
            return 0;

        return ConvertValue((_tables[StringDecryptor.DecryptString("", 59446)].Table as HmtxTable).GetAdvanceWidth(glyphID));
    }

    public int GetGlyphWidth(int glyphID)
    {
        return ConvertValue((_tables[StringDecryptor.DecryptString("", 60464)].Table as HmtxTable).GetAdvanceWidth(glyphID));
    }

    public virtual ushort[] GetGlyphComponents(char c)
    {
        // get the glyph id
        ushort glyphID = GlyphIndex(c);
        // An unmapped character yields null rather than an empty array, so callers must check for
        // null.
        if (glyphID == 0)
            return null;

        // delegate functionality
        return (_tables[StringDecryptor.DecryptString("", 59554)].Table as GlyfTable).GetComponents(glyphID);
    }

    // writes a font file that holds the given glyphs only
    public virtual void WriteSubset(Stream stm, ushort[] glyphIDs, SubsetOptions subset)
    {
        // list of tables to include in the directory
        string[] tablePriorities =
        {
            StringDecryptor.DecryptString("", 63315), StringDecryptor.DecryptString("", 61105),
            StringDecryptor.DecryptString("", 63238), StringDecryptor.DecryptString("", 62872),
            StringDecryptor.DecryptString("", 61318), StringDecryptor.DecryptString("", 61114),
            StringDecryptor.DecryptString("", 61483), StringDecryptor.DecryptString("", 59660),
            StringDecryptor.DecryptString("", 58439)
        };
        // The directory size below uses the full list length, e.g. 9 tags give 12 + 16 * 9 = 156
        // bytes before the first table body.
        int tableCount = tablePriorities.Length;

        // offset table
        WriteOffsetTable(stm, 0x00010000);

        // table contents in the order of the directory
        byte[][] tableData = new byte[tableCount][];

        // data stream offset
        long tableOffset = 12 + 16 * tableCount;

        int index = 0;
        foreach (string tag in tablePriorities)
        {
            // skip not existent tables
            if (!_tables.ContainsKey(tag)) continue;

            TableRecord entry = _tables[tag];

            // the cmap needs to know what subset we are dealing with, the other tables just get the glyph ids
            byte[] data;
            // The cmap subset is driven by the subset options rather than the glyph id list, since
            // it maps characters rather than glyphs.
            if (entry.Table is CmapTable)
                data = (entry.Table as CmapTable).GetSubsetCMAP(subset);
            else
                data = entry.Table.GetSubsetTable(glyphIDs);

            // write the record of the table
            tableData[index] = data;
            entry.Length = data.Length;
            entry.Checksum = ComputeChecksum(data);
            entry.Offset = tableOffset;
            entry.WriteTableRecord(stm);
            // Offsets accumulate in directory order, e.g. a first table of 54 bytes at 156 puts
            // the next one at 210.
            tableOffset += data.Length;
            index++;
        }

        // write the actual table contents
        foreach (byte[] data in tableData)
        {
            // Bodies go out only after every record is written, so their positions match the
            // offsets just computed.
            stm.Write(data, 0, data.Length);
        }
    }

    #endregion

    #region Protected/internal
    //
    // Helper Function: Calculate checksum
    //
    protected uint ComputeChecksum(byte[] data)
    {
        // Only whole 4-byte big-endian words are summed; uint addition wraps on overflow, e.g.
        // bytes 00 00 00 01 00 00 00 02 give 3.
        BigEndianReader reader = new BigEndianReader(data);
        int dataLength = data.Length / 4;

        uint sum = 0;
        for (int i = 0; i < dataLength; i++)
            sum += (uint)reader.ReadInt32();

        return sum;
    }

    //
    // Helper function that creates and reads the tables in the order of their dependencies
    //
    protected virtual void LoadTables(List<TableRecord> tableEntries, BigEndianReader reader, long offset)
    {
        // list of tables
        string[] tablesOrder =
        {
            StringDecryptor.DecryptString("", 62220), StringDecryptor.DecryptString("", 63534),
            StringDecryptor.DecryptString("", 57745), StringDecryptor.DecryptString("", 57996),
            StringDecryptor.DecryptString("", 63507), StringDecryptor.DecryptString("", 63144),
            StringDecryptor.DecryptString("", 62229), StringDecryptor.DecryptString("", 63081),
            StringDecryptor.DecryptString("", 61580)
        };

        // The order matters: later constructors take head, maxp, hhea and loca values from tables
        // already in the dictionary.
        foreach (string tag in tablesOrder)
        {
            // find the specified table in the directory
            int index = FindTable(tableEntries, tag);
            // Every tag in the list is required; a font missing any one of them is rejected.
            if (index == -1) throw new FontFormatException();

            TableRecord cur = tableEntries[index];

            // create the table
            if (tag == StringDecryptor.DecryptString("", 62220))
            {
                cur.Table = new HeadTable();
            }
            else if (tag == StringDecryptor.DecryptString("", 63534))
            {
                cur.Table = new HheaTable();
            }
            else if (tag == StringDecryptor.DecryptString("", 57745))
            {
                cur.Table = new MaxpTable();
            }
            else if (tag == StringDecryptor.DecryptString("", 57996))
            {
                // The loca table needs the head table's offset format and the maxp glyph count, so
                // both must be read first.
                short indexToLocFormat = (_tables[StringDecryptor.DecryptString("", 62220)].Table as HeadTable).IndexToLocFormat;
                ushort numGlyphs = (_tables[StringDecryptor.DecryptString("", 57745)].Table as MaxpTable).NumGlyphs;
                cur.Table = new LocaTable(indexToLocFormat, numGlyphs);
            }
            else if (tag == StringDecryptor.DecryptString("", 63507))
            {
                cur.Table = new CmapTable();
            }
            else if (tag == StringDecryptor.DecryptString("", 63144))
            {
                // The glyf table is located through the offsets the loca table has just read.
                cur.Table = new GlyfTable((_tables[StringDecryptor.DecryptString("", 57996)].Table as LocaTable).Offsets);
            }
            else if (tag == StringDecryptor.DecryptString("", 62229))
            {
                ushort numGlyphs = (_tables[StringDecryptor.DecryptString("", 57745)].Table as MaxpTable).NumGlyphs;
                ushort numberOfHMetrics = (_tables[StringDecryptor.DecryptString("", 63534)].Table as HheaTable).NumberOfHMetrics;
                // Hmtx needs both counts to know how many full metrics precede the trailing left
                // side bearings.
                cur.Table = new HmtxTable(numberOfHMetrics, numGlyphs);
            }
            else if (tag == StringDecryptor.DecryptString("", 63081))
            {
                cur.Table = new NameTable();
            }
            else if (tag == StringDecryptor.DecryptString("", 61580))
            {
                cur.Table = new PostTable();
            }

            // the table must start after the font and its position and size must fit the reader
            if (cur.Offset < offset || cur.Offset - offset > int.MaxValue || cur.Length < 0 || cur.Length > int.MaxValue)
                throw new FontFormatException();

            // read table entries
            cur.Table.Read(reader, (int)(cur.Offset - offset), (int)cur.Length);

            // metrics are scaled by the units per em, which therefore cannot be zero
            if (cur.Table is HeadTable && (cur.Table as HeadTable).UnitsPerEm == 0)
                throw new FontFormatException();

            // Dictionary.Add throws if the tag is already present, so each table is stored once.
            _tables.Add(tag, cur);
        }
    }

    protected int FindTable(List<TableRecord> entries, string entry)
    {
        // A linear search; if the directory lists a tag twice, the first record wins.
        for (int i = 0; i < entries.Count; i++)
            if (entries[i].Tag == entry) return i;

        return -1;
    }

    //
    // Helper function: writes the offset table of a font file
    //
    protected void WriteOffsetTable(Stream stm, uint sfntVersion)
    {
        stm.Write(ByteConverter2.UInt32ToBytes(sfntVersion), 0, 4);

        int numTables = _tables.Count;
        stm.Write(ByteConverter2.UInt16ToBytes((ushort)numTables), 0, 2);

        // For 9 tables the power is 8, so searchRange is 128, entrySelector is 3 and rangeShift is
        // 144 - 128 = 16.
        uint power = HighestPowerOfTwo(numTables);
        uint searchRange = power * 16;
        stm.Write(ByteConverter2.UInt16ToBytes((ushort)searchRange), 0, 2);

        int entrySelector = (int)Math.Log(power, 2);
        stm.Write(ByteConverter2.UInt16ToBytes((ushort)entrySelector), 0, 2);

        int rangeShift = (int)(numTables * 16 - searchRange);
        stm.Write(ByteConverter2.UInt16ToBytes((ushort)rangeShift), 0, 2);
    }

    private void Construct(BigEndianReader reader, long offset)
    {
        // get to beginning of the file
        reader.Position = 0;

        // For a plain font these 4 bytes are the version, so the reader already sits at the table
        // count.
        uint sfnt = (uint)reader.ReadInt32();

        // a font collection: go to the offset table of the first font
        if (sfnt == 0x74746366)
        {
            Point version = new Point();
            version.X = reader.ReadInt16();
            version.Y = reader.ReadInt16();
            uint numFonts = (uint)reader.ReadInt32();
            uint firstFontOffset = (uint)reader.ReadInt32();
            if (firstFontOffset > int.MaxValue - 4)
                throw new FontFormatException();
            // The extra 4 bytes skip the first font's own version field, leaving the reader at its
            // table count.
            reader.Position = (int)firstFontOffset + 4;
        }

        // we first read the headers
        ushort numTables = (ushort)reader.ReadInt16();
        ushort searchRange = (ushort)reader.ReadInt16();
        ushort entrySelector = (ushort)reader.ReadInt16();
        ushort rangeShift = (ushort)reader.ReadInt16();

        // read all headers
        List<TableRecord> tableEntries = new List<TableRecord>();
        // Records are read back to back; a count of 0 gives an empty list, which LoadTables then
        // rejects.
        for (int i = 0; i < numTables; i++)
        {
            TableRecord tableEntry = new TableRecord();
            tableEntry.Read(reader);
            tableEntries.Add(tableEntry);
        }

        // now load the tables
        LoadTables(tableEntries, reader, offset);
    }

    // largest power of two that is not above the count, at least 2
    private uint HighestPowerOfTwo(int count)
    {
        uint power = 2;
        // Doubling stops before passing the count, e.g. 9 goes 2, 4, 8; a count below 4 stays at
        // 2.
        while (power * 2 <= count)
            power *= 2;

        return power;
    }

    // converts a value in font units to 1000 units per em
    private int ConvertValue(int value)
    {
        // Integer division truncates toward zero, e.g. 1024 units at 2048 per em give 500, and -3
        // gives -1.
        return value * 1000 / (_tables[StringDecryptor.DecryptString("", 57929)].Table as HeadTable).UnitsPerEm;
    }

    // rectangle conversion
    private Rectangle ConvertRect(Rectangle rect)
    {
        rect.X = ConvertValue(rect.X);
        rect.Y = ConvertValue(rect.Y);
        rect.Width = ConvertValue(rect.Width);
        rect.Height = ConvertValue(rect.Height);

        return rect;
    }
    #endregion
}
