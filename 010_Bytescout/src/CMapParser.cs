/*
 * Parses the text of a PDF CMap into a ByteCodeMap and then translates character codes through it.
 * The constructor normalizes line breaks and the spacing around hex strings. Parse then reads the
 * ordering name, the CMap type and the codespace ranges, and fills the map from the bfrange,
 * cidchar, cidrange and bfchar sections in that order, so a later section's entry for the same
 * code replaces an earlier one. CodeByteLength comes from the codespace ranges, and
 * ValueByteLength comes from the bfrange and bfchar keys. MatchCode is then fed one input byte per
 * call and holds partial codes in a shared buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

class CMapParser
{
    /// <summary>
    /// Filled only during construction by the Parse methods, then read by the lookup methods and
    /// MatchCode.
    /// </summary>
    private ByteCodeMap map = new ByteCodeMap();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int codeByteLength = 0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int valueByteLength = 0;
    /// <summary>
    /// Bytes received by MatchCode since the last resolved code. It is cleared after each code.
    /// </summary>
    private List<byte> buffer = new List<byte>();
    /// <summary>
    /// Shift added to the first byte of a code that is not found as received. It persists across
    /// MatchCode calls until a byte lower than lastSeed arrives.
    /// </summary>
    private int offset = 0;
    /// <summary>
    /// First byte, as received, of the last code that MatchCode resolved through the map.
    /// </summary>
    private int lastSeed = 0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string cmapName;
    /// <summary>
    /// Digit read after /CMapType, or 0 when that key is absent. MatchCode uses it only to choose
    /// the fallback for unmatched codes.
    /// </summary>
    internal int CMapType = 0;

    internal int CodeByteLength
    {
        get { return this.codeByteLength; }
        set { this.codeByteLength = value; }
    }

    internal int ValueByteLength
    {
        get { return this.valueByteLength; }
        set { this.valueByteLength = value; }
    }

    public string CMapName
    {
        get { return this.cmapName; }
        set { this.cmapName = value; }
    }

    internal int MappingCount
    {
        get
        {
            if (this.map != null)
            {
                return this.map.EntryCount;
            }
            return 0;
        }
    }

    /// <summary>
    /// All parsing happens here, so the instance is ready for lookups once the constructor returns.
    /// </summary>
    public CMapParser(string content)
    {
        content = this.NormalizeContent(content);
        this.Parse(content);
    }

    /// <summary>
    /// Matches only keys that are one byte long. A key stored as 00 41 is not found for 0x41.
    /// </summary>
    public byte[] LookupByte(byte code)
    {
        return this.map[new byte[] { code }];
    }

    public byte[] LookupBytes(byte[] code)
    {
        return this.map[code];
    }

    /// <summary>
    /// Pads the value with a leading zero, so 0x41 looks up the value 00 41.
    /// </summary>
    public byte[] ReverseLookupByte(byte value)
    {
        return this.map.ReverseLookup(new byte[] { 0, value });
    }

    public byte[] ReverseLookupBytes(byte[] value)
    {
        return this.map.ReverseLookup(value);
    }

    /// <summary>
    /// Returns null until CodeByteLength bytes are buffered. It then tries, in order: the buffer as
    /// is, the buffer with leading zeros, the first byte shifted by offset, and, for one-byte
    /// codes, successively higher first bytes. The first hit becomes the output.
    /// </summary>
    public ByteBuffer MatchCode(byte code)
    {
        this.buffer.Add(code);

        // Count is at least 1 after Add, so with CodeByteLength 0 every call returns null and the
        // buffer keeps growing.
        if (buffer.Count != CodeByteLength)
        {
            return null;
        }

        byte[] output = this.map[this.buffer.ToArray()];

        // Saved before the padding and offset steps below modify buffer[0].
        byte currSeed = buffer[0];
        // Example: with KeyLength 2 and CodeByteLength 1, a missing <41> is retried as <00 41>.
        if (output == null && map.EntryCount > 0 && buffer.Count < map.KeyLength)
        {
            for (int i = 0; i < map.KeyLength - buffer.Count; ++i)
                buffer.Insert(0, 0);

            output = this.map[this.buffer.ToArray()];
        }

        if (output == null)
        {
            // A byte below the last matched seed drops the running offset, so the shift is used
            // only while codes keep rising.
            if (buffer[0] < lastSeed)
            {
                offset = 0;
                lastSeed = 0;
            }
            // Example: offset 3 turns 0x41 into 0x44. Byte arithmetic wraps, so 0xFE plus 3
            // becomes 0x01.
            buffer[0] += (byte)offset;
            output = this.map[this.buffer.ToArray()];
        }
        if (output != null)
            lastSeed = currSeed;

        // Each step raises both offset and the byte by one until a key matches or offset reaches
        // 255. The raised offset stays in effect for later calls.
        while (output == null && buffer.Count == 1 && offset < 255)
        {
            offset++;
            if (buffer.Count == 1)
                buffer[0]++;
            output = this.map[this.buffer.ToArray()];
        }
        if (output != null)
            lastSeed = currSeed;

        if (output == null)
        {
            // Type 2 falls back to the raw code as the two bytes 00 and code. Other types return
            // the buffer, which may already carry the padding or offset added above.
            if (CMapType == 2)
            {
                output = new byte[2];
                output[0] = 0;
                output[1] = code;
            }
            else
                output = buffer.ToArray();
        }

        // Cleared so that the next call starts a new code.
        buffer.Clear();

        // The second argument is half the output length: 1 for a two-byte value, 0 for a one-byte
        // value.
        return new ByteBuffer(output, output.Length / 2);
    }

    /// <summary>
    /// Reads each begincidchar…endcidchar section as alternating code and value tokens. A space is
    /// added after every '&gt;' so that adjacent hex strings split apart. A decimal CID such as 65
    /// becomes 00 41 through ParseToken. A trailing unpaired token is ignored.
    /// </summary>
    private void ParseCidChars(string content, string beginToken, string endToken)
    {
        // The search resumes from the previous section's end, which is set at the bottom of the
        // body. A missing end token gives -1, and Substring then throws.
        for (int start = content.IndexOf(beginToken, StringComparison.Ordinal); start > -1; start = content.IndexOf(beginToken, start, StringComparison.Ordinal))
        {
            int end = content.IndexOf(endToken, start, StringComparison.Ordinal);
            string section = content.Substring(start + beginToken.Length, end - start - beginToken.Length);
            section = section.Replace(">", "> ");
            string[] tokens = section.Split(new char[] { '\n', '\r', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j + 1 < tokens.Length; j += 2)
            {
                byte[] key = this.ParseToken(tokens[j]);
                byte[] value = this.ParseToken(tokens[j + 1]);
                this.map.Add(key, value);
            }
            start = end;
        }
    }

    /// <summary>
    /// Each entry holds a low code, a high code and a starting CID. The CID is left-padded with
    /// zeros to the code's width, and every code from low to high is added with the CID stepped
    /// alongside. Example: &lt;0020&gt; &lt;0022&gt; 1 adds 0020→0001, 0021→0002 and 0022→0003.
    /// </summary>
    private void ParseCidRanges(string content, string beginToken, string endToken)
    {
        for (int start = content.IndexOf(beginToken, StringComparison.Ordinal); start > -1; start = content.IndexOf(beginToken, start, StringComparison.Ordinal))
        {
            int end = content.IndexOf(endToken, start, StringComparison.Ordinal);
            string section = content.Substring(start + beginToken.Length, end - start - beginToken.Length);
            section = section.Replace(">", "> ").Replace("<", " <");
            string[] tokens = section.Split(new char[] { '\n', '\r', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j + 2 < tokens.Length; j += 3)
            {
                byte[] bytesFrom = this.ParseToken(tokens[j]);
                byte[] bytesTo = this.ParseToken(tokens[j + 1]);
                byte[] value = this.ParseToken(tokens[j + 2]);

                if (value.Length < bytesFrom.Length)
                {
                    byte[] padded = new byte[bytesFrom.Length];
                    value.CopyTo(padded, bytesFrom.Length - value.Length);
                    value = padded;
                }
                byte[] key = new byte[bytesFrom.Length];
                Array.Copy(bytesFrom, 0, key, 0, key.Length);
                this.map.Add(key, value);
                // Precedes is false for bounds of unequal length, so such a range adds only its
                // first code.
                while (this.Precedes(bytesFrom, bytesTo))
                {
                    bytesFrom = this.Increment(bytesFrom);
                    key = new byte[bytesFrom.Length];
                    Array.Copy(bytesFrom, 0, key, 0, key.Length);
                    value = this.Increment(value);
                    this.map.Add(key, value);
                }
            }
            start = end;
        }
    }

    /// <summary>
    /// Scans each bfrange section character by character. The first two hex strings are the range
    /// bounds. A third hex string is the value for the low code and is incremented for each
    /// following code; alternatively, a bracketed list gives one value per code. Example:
    /// &lt;20&gt; &lt;22&gt; &lt;0041&gt; adds 20→0041, 21→0042 and 22→0043.
    /// </summary>
    private void ParseBfRanges(string content, string beginToken, string endToken)
    {
        // Largest PdfValueParser.goz result over every key added. It sets valueByteLength at the
        // end.
        int keyMaxLen = 0;
        for (int start = content.IndexOf(beginToken, StringComparison.Ordinal); start > -1; start = content.IndexOf(beginToken, start, StringComparison.Ordinal))
        {
            int end = content.IndexOf(endToken, start, StringComparison.Ordinal);
            string section = content.Substring(start + beginToken.Length, end - start - beginToken.Length);
            bool inHex = false;
            bool inArray = false;
            StringBuilder builder = new StringBuilder(8);
            byte[] rangeStart = null;
            byte[] rangeEnd = null;
            byte[] value = null;

            int currKeyLen = 0;

            List<byte[]> indexArray = new List<byte[]>();
            for (int j = 0; j < section.Length; j++)
            {
                if (section[j] == '<')
                {
                    inHex = true;
                }
                else if (section[j] == '>')
                {
                    inHex = false;
                    if (rangeStart == null)
                    {
                        rangeStart = this.ParseToken("<" + builder.ToString() + ">");
                    }
                    else
                    {
                        if (rangeEnd == null)
                        {
                            rangeEnd = this.ParseToken("<" + builder.ToString() + ">");
                        }
                        else
                        {
                            if (inArray)
                            {
                                indexArray.Add(this.ParseToken("<" + builder.ToString() + ">"));
                            }
                            else
                            {
                                value = this.ParseToken("<" + builder.ToString() + ">");
                                this.map.Add(rangeStart, value);

                                currKeyLen = PdfValueParser.goz(rangeStart);
                                if (currKeyLen > keyMaxLen)
                                    keyMaxLen = currKeyLen;

                                // Both bounds go through PdfValueParser.goy here. Without that
                                // step, Precedes would return false at once for unequal widths and
                                // only the first code would be added.
                                if (rangeStart.Length != rangeEnd.Length)
                                {
                                    rangeStart = PdfValueParser.goy(rangeStart);
                                    rangeEnd = PdfValueParser.goy(rangeEnd);
                                }
                                while (this.Precedes(rangeStart, rangeEnd))
                                {
                                    rangeStart = this.Increment(rangeStart);
                                    value = this.Increment(value);
                                    this.map.Add(rangeStart, value);

                                    currKeyLen = PdfValueParser.goz(rangeStart);
                                    if (currKeyLen > keyMaxLen)
                                        keyMaxLen = currKeyLen;
                                }
                                rangeStart = null;
                                rangeEnd = null;
                                value = null;
                            }
                        }
                    }
                    // Cleared after every '>' so the next hex string starts empty.
                    builder.Length = 0;
                }
                else if (section[j] == '[')
                {
                    inArray = true;
                }
                else if (section[j] == ']')
                {
                    // Assigns the bracketed values to consecutive codes from rangeStart. Example:
                    // <01> <03> [<41> <42> <43>] maps 01, 02 and 03, leaving rangeStart at 04.
                    inArray = false;
                    for (int k = 0; k < indexArray.Count; k++)
                    {
                        this.map.Add(rangeStart, indexArray[k]);
                        currKeyLen = PdfValueParser.goz(rangeStart);
                        if (currKeyLen > keyMaxLen)
                            keyMaxLen = currKeyLen;
                        rangeStart = this.Increment(rangeStart);
                    }
                    // After the array, rangeStart must equal rangeEnd or one past it. Otherwise an
                    // Exception is thrown and construction fails.
                    if (!this.ArraysEqual(rangeStart, rangeEnd) && !this.ArraysEqual(rangeStart, this.Increment(rangeEnd)))
                    {
                        throw new Exception();
                    }
                    rangeStart = null;
                    rangeEnd = null;
                    value = null;
                    indexArray.Clear();
                }
                else if (inHex)
                {
                    builder.Append(section[j]);
                }
            }
            start = end;
        }
        // Runs even when no bfrange section exists; keyMaxLen is then 0, giving 1. Parse may
        // replace the value later from the bfchar keys.
        if (keyMaxLen < 256)
            this.valueByteLength = 1;
        else if (keyMaxLen < 65536)
            this.valueByteLength = 2;
        else if (keyMaxLen < 16777216)
            this.valueByteLength = 3;
        else
            this.valueByteLength = 4;
    }

    private void Parse(string content)
    {
        // Takes the text between '/Ordering' and the next 'def', keeping only the part inside
        // parentheses if present. Example: '/Ordering (Identity) def' gives Identity.
        int orderingIndex = content.IndexOf("/Ordering", StringComparison.Ordinal);
        if (orderingIndex > -1)
        {
            int defIndex = content.IndexOf("def", orderingIndex + 9, StringComparison.Ordinal);
            this.cmapName = content.Substring(orderingIndex + 10, defIndex - orderingIndex - 11).Trim();
            orderingIndex = this.cmapName.IndexOf('(');
            if (orderingIndex > -1)
            {
                defIndex = this.cmapName.IndexOf(')', orderingIndex);
                this.cmapName = this.cmapName.Substring(orderingIndex + 1, defIndex - orderingIndex - 1);
            }
        }
        int index = content.IndexOf("/CMapType", StringComparison.Ordinal);
        if (index > -1)
        {
            // Reads the single character one place after the name, or the next one if that is '('
            // or a newline. Example: '/CMapType 2 def' gives 2. int.Parse throws if the character
            // is not a digit.
            string str = content[index + 10].ToString();
            if ((str == "(") || (str == "\n"))
            {
                str = content[index + 11].ToString();
            }
            this.CMapType = int.Parse(str);
        }
        List<string> list = new List<string>();
        int startIndex = content.IndexOf("begincodespacerange", StringComparison.Ordinal);
        if (startIndex > -1)
        {
            int endIndex = content.IndexOf("endcodespacerange", StringComparison.Ordinal);
            // The token just before begincodespacerange must parse as an integer, or int.Parse
            // throws.
            index = content.LastIndexOfAny(new char[] { '\n', ' ' }, startIndex - 2) + 1;
            int rangeCount = int.Parse(content.Substring(index, startIndex - index - 1));
            string section = content.Substring(startIndex, endIndex - startIndex);
            bool inHex = false;
            StringBuilder builder = new StringBuilder(8);
            for (int j = 0; j < section.Length; j++)
            {
                if (section[j] == '<')
                {
                    inHex = true;
                }
                else if (section[j] == '>')
                {
                    inHex = false;
                    list.Add(builder.ToString());
                    builder.Length = 0;
                }
                else if (inHex)
                {
                    builder.Append(section[j]);
                }
            }
            // Every second hex string is an upper bound. The largest bound, by value rather than
            // by digit count, sets codeByteLength. Example: <00> <FF> and <0000> <00FF> both give
            // 1, while <0000> <FFFF> gives 2. With fewer than two strings, codeByteLength stays 0.
            if (list.Count > 1)
            {
                int maxCode = 0;
                for (int k = 1; k < list.Count; k += 2)
                {
                    int code = 0;
                    if (int.TryParse(list[k], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code) && (code > maxCode))
                    {
                        maxCode = code;
                    }
                }
                if (maxCode < 0x100)
                {
                    this.codeByteLength = 1;
                }
                else if (maxCode < 0x10000)
                {
                    this.codeByteLength = 2;
                }
                else if (maxCode < 0x1000000)
                {
                    this.codeByteLength = 3;
                }
                else
                {
                    this.codeByteLength = 4;
                }
            }
        }
        // Order matters here. KeyLength in the map comes from the first key added, so bfrange keys
        // set it when present, and entries from later sections replace earlier ones for the same
        // code.
        this.ParseBfRanges(content, "beginbfrange", "endbfrange");
        this.ParseCidChars(content, "begincidchar", "endcidchar");
        this.ParseCidRanges(content, "begincidrange", "endcidrange");
        // Each bfchar section is read as alternating hex strings, key then value. maxKey follows
        // the goz result of each key.
        int charStart = content.IndexOf("beginbfchar", StringComparison.Ordinal);
        int maxKey = 0;
        for (; charStart > -1; charStart = content.IndexOf("beginbfchar", charStart, StringComparison.Ordinal))
        {
            int charEnd = content.IndexOf("endbfchar", charStart, StringComparison.Ordinal);
            // A beginbfchar without a matching endbfchar ends the scan instead of throwing.
            if (charEnd == -1)
                break;
            string section = content.Substring(charStart, charEnd - charStart);
            bool inHex = false;
            StringBuilder builder = new StringBuilder(8);
            byte[] key = null;
            byte[] value = null;
            for (int j = 0; j < section.Length; j++)
            {
                if (section[j] == '<')
                {
                    inHex = true;
                }
                else if (section[j] == '>')
                {
                    inHex = false;
                    if (key == null)
                    {
                        key = this.ParseToken("<" + builder.ToString() + ">");
                    }
                    else
                    {
                        value = this.ParseToken("<" + builder.ToString() + ">");
                        this.map.Add(key, value);
                        int keyLen = PdfValueParser.goz(key);
                        if (keyLen > maxKey)
                            maxKey = keyLen;
                        key = null;
                    }
                    builder.Length = 0;
                }
                else if (inHex)
                {
                    builder.Append(section[j]);
                }
            }
            // Searches again from this section's end so the same section is not reread.
            charStart = content.IndexOf("beginbfchar", charEnd, StringComparison.Ordinal);
        }
        // Without bfchar keys, the value set by ParseBfRanges stands. Otherwise the bfchar maximum
        // replaces it.
        if (maxKey <= 0)
        {
            return;
        }
        if (maxKey < 0x100)
        {
            this.valueByteLength = 1;
        }
        else if (maxKey < 0x10000)
        {
            this.valueByteLength = 2;
        }
        else if (maxKey < 0x1000000)
        {
            this.valueByteLength = 3;
        }
        else
        {
            this.valueByteLength = 4;
        }
    }

    /// <summary>
    /// Assigns space-separated tokens to consecutive keys starting at key. It stops at a ']' token
    /// or after the value for lastKey. The caller's key is left at the next unassigned code, or at
    /// lastKey once that code is filled.
    /// </summary>
    private void AddArrayValues(string content, ref byte[] key, byte[] lastKey, ByteCodeMap target)
    {
        string[] tokens = content.Trim().Split(new char[] { ' ' });
        for (int i = 0; i < tokens.Length ; i++)
        {
            string token = tokens[i];
            if (token == "]")
            {
                return;
            }
            target.Add(key, this.ParseToken(token));
            if (this.ArraysEqual(key, lastKey))
            {
                return;
            }
            key = this.Increment(key);
        }
    }

    /// <summary>
    /// Puts the bfchar end keywords and endcmap on lines of their own, and moves a '&gt;' that
    /// opens a line onto the previous line. This lets the hex scanners and IndexOf searches see
    /// consistent separators.
    /// </summary>
    private string NormalizeContent(string content)
    {
        // Collapses CRLF and CR to LF first, so the expansion to CRLF does not double existing CR
        // characters.
        content = content.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
        content = content.Replace("beginbfchar<", "beginbfchar\n<");
        content = content.Replace(">endbfchar", ">\nendbfchar");
        content = content.Replace(">endcmap", ">\nendcmap");
        content = content.Replace("endcmap ", "endcmap\n");
        content = content.Replace(" endcmap", "\nendcmap");
        content = content.Replace(" endbfchar", "\nendbfchar");
        content = content.Replace("\r\n> <", "> <");
        content = content.Replace("\r\n><", ">\r\n<");
        content = content.Replace("\r\n>\r\n", ">\r\n");
        content = content.Replace("\r\n>\n", ">\r\n");
        content = content.Replace("\r\n> \r\n", ">\r\n");
        // Repeated because the replacements above insert bare LF characters.
        content = content.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
        return content;
    }

    private bool ArraysEqual(byte[] first, byte[] second)
    {
        if (first.Length != second.Length)
        {
            return false;
        }
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True only when both arrays have the same length and first is smaller byte by byte from the
    /// left. Example: 00 FF precedes 01 00. Equal arrays give false, which ends the range loops
    /// once the high bound is added.
    /// </summary>
    private bool Precedes(byte[] first, byte[] second)
    {
        if (first.Length != second.Length)
        {
            return false;
        }
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
            {
                return first[i] < second[i];
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a new array holding the input plus one as a big-endian number; the input is left
    /// unchanged. Example: 00 FF becomes 01 00, and FF FF wraps to 00 00.
    /// </summary>
    private byte[] Increment(byte[] bytes)
    {
        byte[] result = new byte[bytes.Length];
        Array.Copy(bytes, 0, result, 0, result.Length);
        bool carry = true;
        for (int i = result.Length - 1; i >= 0; i--)
        {
            if (carry)
            {
                carry = (result[i] + 1) == 0x100;
                result[i] = (byte)((result[i] + 1) & 0xff);
            }
        }
        return result;
    }

    /// <summary>
    /// After spaces are removed and PdfValueParser.gto is applied, a hex string is read two
    /// characters at a time. A final lone character is read by itself, and a '&gt;&lt;' pair or a
    /// pair that fails to parse adds no byte.
    /// </summary>
    private byte[] ParseToken(string token)
    {
        token = token.Trim();
        if (PdfValueParser.StartsWith(token, '<'))
        {
            List<byte> list = new List<byte>();
            token = token.Replace(" ", "");
            token = PdfValueParser.gto(token);
            int i = 0;
            while (i < token.Length)
            {
                try
                {
                    int len = 2;
                    if (i + 2 > token.Length)
                        len = 1;
                    string oneByte = token.Substring(i, len);
                    if (!(len == 2 && oneByte[0] == '>' && oneByte[1] == '<'))
                        list.Add((byte)int.Parse(token.Substring(i, len), NumberStyles.AllowHexSpecifier));
                }
                catch
                {
                }
                i += 2;
            }
            return list.ToArray();
        }
        else
        {
            // Other tokens become two big-endian bytes taken from the low end of the BitConverter
            // result. On a little-endian host, an IntParseFast result of 65 gives 00 41, and
            // values above 65535 lose their high bytes.
            byte[] result = new byte[2];
            int number = PdfValueParser.IntParseFast(token);
            byte[] bytes = BitConverter.GetBytes(number);
            Array.Copy(bytes, 0, result, 0, result.Length);
            Array.Reverse(result);
            return result;
        }
    }
}
