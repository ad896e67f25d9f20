/*
 * Represents a record that says where referenced names live: an external workbook with sheet
 * names, the current workbook, an add-in or a link. A record is either parsed and classified from
 * file bytes in the (byte[], uint) constructor, or built as [430][body length][body], after which
 * ParseBody classifies the body again and reads any external sheet names. The kind decides which
 * properties return data: paths and display names only for Link and External, sheet counts only
 * for External and Internal. Name records and per-sheet record sets are attached afterwards, and
 * Serialize emits them after the record's own bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bytescout.Spreadsheet;

internal class SupBookRecord : RecordBase
{
    /// <summary>
    /// Values tested in the 16-bit field at body offset 2; ParseBody tests the same values written
    /// in decimal, 1025 and 14849.
    /// </summary>
    const ushort SelfMarker = 0x0401;
    const ushort AddInMarker = 0x3a01;
    private ushort sheetCount;
    private ushort marker;
    private string displayName;
    private NameKind kind;
    /// <summary>
    /// Filled only for External records; it stays null otherwise until AddName creates it.
    /// </summary>
    private StringList sheetNames = null;

    internal SupBookRecord(byte[] a)
        : this(a, 0)
    { }

    /// <summary>
    /// Records attached after this one; Serialize writes them in list order.
    /// </summary>
    internal NameList nameRecords = new NameList();
    internal IntKeyMap sheetRecords = new IntKeyMap();

    /// <summary>
    /// Parses a record from file bytes. The 16-bit field at body offset 0 is the sheet count and
    /// the one at offset 2 is tested against the markers. Test order matters, because an add-in has
    /// both one sheet and the add-in marker. A marker of 0 or above 255 that matches no other case
    /// throws.
    /// </summary>
    internal SupBookRecord(byte[] a, uint b)
        : base(a, b)
    {
        this.sheetCount = this.ReadUInt16(0);
        this.marker = this.ReadUInt16(2);

        if (this.sheetCount == 0)
            this.kind = NameKind.Link;
        else if (this.sheetCount == 1 && this.marker == AddInMarker)
            this.kind = NameKind.AddIn;
        else if (this.marker == SelfMarker)
            this.kind = NameKind.Internal;
        else if (this.marker > 0 && this.marker < 256)
        {
            // For external records the marker is taken as the display name's character count.
            this.kind = NameKind.External;
            this.sheetNames = new StringList();

            int start = this.BodyOffset + 4;

            this.displayName = StringCodec.ReadUnicodeChars(this.recordData, start, this.marker);
            // Bit 0 of the flag byte before the characters selects two bytes per character, and
            // the skip also counts that flag byte. Example: a 5-character single-byte name
            // advances start by 6.
            if ((this.recordData[start] & 0x01) == 0x01)
                start += this.displayName.Length * 2 + 1;
            else
                start += this.displayName.Length + 1;

            // Each sheet name is a 16-bit length, a flag byte and the characters, hence the extra
            // 3 bytes.
            for (int i = 0; i < this.sheetCount; i++)
            {
                this.sheetNames.Add(StringCodec.ReadOptionalString(this.recordData, start));
                if ((this.recordData[start + 2] & 0x01) == 0x01)
                    start += this.sheetNames[i].Length * 2 + 3;
                else
                    start += this.sheetNames[i].Length + 3;
            }
        }
        else
            throw new Exception("Slrf39:403.");
    }

    /// <summary>
    /// Builds an 8-byte Internal record for a given sheet count: the fixed value 430, body length
    /// 4, the count and SelfMarker.
    /// </summary>
    internal SupBookRecord(ushort a)
    {
        this.recordData = new byte[8];
        BitConverter.GetBytes((ushort)430).CopyTo(this.recordData, 0);
        BitConverter.GetBytes((ushort)4).CopyTo(this.recordData, 2);
        this.sheetCount = a;
        BitConverter.GetBytes(a).CopyTo(this.recordData, 4);
        this.marker = SelfMarker;
        BitConverter.GetBytes(this.marker).CopyTo(this.recordData, 6);
        this.kind = NameKind.Internal;
    }

    /// <summary>
    /// Only the add-in form can be built this way; any other kind throws.
    /// </summary>
    internal SupBookRecord(NameKind a)
    {
        if (a == NameKind.AddIn)
        {
            this.recordData = new byte[8];
            BitConverter.GetBytes((ushort)430).CopyTo(this.recordData, 0);
            BitConverter.GetBytes((ushort)4).CopyTo(this.recordData, 2);
            this.sheetCount = 1;
            BitConverter.GetBytes(this.sheetCount).CopyTo(this.recordData, 4);
            this.marker = AddInMarker;
            BitConverter.GetBytes(this.marker).CopyTo(this.recordData, 6);
            this.kind = NameKind.AddIn;
        }
        else
            throw new Exception("Slrf39:461.");
    }

    /// <summary>
    /// Builds a body from a path and every worksheet name of the workbook. The length and the 430
    /// value are inserted in front last, because the length must count the finished body.
    /// </summary>
    internal SupBookRecord(string a, Workbook b)
    {
        ByteList tp = new ByteList();

        tp.AddRange(BitConverter.GetBytes((ushort)b.Worksheets.Count));

        tp.AddRange(LinkPathRecord.EncodePath(a));
        for (int i = 0; i < b.Worksheets.Count; i++)
        {
            tp.AddRange(StringCodec.EncodeLengthPrefixed(b.Worksheets[i].Name));
        }

        tp.InsertRange(0, BitConverter.GetBytes((ushort)tp.Count));
        tp.InsertRange(0, BitConverter.GetBytes((ushort)430));

        this.recordData = tp.ToArray();

        this.ParseBody();
    }

    /// <summary>
    /// Same layout as the workbook builder, but with sheet names supplied by the caller.
    /// </summary>
    internal SupBookRecord(string a, StringList b)
    {
        this.nameRecords = new NameList();
        this.sheetRecords = new IntKeyMap();

        ByteList tp = new ByteList();

        tp.AddRange(BitConverter.GetBytes((ushort)b.Count));

        tp.AddRange(LinkPathRecord.EncodePath(a));

        for (int i = 0; i < b.Count; i++)
            tp.AddRange(StringCodec.EncodeLengthPrefixed(b[i]));

        tp.InsertRange(0, BitConverter.GetBytes((ushort)tp.Count));
        tp.InsertRange(0, BitConverter.GetBytes((ushort)430));

        this.recordData = tp.ToArray();

        this.ParseBody();
    }

    /// <summary>
    /// A zero sheet count makes ParseBody classify the result as Link.
    /// </summary>
    internal SupBookRecord(string a)
    {
        ByteList tp = new ByteList();

        tp.AddRange(BitConverter.GetBytes((ushort)0));

        tp.AddRange(LinkPathRecord.EncodePath(a));

        tp.InsertRange(0, BitConverter.GetBytes((ushort)tp.Count));
        tp.InsertRange(0, BitConverter.GetBytes((ushort)430));

        this.recordData = tp.ToArray();

        this.ParseBody();
    }

    /// <summary>
    /// Builds a record from reference text, and a single character selects the kind. Codes 0, 2 or
    /// 4 give an Internal record carrying the current workbook's sheet count, with the worksheet's
    /// workbook preferred. Code 58 gives an add-in record, and any other single character throws.
    /// </summary>
    internal SupBookRecord(char[] a, Workbook b, Worksheet c)
    {
        ByteList tp = new ByteList();

        if (a.Length == 1)
        {
            switch (a[0])
            {
                case (char)0:
                case (char)2:
                case (char)4:
                    {
                        this.kind = NameKind.Internal;
                        ushort i = 0;
                        if (c != null)
                            i = (ushort)c.Workbook.Worksheets.Count;
                        else if (b != null)
                            i = (ushort)b.Worksheets.Count;
                        tp.AddRange(BitConverter.GetBytes(i));
                        tp.AddRange(BitConverter.GetBytes(SelfMarker));
                    }
                    break;
                case (char)58:
                    {
                        this.kind = NameKind.AddIn;
                        tp.AddRange(BitConverter.GetBytes((ushort)1));
                        tp.AddRange(BitConverter.GetBytes(AddInMarker));
                    }
                    break;
                default:
                    throw new Exception("Slrf39:557.");
            }
        }
        else
        {
            // Text that contains character code 3 after its first character, and does not start
            // with code 1, becomes a Link record holding the whole text.
            if (a[0] != '\x01' && Array.IndexOf<char>(a, '\x03') > 0)
            {
                this.kind = NameKind.Link;
                tp.AddRange(BitConverter.GetBytes((ushort)0));
                tp.AddRange(StringCodec.EncodeLengthPrefixed(new string(a)));
            }
            else
            {
                // Text starting with character code 3 is split at the first ']'. The part before
                // it becomes the path; if a ']' exists, the rest, starting with the ']' itself,
                // becomes the single sheet name with a count of 1.
                if (a[0] == '\x03')
                {
                    StringBuilder sb = new StringBuilder(a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        if (a[i] == ']')
                            break;

                        sb.Append(a[i]);
                    }

                    tp.AddRange(StringCodec.EncodeLengthPrefixed(sb.ToString()));

                    if (sb.Length < a.Length)
                    {
                        tp.InsertRange(0, BitConverter.GetBytes((ushort)1));
                        StringBuilder sb2 = new StringBuilder();

                        for (int i = sb.Length; i < a.Length; i++)
                        {
                            sb2.Append(a[i]);
                        }
                        tp.AddRange(StringCodec.EncodeLengthPrefixed(sb2.ToString()));
                    }
                    else
                        tp.InsertRange(0, BitConverter.GetBytes((ushort)0));
                }
                else
                {
                    // Any other multi-character text is treated as a reference into this workbook.
                    this.kind = NameKind.Internal;
                    ushort i = 0;
                    if (c != null)
                        i = (ushort)c.Workbook.Worksheets.Count;
                    else if (b != null)
                        i = (ushort)b.Worksheets.Count;
                    tp.AddRange(BitConverter.GetBytes(i));
                    tp.AddRange(BitConverter.GetBytes(SelfMarker));
                }
            }
        }

        tp.InsertRange(0, BitConverter.GetBytes((ushort)tp.Count));
        tp.InsertRange(0, BitConverter.GetBytes((ushort)430));

        this.recordData = tp.ToArray();

        // ParseBody sets kind from the finished bytes in every branch, replacing the kind chosen
        // above.
        this.ParseBody();
    }

    /// <summary>
    /// Classifies the body like the file constructor, except that every marker matching neither
    /// constant counts as External. For External it skips the path using its 16-bit length at body
    /// offset 2 instead of storing a display name, so DisplayName falls back to WorkbookPath.
    /// </summary>
    internal void ParseBody()
    {
        ushort count = this.ReadUInt16(0);
        ushort flag = this.ReadUInt16(2);

        if (count == 0)
        {
            this.kind = NameKind.Link;
            return;
        }
        else
        {
            if (count == 1 && flag == 14849)
            {
                this.kind = NameKind.AddIn;
                return;
            }
            else
            {
                if (flag == 1025)
                {
                    this.kind = NameKind.Internal;
                    return;
                }
                else
                {
                    this.kind = NameKind.External;
                    this.sheetNames = new StringList();

                    int start = this.BodyOffset + 2;

                    // The skip covers the 2-byte length, the flag byte and the characters, whose
                    // width is selected by bit 0 of the flag.
                    if ((this.recordData[start + 2] & 0x01) == 0x01)
                        start += BitConverter.ToUInt16(this.recordData, start) * 2 + 3;
                    else
                        start += BitConverter.ToUInt16(this.recordData, start) + 3;

                    // SheetCount reads the count back from the bytes, which works because kind is
                    // now External.
                    for (int i = 0; i < this.SheetCount; i++)
                    {
                        this.sheetNames.Add(StringCodec.ReadOptionalString(this.recordData, start));
                        if ((this.recordData[start + 2] & 0x01) == 0x01)
                            start += this.sheetNames[i].Length * 2 + 3;
                        else
                            start += this.sheetNames[i].Length + 3;
                    }
                }
            }
        }
    }

    public NameKind Kind
    {
        get
        {
            return this.kind;
        }
    }

    /// <summary>
    /// For Link records the sheet part is the text after the first character code 3 in the path.
    /// Other kinds return the path unchanged, which is empty for Internal and AddIn.
    /// </summary>
    internal string SheetName
    {
        get
        {
            string name = this.WorkbookPath;

            if (this.kind == NameKind.Link)
            {
                int i = name.IndexOf('\x03');
                if (i > -1)
                    return name.Substring(i + 1);

                return name;
            }

            return name;
        }
    }

    /// <summary>
    /// Decoded on each access from the bytes after the sheet count; empty for Internal and AddIn.
    /// </summary>
    public string WorkbookPath
    {
        get
        {
            if (this.kind == NameKind.Link || this.kind == NameKind.External)
            {
                LinkPathRecord a = new LinkPathRecord(this.recordData, (uint)(this.bodyOffset + 0x02));
                return a.Text2;
            }
            return "";
        }
    }

    public string ResolveSheetName(string a)
    {
        if (this.kind == NameKind.Link || this.kind == NameKind.External)
        {
            LinkPathRecord b = new LinkPathRecord(this.recordData, (uint)(this.bodyOffset + 0x02));
            return b.ResolvePath(a);
        }
        return "";
    }

    /// <summary>
    /// Null for Internal and AddIn, so ResolveReference can only match Link or External entries by
    /// this value.
    /// </summary>
    public string DisplayName
    {
        get
        {
            if (this.kind == NameKind.Link || this.kind == NameKind.External)
            {
                if (this.displayName != null)
                    return this.displayName;
                else
                    return this.WorkbookPath;
            }
            return null;
        }
    }


    /// <summary>
    /// Reads and writes the count in the record bytes rather than in the sheetCount field. For Link
    /// and AddIn it reads 0 and ignores writes.
    /// </summary>
    public ushort SheetCount
    {
        get
        {
            if (this.kind == NameKind.External || this.kind == NameKind.Internal)
                return this.ReadUInt16(0);
            else
                return 0;
        }

        set
        {
            if (this.kind != NameKind.External && this.kind != NameKind.Internal)
                return;

            this.WriteUInt16(value, 0);
        }
    }


    public string GetName(int a)
    {
        if (this.kind == NameKind.External)
            return this.sheetNames[a];
        else
            return "";
    }

    /// <summary>
    /// Ignored for non-external kinds; the increment writes the new count into the record bytes.
    /// </summary>
    public void AddName(string a)
    {
        if (this.kind == NameKind.External)
        {
            if (this.sheetNames == null)
                this.sheetNames = new StringList();

            this.sheetNames.Add(a);
            this.SheetCount++;
        }
    }

    public void AddNameRecord(DefinedNameRecord a)
    {
        this.nameRecords.Add(a);
    }

    public DefinedNameRecord GetNameRecord(ushort a)
    {
        if (a < this.nameRecords.Count)
            return this.nameRecords[a];

        return null;
    }

    /// <summary>
    /// Keyed by PayloadSize; a second sheet with the same key is dropped, so the first one is kept.
    /// </summary>
    public void AddSheet(SheetInfoRecord2 a)
    {
        if (this.sheetRecords.ContainsKey(a.PayloadSize))
            return;

        this.sheetRecords.Add(a.PayloadSize, new RecordSet(a));
    }

    /// <summary>
    /// Adds to the set at the last position of sheetRecords, so at least one AddSheet call must
    /// come first.
    /// </summary>
    public void AddTokenToLastSheet(ArrayValuesRecord a)
    {
        this.sheetRecords.GetValueAt(this.sheetRecords.Count - 1).AddItem(a);
    }

    /// <summary>
    /// Output order is fixed: this record's bytes, then each name record, then each sheet's record
    /// set.
    /// </summary>
    internal byte[] Serialize()
    {
        ByteList tp = new ByteList();

        tp.AddRange(this.CopyRecordBytes());

        for (int i = 0; i < this.nameRecords.Count; i++)
            tp.AddRange(this.nameRecords[i].CopyRecordBytes());

        for (int i = 0; i < this.sheetRecords.Count; i++)
            tp.AddRange(this.sheetRecords.GetValueAt(i).ToBytes());

        return tp.ToArray();
    }
}
