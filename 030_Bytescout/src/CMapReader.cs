/*
 * Parses the text of a PDF CMap into a table of byte-code-to-byte-code mappings, then decodes
 * input codes against it. The constructor normalizes line breaks first. Parse then reads the
 * ordering name, CMapType and code space width. After that it fills the one shared CMapTable from
 * the bfrange, cidchar, cidrange and bfchar sections. The table is sorted last, because every key
 * lookup is a binary search. DecodeNext takes bytes one at a time and resolves a code once
 * CodeSpaceWidth bytes have arrived, keeping a shift state between calls. Reverse lookups use the
 * table's value-sorted index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

class CMapReader
{
    /// <summary>
    /// Holds every mapping parsed from the text; Parse fills it and the constructor sorts it once.
    /// </summary>
    CMapTable table = new CMapTable();

    /// <summary>
    /// Number of bytes in one input code, taken from the largest upper bound of the code space
    /// ranges. If no ranges were found it stays 0, and DecodeNext never reaches its count check, so
    /// it always returns null.
    /// </summary>
    int codeSpaceWidth = 0;

    internal int CodeSpaceWidth
    {
        get { return codeSpaceWidth; }
        set { codeSpaceWidth = value; }
    }

    /// <summary>
    /// Byte width of mapped results, derived from the largest PdfUtil.fyl result over bfrange or
    /// bfchar keys.
    /// </summary>
    int resultWidth = 0;
    internal int ResultWidth
    {
        get { return resultWidth; }
        set { resultWidth = value; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    string name;
    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    /// <summary>
    /// Bytes received by DecodeNext since the last completed code.
    /// </summary>
    List<byte> pendingBytes = new List<byte>();
    /// <summary>
    /// Offset added to the first byte of a code that did not match directly. It persists across
    /// calls and is reset when a first byte falls below lastFirstByte.
    /// </summary>
    int byteShift = 0;
    /// <summary>
    /// Unshifted first byte of the last code that resolved; a lower byte later means the input has
    /// gone back to lower codes.
    /// </summary>
    int lastFirstByte = 0;

    internal int Count
    {
        get
        {
            if (table != null)
            {
                return table.Count;
            }

            return 0;
        }
    }

    /// <summary>
    /// Value read from /CMapType; when it is 2, an unmatched code decodes to the pair 0 and the
    /// last input byte.
    /// </summary>
    internal int CMapType = 0;

    /// <summary>
    /// Normalization runs first so the parsers see uniform CRLF breaks and separated tokens. Sort
    /// must follow Parse, since every table lookup is a binary search over sorted keys.
    /// </summary>
    public CMapReader(string text)
    {
        text = NormalizeLineBreaks(text);
        Parse(text);
        table.Sort();
    }

    /// <summary>
    /// Returns null when no one-byte key matches.
    /// </summary>
    public byte[] GetSingleByteMapping(byte value)
    {
        return table[new byte[] { value }];
    }

    public byte[] GetMapping(byte[] value)
    {
        return table[value];
    }

    /// <summary>
    /// The byte is searched as a two-byte target with a zero high byte, e.g. 0x41 is looked up as
    /// {0x00,0x41}.
    /// </summary>
    public byte[] GetReverseSingleByte(byte value)
    {
        return table.ReverseLookup(new byte[] { 0, value });
    }

    public byte[] GetReverseMapping(byte[] value)
    {
        return table.ReverseLookup(value);
    }

    /// <summary>
    /// Returns null until CodeSpaceWidth bytes have been added. It then tries, in order: the exact
    /// bytes; the bytes with leading zeros when they are shorter than the first table key; the
    /// first byte plus byteShift; and, for one-byte codes, successive increments up to a shift of
    /// 255. If every try fails, the result is {0, value} for CMapType 2 or the raw pending bytes
    /// otherwise.
    /// </summary>
    public ByteSnapshot DecodeNext(byte value)
    {
        pendingBytes.Add(value);

        if (pendingBytes.Count == codeSpaceWidth)
        {
            byte[] c = table[pendingBytes.ToArray()];

            // Keeps the unshifted first byte so lastFirstByte records the input value, not a
            // shifted one.
            byte d = pendingBytes[0];

            // The first entry holds the shortest key, because the key comparer sorts by length
            // first. E.g. pending {0x41} with a shortest key of two bytes becomes {0x00,0x41}.
            // After padding the count is no longer 1, so the increment loop below is skipped.
            if (c == null && table.Count > 0 && pendingBytes.Count < table.GetEntry(0).SourceBytes.Length)
            {
                for (int i = 0; i < table.GetEntry(0).SourceBytes.Length - pendingBytes.Count; i++)
                    pendingBytes.Insert(0, 0);

                c = table[pendingBytes.ToArray()];
            }

            if (c == null)
            {
                // A first byte below the last resolved one resets the shift, so a new run of codes
                // starts unshifted.
                if (pendingBytes[0] < lastFirstByte)
                {
                    byteShift = 0;
                    lastFirstByte = 0;
                }

                // Byte arithmetic wraps, e.g. 0xFE plus a shift of 3 gives 0x01.
                pendingBytes[0] = (byte)(pendingBytes[0] + byteShift);
                c = table[pendingBytes.ToArray()];
            }

            if (c != null)
                lastFirstByte = d;

            // Raises byteShift and the byte together. E.g. byte 0x10 misses, and then 0x11 misses,
            // and then 0x12 matches at shift 2. A following input 0x11 is not below 0x10, so the
            // step above shifts it straight to 0x13.
            while (c == null && pendingBytes.Count == 1 && byteShift < 255)
            {
                byteShift++;

                if (pendingBytes.Count == 1)
                    pendingBytes[0] = (byte)(pendingBytes[0] + 1);

                c = table[pendingBytes.ToArray()];
            }

            if (c != null)
                lastFirstByte = d;
            
            if (c == null)
            {
                if (CMapType == 2)
                {
                    c = new byte[] { 0, value };
                }
                else
                {
                    c = pendingBytes.ToArray();
                }
            }
 
            // Clearing here lets the next call start a new code.
            pendingBytes.Clear();

            // Length divided by two counts two-byte units in the result, so a one-byte result
            // gives 0.
            return new ByteSnapshot(c, c.Length / 2);
        }

        // More bytes are needed before the code is complete.
        return null;
    }

    /// <summary>
    /// Reads each cidchar block as alternating source and destination tokens. A space is added
    /// after each '&gt;' so that adjacent hex strings split into separate tokens. A destination
    /// that is not a hex string goes through ParseHex's two-byte branch.
    /// </summary>
    private void ParseCidChars(string text, string startToken, string endToken)
    {
        int pos = text.IndexOf(startToken);
        while (pos > -1)
        {
            int end = text.IndexOf(endToken, pos);

            string map = text.Substring(pos + startToken.Length, end - pos - startToken.Length);

            byte[] src = null;

            map = map.Replace(">", "> ");
            string[] bytes = map.Split(new char[] { '\n', '\r', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < bytes.Length; i += 2)
            {
                src = ParseHex(bytes[i]);
                byte[] dst = ParseHex(bytes[i + 1]);
                table.Add(src, dst);
            }

            // Searching from the end token moves on to the next block.
            pos = text.IndexOf(startToken, end);
        }
    }

    /// <summary>
    /// Each entry is three tokens: low code, high code and starting value. Every code from low to
    /// high is added with the value incremented in step. E.g. low 0x0010, high 0x0012 and start
    /// 0x0005 add 0010→0005, 0011→0006 and 0012→0007.
    /// </summary>
    private void ParseCidRanges(string text, string startToken, string endToken)
    {
        int pos = text.IndexOf(startToken);
        while (pos > -1)
        {
            int end = text.IndexOf(endToken, pos);

            string map = text.Substring(pos + startToken.Length, end - pos - startToken.Length);

            byte[] from = null;
            byte[] to = null;

            byte[] fromKey = null;

            // Spaces around both brackets separate tokens written with no gap between them.
            map = map.Replace(">", "> ").Replace("<", " <");
            string[] bytes = map.Split(new char[] { '\n', '\r', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < bytes.Length; i += 3)
            {
                from = ParseHex(bytes[i]);
                to = ParseHex(bytes[i + 1]);
                byte[] content = ParseHex(bytes[i + 2]);

                // A shorter value is left-padded with zeros to the key length, so Increment
                // carries at the same width. E.g. {0x05} with a two-byte key becomes {0x00,0x05}.
                if (content.Length < from.Length)
                {
                    byte[] paddedContent = new byte[from.Length];
                    content.CopyTo(paddedContent, from.Length - content.Length);
                    content = paddedContent;
                }

                // Each stored key is its own array, separate from the from variable that the loop
                // keeps replacing.
                fromKey = new byte[from.Length];
                Array.Copy(from, 0, fromKey, 0, fromKey.Length);

                table.Add(fromKey, content);

                // Stops when from reaches to. Bounds of different length, or a low bound above the
                // high one, add only the first entry.
                while (IsAscendingRange(from, to) && !BytesEqual(from, to))
                {
                    from = Increment(from);

                    fromKey = new byte[from.Length];
                    Array.Copy(from, 0, fromKey, 0, fromKey.Length);

                    content = Increment(content);
                    table.Add(fromKey, content);
                }
            }

            pos = text.IndexOf(startToken, end);
        }
    }

    /// <summary>
    /// Scans each bfrange block character by character; text between angle brackets forms a hex
    /// token. The first two tokens of an entry are the low and high codes. A third token starts a
    /// run that maps each code to that value incremented in step. A '[' instead collects a list of
    /// explicit values, one per code from the low code upward. The largest PdfUtil.fyl result over
    /// the added keys sets resultWidth.
    /// </summary>
    private void ParseBfRanges(string text, string startToken, string endToken)
    {
        int pos = text.IndexOf(startToken);

        // Tracks the largest fyl value across all blocks, not per block.
        int byteLength = 0;

        while (pos > -1)
        {
            int end = text.IndexOf(endToken, pos);

            string map = text.Substring(pos + startToken.Length, end - pos - startToken.Length);

            // True between '<' and '>', so only characters inside brackets are appended to key.
            bool collectingKey = false;

            System.Text.StringBuilder key = new System.Text.StringBuilder(8);
            byte[] fromKey = null;
            byte[] toKey = null;
            byte[] valueKey = null;
            int valueKeyByteLength = 0;

            List<byte[]> specificValues = new List<byte[]>();
            bool useSpecificValues = false;

            for (int i = 0; i < map.Length; i ++)
            {
                if (map[i] == '<')
                {
                    collectingKey = true;
                }
                else if (map[i] == '>')
                {
                    collectingKey = false;

                    // The order of tokens within an entry decides each token's role: low code,
                    // high code, then the value or the list items.
                    if (fromKey == null)
                    {
                        fromKey = ParseHex("<" + key.ToString() + ">");
                    }
                    else if (toKey == null)
                    {
                        toKey = ParseHex("<" + key.ToString() + ">");
                    }
                    else if (useSpecificValues)
                    {
                        specificValues.Add(ParseHex("<" + key.ToString() + ">"));
                    }
                    else
                    {
                        valueKey = ParseHex("<" + key.ToString() + ">");
                        table.Add(fromKey, valueKey);

                        valueKeyByteLength = PdfUtil.fyl(fromKey);
                        if (valueKeyByteLength > byteLength)
                            byteLength = valueKeyByteLength;

                        // Keys of unequal length are passed through PdfUtil.fyk first, because
                        // IsAscendingRange returns false for arrays of different length.
                        if (fromKey.Length != toKey.Length)
                        {
                            fromKey = PdfUtil.fyk(fromKey);
                            toKey = PdfUtil.fyk(toKey);
                        }

                        // E.g. low {0x20}, high {0x22} and value {0x00,0x41} add 20→0041, 21→0042
                        // and 22→0043.
                        while (IsAscendingRange(fromKey, toKey) && !BytesEqual(fromKey, toKey))
                        {
                            fromKey = Increment(fromKey);
                            valueKey = Increment(valueKey);
                            table.Add(fromKey, valueKey);

                            valueKeyByteLength = PdfUtil.fyl(fromKey);
                            if (valueKeyByteLength > byteLength)
                                byteLength = valueKeyByteLength;
                        }

                        // Reset so the next '<' starts a new entry.
                        fromKey = null;
                        toKey = null;
                        valueKey = null;
                    }
                    key = new System.Text.StringBuilder(8);
                }
                else if (map[i] == '[')
                {
                    useSpecificValues = true;
                }
                else if (map[i] == ']')
                {
                    useSpecificValues = false;

                    // Values are assigned in order, e.g. <01> <02> [<0041> <0042>] gives 01→0041
                    // and 02→0042.
                    for (int j = 0; j < specificValues.Count; j++)
                    {
                        table.Add(fromKey, specificValues[j]);

                        valueKeyByteLength = PdfUtil.fyl(fromKey);
                        if (valueKeyByteLength > byteLength)
                            byteLength = valueKeyByteLength;

                        fromKey = Increment(fromKey);
                    }

                    // After the list, fromKey must equal toKey or toKey + 1, so the list either
                    // covers the range or stops one short; otherwise an exception is thrown.
                    if (!BytesEqual(fromKey, toKey) && !BytesEqual(fromKey, Increment(toKey)))
                        throw new Exception();

                    fromKey = null;
                    toKey = null;
                    valueKey = null;
                    specificValues.Clear();
                }
                else if (collectingKey)
                {
                    key.Append(map[i]);
                }
            }

            pos = text.IndexOf(startToken, end);
        }

        // Maps the largest value to a byte count: below 0x100 gives 1, below 0x10000 gives 2,
        // below 0x1000000 gives 3, and anything else gives 4. E.g. 0x1234 gives 2.
        if (byteLength >= 0x00000100)
        {
            if (byteLength < 0x00010000)
            {
                resultWidth = 2;
            }
            else if (byteLength < 0x01000000)
            {
                resultWidth = 3;
            }
            else
            {
                resultWidth = 4;
            }
        }
        else
        {
            resultWidth = 1;
        }
    }

    /// <summary>
    /// Reads the header values first, then passes the whole text to each section parser in turn,
    /// all adding to the shared table. The bfchar entries are parsed inline at the end.
    /// </summary>
    private void Parse(string text)
    {
        int onOffset = text.IndexOf("/Ordering");
        if (onOffset > -1)
        {
            int off = onOffset;
            while (off > -1) 
            {
                // Takes the text from one character past "/Ordering" up to one character before
                // the next "def". The loop always exits on its first pass.
                name = text.Substring(off + 10, text.IndexOf("def", off + 9) - (off + 10) - 1).Trim();
                // off is reused here as an index into name rather than text; e.g. a value of (Abc)
                // yields Abc.
                off = name.IndexOf('(');

                if (off > -1)
                {
                    int off1 = name.IndexOf(')', off);
                    name = name.Substring(off + 1, off1 - off - 1);
                }
                break;
            }
        }

        int cmapOffset = text.IndexOf("/CMapType");
        if (cmapOffset > -1)
        {
            // Reads the single character 10 past the key, skipping one more if it is '(' or a line
            // break, so only a one-digit type is read. E.g. "/CMapType 2" gives 2.
            string v = text[cmapOffset + 10].ToString();
            if (v == "(" || v == "\n")
                v = text[cmapOffset + 11].ToString();

            CMapType = int.Parse(v);
        }

        List<string> bounds = new List<string>();
        int bcoff = text.IndexOf("begincodespacerange");
        int bvsmax = 0;

        if (bcoff > -1)
        {
            int ecoff = text.IndexOf("endcodespacerange");
            // The count is the token between the preceding space or newline and the keyword.
            int scoff = text.LastIndexOfAny(new char[] { '\n', ' ' }, bcoff - 2) + 1;
            int count = int.Parse(text.Substring(scoff, bcoff - scoff - 1));
            string csrm = text.Substring(bcoff, ecoff - bcoff);
            bool col = false;
            System.Text.StringBuilder def = new System.Text.StringBuilder(8);

            // Collects every hex token between the code space keywords; the tokens alternate
            // between low and high bounds.
            for (int i = 0; i < csrm.Length; i++)
            {
                if (csrm[i] == '<')
                {
                    col = true;
                }
                else if (csrm[i] == '>')
                {
                    col = false;
                    bounds.Add(def.ToString());
                    def = new System.Text.StringBuilder(8);
                }
                else if (col == true)
                {
                    def.Append(csrm[i]);
                }
            }

            if (bounds.Count > 1)
            {
                // Only odd positions, the high bounds, are checked. E.g. <00> <FF> gives 0xFF and
                // width 1, while <0000> <FFFF> gives 0xFFFF and width 2.
                for (int i1 = 1; i1 < bounds.Count; i1 += 2)
                {
                    int value = 0;
                    if (int.TryParse(bounds[i1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                    {
                        if (value > bvsmax)
                            bvsmax = value;
                    }
                }

                if (bvsmax < 0x00000100)
                   codeSpaceWidth = 1;
                else if (bvsmax < 0x00010000)
                   codeSpaceWidth = 2;
                else if (bvsmax < 0x01000000)
                   codeSpaceWidth = 3;
                else
                   codeSpaceWidth = 4;
            }
        }

        // The sections are parsed in this order into the same table. ParseBfRanges sets
        // resultWidth, which the bfchar pass below may override.
        ParseBfRanges(text, "beginbfrange", "endbfrange");
        ParseCidChars(text, "begincidchar", "endcidchar");
        ParseCidRanges(text, "begincidrange", "endcidrange");

        int ocoff = text.IndexOf("beginbfchar");
        int bytesLength = 0;
        int val = 0;
        // Each bfchar block holds pairs of hex tokens: the first of each pair is the source key
        // and the second is its value.
        while (ocoff > -1)
        {
            int ecoff = text.IndexOf("endbfchar", ocoff);
            // A block without a closing token ends the scan.
            if (ecoff == -1)
            {
                break;
            }
            string csrm = text.Substring(ocoff, ecoff - ocoff);

            bool col = false;
            System.Text.StringBuilder def = new System.Text.StringBuilder(8);

            byte[] fromKey = null;

            for (int i = 0; i < csrm.Length; i++)
            {
                if (csrm[i] == '<')
                {
                    col = true;
                }
                else if (csrm[i] == '>')
                {
                    col = false;

                    if (fromKey == null)
                    {
                       fromKey = ParseHex("<" + def.ToString() + ">");
                    }
                    else
                    {
                        table.Add(fromKey, ParseHex("<" + def.ToString() + ">"));

                        val = PdfUtil.fyl(fromKey);
                        if (val > bytesLength)
                            bytesLength = val;

                        fromKey = null;
                    }
                    def = new System.Text.StringBuilder(8);
                }
                else if (col == true)
                {
                    def.Append(csrm[i]);
                }
            }
            ocoff = text.IndexOf("beginbfchar", ecoff);
        }

        // Left unchanged when no bfchar key gave a positive fyl value, so the width from bfrange
        // stands.
        if (bytesLength > 0)
        {
            if (bytesLength < 0x00000100)
            {
                resultWidth = 1;
            }
            else if (bytesLength < 0x00010000)
            {
                resultWidth = 2;
            }
            else if (bytesLength < 0x01000000)
            {
                resultWidth = 3;
            }
            else
            {
                resultWidth = 4;
            }
        }
    }

    /// <summary>
    /// Adds one entry per space-separated value, starting at key and incrementing it. It stops at
    /// "]" or after the entry for lastKey. key is passed by ref, so the caller sees where the walk
    /// ended.
    /// </summary>
    private void AddValueSequence(string values, ref byte[] key, byte[] lastKey, CMapTable target)
    {
        string[] arr0 = values.Trim().Split(' ');
        foreach (string current in arr0)
        {
            string pos = current.Trim();
            if (pos == "]")
                return;

            target.Add(key, ParseHex(pos));
            if (BytesEqual(key, lastKey))
                break;
            key = Increment(key);
        }
    }

    /// <summary>
    /// Turns every line break into CRLF, moves the bfchar and endcmap keywords onto their own
    /// lines, and rejoins a '&gt;' that was split onto the next line. E.g. "&lt;0041\r\n&gt;"
    /// becomes "&lt;0041&gt;\r\n".
    /// </summary>
    private string NormalizeLineBreaks(string text)
    {
        string content = text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");

        content = content.Replace("beginbfchar<", "beginbfchar\n<");
        content = content.Replace(">endbfchar", ">\nendbfchar");
        content = content.Replace(">endcmap", ">\nendcmap").Replace("endcmap ", "endcmap\n").Replace(" endcmap", "\nendcmap");
        content = content.Replace(" endbfchar", "\nendbfchar");
        content = content.Replace("\r\n> <", "> <");
        content = content.Replace("\r\n><", ">\r\n<");
        content = content.Replace("\r\n>\r\n", ">\r\n");
        content = content.Replace("\r\n>\n", ">\r\n");
        content = content.Replace("\r\n> \r\n", ">\r\n");

        // The replacements above can leave bare LF, so uniform CRLF breaks are rebuilt once more.
        return content.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
    }

    /// <summary>
    /// Arrays of different length are never equal.
    /// </summary>
    private bool BytesEqual(byte[] left, byte[] right)
    {
        if (left.Length != right.Length)
        {
            return false;
        }
        for (int i = 0; i < left.Length; i++)
        {
            if (left[i] != right[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when both arrays have equal length and first is not above last in byte order; equal
    /// arrays count as ascending. E.g. {0x01,0xFF} to {0x02,0x00} is true.
    /// </summary>
    private bool IsAscendingRange(byte[] first, byte[] last)
    {
        if (first.Length != last.Length)
        {
            return false;
        }
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != last[i])
            {
                return first[i] < last[i];
            }
        }
        return true;
    }

    /// <summary>
    /// Returns a new array holding value plus one as a big-endian number and leaves the input
    /// unchanged. E.g. {0x00,0xFF} gives {0x01,0x00}, and {0xFF,0xFF} wraps to {0x00,0x00}.
    /// </summary>
    private byte[] Increment(byte[] value)
    {
        byte[] result = new byte[value.Length];
        byte[] source = value;

        Array.Copy(source, 0, result, 0, source.Length);

        bool flag = true;
        for (int i = result.Length - 1; i >= 0; i--)
        {
            if (flag)
            {
                // The carry continues only while a byte rolls over from 255.
                flag = result[i] + 1 == 256;
                result[i] = (byte)((result[i] + 1) & 255);
            }
            else
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Tokens for which PdfUtil.fyw with '&lt;' is true are read as hex digit pairs after
    /// PdfUtil.gda. Other tokens go through PdfUtil.fxd and become two bytes.
    /// </summary>
    private byte[] ParseHex(string text)
    {
        text = text.Trim();
        if (PdfUtil.fyw(text, '<'))
        {
            List<byte> list = new List<byte>();
            text = text.Replace(" ", "");
            text = PdfUtil.gda(text);
            for (int i = 0; i < text.Length; i += 2)
            {
                try
                {
                    int num = 2;
                    // An odd digit count leaves a final single digit that is parsed as one byte,
                    // e.g. the digits ABC give 0xAB and then 0x0C.
                    if (i + 2 > text.Length)
                        num = 1;

                    string pair = text.Substring(i, num);

                    // A "><" pair between joined tokens is skipped rather than parsed.
                    if (num == 2 && pair[0] == '>' && pair[1] == '<')
                        continue;

                    // Pairs that fail to parse are dropped by the empty catch, so the result can
                    // be shorter than half the text length.
                    list.Add((byte)int.Parse(text.Substring(i, num), System.Globalization.NumberStyles.AllowHexSpecifier));
                }
                catch
                {
                }
            }

            return list.ToArray();
        }

        // Keeps the two low-order bytes of the integer and reverses them to big-endian. On a
        // little-endian platform, 0x1234 gives {0x12,0x34}.
        byte[] arr0 = new byte[2];
        int int0 = PdfUtil.fxd(text);
        byte[] arr1 = BitConverter.GetBytes(int0);

        Array.Copy(arr1, 0, arr0, 0, arr0.Length);
        Array.Reverse(arr0);

        return arr0;
    }
}
