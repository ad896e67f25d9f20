/*
 * Decodes LZW data with variable-width codes read least significant bit first. The clear code is
 * 2^min_code_size, the end code is one above it, and code width starts at min_code_size+1 and
 * grows up to 12 bits. The table and its size are static, so all calls share them and each call
 * rebuilds them. The method returns 0 at the end code and -1 on malformed input, and output
 * already written stays in output_stream.
 */
using System.IO;

static class LzwDecoder
{
    static ItemBuffer<byte>[] table;
    static int tableSize;
    const int MaxCodeSize = 12;

    static public int Decode(Stream str /*Encoded stream*/, int min_code_size, Stream output_stream /*Decoded stream*/)
    {
        // The stream is rewound to 0 before decoding, so it must be seekable.
        str.Position = 0;

        var bs = new BitReader(str);//bit stream

        if (min_code_size < 0 || min_code_size >= MaxCodeSize) return -1;

        int clearCode = (1 << min_code_size);
        int endCode = clearCode + 1;

        var i = min_code_size + 1;
        InitTable(min_code_size);
        // The data must begin with a clear code, or decoding stops with -1.
        if (bs.ReadBits(i) != 1 << min_code_size) return -1;

        int pCode = bs.ReadBits(i);
        int ppCode;
        if (pCode < 0 || pCode >= tableSize) return -1;
        for (int j = 0; j < table[pCode].Length; j++)
            output_stream.WriteByte(table[pCode][j]);
        ppCode = pCode;
        pCode = bs.ReadBits(i);

        while (pCode != endCode)
        {

            // Width grows one code early: with min_code_size 8, i starts at 9 and becomes 10 once
            // tableSize reaches 511. The next read then uses the wider code.
            if (tableSize == (1 << i) - 1) i++;
            if (i > MaxCodeSize) i = MaxCodeSize;

            if (!(pCode >= 0 && pCode <= tableSize)) return -1;
            ItemBuffer<byte> tmp;
            if (pCode == clearCode)
            {
                ResetCodes(min_code_size);
                i = min_code_size + 1;
                pCode = bs.ReadBits(i);
                if (pCode < 0 || pCode >= tableSize) return -1;
                for (int j = 0; j < table[pCode].Length; j++)
                    output_stream.WriteByte(table[pCode][j]);
            }
            else if (pCode == tableSize)
            {
                // This is the case where a code refers to the entry being defined right now. Its
                // string is the previous string plus that string's own first byte; for example,
                // previous "ab" gives "aba".
                if (tableSize >= table.Length) return -1;
                tmp = table[ppCode];
                tmp += tmp[0];
                for (int j = 0; j < tmp.Length; j++)
                    output_stream.WriteByte(tmp[j]);
                AddEntry(tmp);
            }
            else
            {
                if (tableSize >= table.Length) return -1;
                for (int j = 0; j < table[pCode].Length; j++)
                    output_stream.WriteByte(table[pCode][j]);
                // A new entry is the previous code's string extended by the first byte of the
                // current string.
                AddEntry(table[ppCode] + table[pCode][0]);
            }
            ppCode = pCode;
            pCode = bs.ReadBits(i);

        }
        return 0;
    }

    /// <summary>
    /// Only the size is reset. Old entries past it stay in the array, but codes above tableSize are
    /// rejected and AddEntry overwrites each slot before it can be reached.
    /// </summary>
    static void ResetCodes(int min_code_size)//reset codes
    {
        tableSize = (1 << min_code_size) + 2;
    }

    static void InitTable(int min_code_size)
    {
        table = new ItemBuffer<byte>[10000];
        // This value counts every literal byte plus the clear and end codes; the entries for those
        // two codes are single bytes that are never output.
        int clearCode = (1 << min_code_size) + 2;
        int nextCode;
        for (nextCode = 0; nextCode < clearCode; nextCode++)
        {
            table[nextCode] = new ItemBuffer<byte>((byte)nextCode);
        }

        tableSize = nextCode;
    }

    static void AddEntry(ItemBuffer<byte> b)
    {
        table[tableSize++] = b;
    }
}
