/*
 * Turns the barcode's encoded data into a PDF417 module matrix. BuildBarRectangles stores the data
 * in Text as one char per byte, takes the column count, error level and compaction mode from
 * Options, and then calls Encode. Encode splits Text into compaction segments when the mode is
 * Auto and packs them into Codewords. It then picks the error level and grid size, pads, prepends
 * a length descriptor and appends check codewords found by polynomial division modulo 929. Each
 * row then gets left and right indicator codewords and is expanded through the cluster tables into
 * a string in Rows, which BuildBarRectangles draws as one rectangle per '1'.
 */
#region Usings

using System;
using System.Collections;
using System.Drawing;
using System.Text;

using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

#endregion

/// <summary>
/// PDF417 barcode encoder.
/// </summary>
internal partial class Pdf417Encoder : SymbologyBase2
{
    /// <summary>
    /// Data codewords built by BuildCodewords; Encode later prepends the length descriptor and
    /// appends the check codewords, after which the count is a multiple of ColumnCount.
    /// </summary>
    protected CodewordList Codewords;
    /// <summary>
    /// When set, GetClusterPattern drops the right row indicator and the closing symbol from each
    /// row.
    /// </summary>
    protected bool compactLayout;

    /// <summary>
    /// Data columns per row, not counting the two indicator columns; in automatic sizing a value
    /// below 1 lets ChooseColumnCount compute one.
    /// </summary>
    public int ColumnCount;
    /// <summary>
    /// Upper bound on data plus check codewords, enforced by ValidateRowCount.
    /// </summary>
    const int MaxCodewords = 928;
    /// <summary>
    /// One string per row after Encode; BuildBarRectangles treats each '1' character as a dark
    /// module.
    /// </summary>
    public string[] Rows;
    /// <summary>
    /// Holds the encoded data with each byte stored as one char from 0 to 255, so text positions
    /// are byte positions.
    /// </summary>
    protected string Text;
    /// <summary>
    /// -1 lets ChooseErrorCorrectionLevel pick the level from the codeword count;
    /// CalculateErrorCorrection handles levels 0 to 8, and level L gives 2^(L+1) check codewords.
    /// </summary>
    public int ErrorCorrectionLevel = -1;
    /// <summary>
    /// Paired by index: BuildRowPatterns replaces each cluster-pattern character found in
    /// TextCharacters with the TextCodes entry at the same index.
    /// </summary>
    protected static string TextCharacters;
    protected static string[] TextCodes;
    /// <summary>
    /// Indexed by character code minus 32: CharCodewords gives the text sub-mode bitmask and
    /// CharWidths the value written in that sub-mode, as read by ComputeTextCodes.
    /// </summary>
    private static int[] CharCodewords;
    private static int[] CharWidths;
    /// <summary>
    /// Coefficients for all levels laid end to end; level L starts at offset 2^(L+1) - 2, which is
    /// the summed size of all lower levels.
    /// </summary>
    private static int[] ErrorCoefficients;
    /// <summary>
    /// Three runs of 929 entries, chosen by row number modulo 3 in GetClusterPattern and indexed by
    /// codeword value.
    /// </summary>
    protected static string[] ClusterTables;
    /// <summary>
    /// Segment objects in text order; each covers Value characters of Text and is encoded in the
    /// mode named by its Latch.
    /// </summary>
    protected ArrayList Segments = new ArrayList();
    /// <summary>
    /// Holds 256 raised to the powers 0 through 5.
    /// </summary>
    readonly long[] PowersOf256 = new long[]
                              {
                                  1L,
                                  1L << 8,
                                  1L << 16,
                                  1L << 24,
                                  1L << 32,
                                  1L << 40
                              };

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Pdf417Encoder"/> class.
    /// </summary>
    public Pdf417Encoder()
        : base(TrueSymbologyType.PDF417)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Pdf417Encoder"/> class.
    /// </summary>
    /// <param name="barcode">The barcode.</param>
    public Pdf417Encoder(BarcodeSymbology barcode)
        : base(barcode, TrueSymbologyType.PDF417)
    {
    }

    #endregion

    /// <summary>
    /// Determines whether is valid data.
    /// </summary>
    /// <param name="barcodeText">The barcode text.</param>
    /// <param name="throwError">if set to <c>true</c> [throw error].</param>
    /// <returns></returns>
    public override bool ValidateData(string barcodeText, bool throwError)
    {
        // Accepts every input; GetCharacterMode assigns any character that is not text or a digit
        // to byte compaction.
        return true;
    }

    public override string GetAllowedCharsHint()
    {
        return "Example text";
    }

    public override string GetEncodedText(bool encodeHtml)
    {
        // A request for the HTML form gets the raw encoded data; any other request gets an empty
        // string.
        return (encodeHtml) ? EncodedData : "";
    }

    /// <summary>
    /// Converts the char value.
    /// </summary>
    /// <param name="codePoint">The code point.</param>
    /// <returns></returns>
    protected override string GetCharPattern(char codePoint)
    {
        // Returns an empty pattern for every character; the bars of this symbology are built by
        // BuildBarRectangles.
        return "";
    }

    protected override System.Drawing.Size BuildBarRectangles(Graphics g, Font font)
    {
        Size size = new Size();
        var sb = new StringBuilder();
        // Encodes with Options.Encoding and widens each byte to a char, so a character that takes
        // two bytes in the chosen encoding becomes two chars in Text.
        byte[] bytes = Options.Encoding.GetBytes(EncodedData);
        foreach (var value in bytes)
        {
            sb.Append((char) value);
        }
        Text = sb.ToString();
        // Manual size uses the configured count as given; automatic size starts from the minimum,
        // which ChooseColumnCount may clamp to 30 or raise by one.
        if (Options.PDF417UseManualSize)
            ColumnCount = Options.PDF417ColumnCount;
        else
            ColumnCount = Options.PDF417MinimumColumnCount;
        ErrorCorrectionLevel = (int) Options.PDF417ErrorCorrectionLevel;
        // A forced compaction mode adds its segment here, because Encode builds segments itself
        // only in Auto mode.
        if (Options.PDF417CompactionMode != PDF417CompactionMode.Auto)
            AddCompactionSegment(Options.PDF417CompactionMode);
        Encode();
        int w = 0;
        // The first row's length sets the symbol width; with no rows the size stays zero wide.
        if (Rows.Length > 0)
            w = Rows[0].Length;
        size.Width = w*NarrowBarWidth;
        size.Height = Rows.Length*BarHeight;
        // Scans column by column; each '1' becomes a NarrowBarWidth by BarHeight rectangle, so
        // every row is drawn BarHeight tall.
        for (var i = 0; i < w; i++)
            for (var j = 0; j < Rows.Length; j++)
            {
                if (Rows[j][i] == '1')
                    barRectangles.Add(new Rectangle(i*NarrowBarWidth, j*BarHeight, NarrowBarWidth, BarHeight));
            }

        return size;
    }

    /// <summary>
    /// Create barcode
    /// </summary>
    protected virtual void Encode()
    {
        // Order matters: the level must be known before the check codeword count, which sizing and
        // padding need, and padding must come before the length descriptor and check codewords,
        // since both depend on the final count.
        PDF417CompactionMode cm = Options.PDF417CompactionMode;
        if (cm == PDF417CompactionMode.Auto)
        {
            // Auto mode derives segments from Text and then merges short runs; other modes use the
            // segment added by BuildBarRectangles.
            BuildSegments();
            OptimizeSegments();
        }
        BuildCodewords();
        ChooseErrorCorrectionLevel();
        int lc = GetErrorCorrectionCodewordCount();
        if (!Options.PDF417UseManualSize)
        {
            ChooseColumnCount(lc);
            ValidateRowCount(lc, -1);
            // Example: 10 data codewords at level 2 (8 check) in 2 columns give a total of 10 + 1
            // + 8 = 19; one padding codeword makes 20, which fills 10 rows.
            AppendPadding(lc);
        }
        else
        {
            ValidateRowCount(lc, Options.PDF417RowCount);
            AppendRowPadding(lc, Options.PDF417RowCount);
        }

        // Length descriptor: inserting Count + 1 at the front makes it equal the new count of
        // data, padding and itself, excluding the check codewords appended next.
        Codewords.Insert(0, Codewords.Count + 1);
        AppendErrorCorrection(lc);

        // loop is (rows - 1) / 3, leftLevelL is level * 3 plus (rows - 1) % 3, and rightLevelL is
        // columns - 1; with 10 rows, level 2 and 4 columns they are 3, 6 and 3.
        int loop = (Codewords.Count/ColumnCount - 1)/3;
        int leftLevelL = ErrorCorrectionLevel*3 + (Codewords.Count/ColumnCount - 1)%3;
        int rightLevelL = ColumnCount - 1;

        // Padding and the two insertions leave Codewords.Count an exact multiple of ColumnCount,
        // so this division is exact.
        Rows = new string[Codewords.Count/ColumnCount];

        BuildRowPatterns(loop, leftLevelL, rightLevelL);
    }

    /// <summary>
    /// For each row, gathers its codewords with indicators, expands them through the cluster
    /// tables, and then swaps every pattern character for its TextCodes string to get the row's
    /// module string.
    /// </summary>
    private void BuildRowPatterns(int loop, int leftLevelL, int rightLevelL)
    {
        for (var i = 0; i < Codewords.Count/ColumnCount; i++)
        {
            int[] data = BuildRowCodewords(i, loop, leftLevelL, rightLevelL);

            string str = GetClusterPattern(i, data);

            var buffer = new StringBuilder();
            for (var j = 0; j < str.Length; j++)
            {
                // Linear search of TextCharacters; the first match decides the appended code.
                for (var k = 0; k < TextCharacters.Length; k++)
                    if (str[j] == TextCharacters[k])
                    {
                        buffer.Append(TextCodes[k]);
                        break;
                    }
            }
            Rows[i] = buffer.ToString();
        }
    }

    /// <summary>
    /// Builds a row pattern: an opening symbol, then each codeword's cluster entry followed by a
    /// separator, then a closing symbol unless compactLayout is set.
    /// </summary>
    private string GetClusterPattern(int dataRow, int[] data)
    {
        var sb = new StringBuilder();
        sb.Append("2");

        // The loop writes ColumnCount + 2 entries, both indicators included; compactLayout stops
        // one entry earlier and so omits the right indicator.
        int last = ColumnCount + 1;
        if (compactLayout)
            last--;

        for (var i = 0; i <= last; i++)
        {
            int cluster = 0;
            // Rows cycle through the three clusters: row 0 uses offset 0, row 1 offset 929, row 2
            // offset 1858, and row 3 starts over at 0.
            switch (dataRow%3)
            {
                case 1:
                    cluster = 929;
                    break;
                case 2:
                    cluster = 2*929;
                    break;
                default:
                    break;
            }
            // Codeword values must lie in 0 to 928 to stay inside the chosen cluster.
            sb.Append(ClusterTables[cluster + data[i]]);
            sb.Append("1");
        }
        if (!compactLayout)
        {
            sb.Append("2");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Lays out one row as the left indicator, ColumnCount data codewords taken in order from
    /// Codewords, and the right indicator; leftRowInfo receives the loop value from Encode.
    /// </summary>
    private int[] BuildRowCodewords(int dataRow, int leftRowInfo, int leftLevelL, int rightLevelL)
    {
        var data = new int[ColumnCount + 2];

        for (var i = 0; i < ColumnCount; i++)
            data[i + 1] = Codewords[(dataRow*ColumnCount) + i];

        // The indicator base grows by 30 every three rows.
        int rowGroup = (dataRow/3)*30;

        // The three indicator values rotate with row % 3; with loop 3, leftLevelL 6 and
        // rightLevelL 3, row 4 has base 30 and takes case 1, so left = 36 and right = 33.
        switch (dataRow%3)
        {
            case 0:
                data[0] = rowGroup + leftRowInfo;
                data[ColumnCount + 1] = rowGroup + rightLevelL;
                break;
            case 1:

                data[0] = rowGroup + leftLevelL;
                data[ColumnCount + 1] = rowGroup + leftRowInfo;
                break;
            case 2:
                data[0] = rowGroup + rightLevelL;
                data[ColumnCount + 1] = rowGroup + leftLevelL;
                break;
            default:
                break;
        }
        return data;
    }

    /// <summary>
    /// Appends the error correction codewords
    /// </summary>
    /// <param name="levelLength"></param>
    protected void AppendErrorCorrection(int levelLength)
    {
        // The highest-order term sits at the last index, so walking backward appends the check
        // codewords from highest to lowest.
        int[] word = CalculateErrorCorrection(levelLength);

        for (var i = levelLength - 1; i >= 0; i--)
        {
            Codewords.Add(word[i]);
        }
    }

    /// <summary>
    /// Calculates the error correction codewords
    /// </summary>
    /// <param name="levelLength"></param>
    /// <returns></returns>
    private int[] CalculateErrorCorrection(int levelLength)
    {
        // Picks where this level's coefficients start; level 0 keeps offset 0, and every other
        // offset equals 2^(level+1) - 2, e.g. level 3 starts at 14.
        int divider = 0;
        switch (ErrorCorrectionLevel)
        {
            case 1:
                divider = 2;
                break;
            case 2:
                divider = 6;
                break;
            case 3:
                divider = 14;
                break;
            case 4:
                divider = 30;
                break;
            case 5:
                divider = 62;
                break;
            case 6:
                divider = 126;
                break;
            case 7:
                divider = 254;
                break;
            case 8:
                divider = 510;
                break;
        }

        var word = new int[levelLength];

        Array.Clear(word, 0, word.Length);

        // Polynomial division modulo 929 over every codeword, including the length descriptor and
        // padding: each step adds the input to the top remainder term, multiplies by the
        // coefficients and shifts the remainder up one place.
        for (int i = 0; i < Codewords.Count; i++)
        {
            int t = (Codewords[i] + word[levelLength - 1])%929;
            for (var j = levelLength - 1; j >= 0; j--)
            {
                if (j == 0)
                    word[j] = (929 - ((t*ErrorCoefficients[divider + j])%929))%929;
                else
                    word[j] = (word[j - 1] + 929 - ((t*ErrorCoefficients[divider + j])%929))%929;
            }
        }
        // Negates each nonzero remainder term modulo 929 and leaves zeros as they are, so every
        // result stays within 0 to 928.
        for (int i = 0; i < levelLength; i++)
        {
            if (word[i] != 0)
                word[i] = 929 - word[i];
        }

        return word;
    }

    /// <summary>
    /// Pads the codewords to at least three rows and to a full last row
    /// </summary>
    /// <param name="finitXferrInfoCount"></param>
    private void AppendPadding(int finitXferrInfoCount)
    {
        // Counts the length descriptor (the + 1) and the check codewords so that the finished
        // symbol fills whole rows.
        int total = Codewords.Count + 1 + finitXferrInfoCount;
        int pad = 0;

        // Example with 5 columns: a total of 12 gives only 2 rows, so 3 padding codewords bring it
        // to 15; a total of 17 leaves a remainder of 2, so 3 padding codewords bring it to 20.
        if (total/ColumnCount < 3)
            pad = ColumnCount*3 - total;
        else if (total%ColumnCount > 0)
            pad = ColumnCount - total%ColumnCount;

        // Each padding slot takes codeword 900.
        for (var i = 0; i < pad; i++)
            Codewords.Add(900);
    }

    /// <summary>
    /// Pads the codewords to the given row count
    /// </summary>
    /// <param name="finitXferrInfoCount"></param>
    /// <param name="fixedRowNumber"></param>
    private void AppendRowPadding(int finitXferrInfoCount, int fixedRowNumber)
    {
        // A row count below 1 is replaced by the guess (data + check codewords) / columns + 1.
        if (fixedRowNumber <= 0 && ColumnCount > 0)
            fixedRowNumber = (Codewords.Count + finitXferrInfoCount)/ColumnCount + 1;

        // Free space left in the requested grid after the data, the length descriptor and the
        // check codewords; 4 columns, 5 rows, 10 data and 8 check leave 20 - 19 = 1 padding
        // codeword.
        int padding = ColumnCount*fixedRowNumber - (Codewords.Count + finitXferrInfoCount + 1);

        // Data that overflows the requested rows cannot be padded, so this throws with the row and
        // column counts in the message.
        if (padding < 0)
            throw
                new
                    BarcodeException
                    (string.Format("Row Number Is Too Small. Guessed Row Number Is: {0}. Column Number Is: {1}",
                                   fixedRowNumber, ColumnCount));

        for (var i = 0; i < padding; i++)
            Codewords.Add(900);
    }

    /// <summary>
    /// Checks the row and column counts
    /// </summary>
    /// <param name="finitXferrInfoCount"></param>
    /// <param name="fixedRowNumber"></param>
    private void ValidateRowCount(int finitXferrInfoCount, int fixedRowNumber)
    {
        // Uses the same row guess as AppendRowPadding, so automatic sizing (called with -1) is
        // checked against the rows its data needs.
        if (fixedRowNumber <= 0 && ColumnCount > 0)
            fixedRowNumber = (Codewords.Count + finitXferrInfoCount)/ColumnCount + 1;

        // Data plus check codewords may not exceed MaxCodewords; the length descriptor is not
        // counted in this sum.
        if (Codewords.Count + finitXferrInfoCount > MaxCodewords)
            throw new BarcodeException("Number Of Columns Too Low");
        // Accepts at most 30 columns and 90 rows, and rejects a zero count of either.
        if (ColumnCount == 0 || fixedRowNumber == 0 || ColumnCount > 30 || fixedRowNumber > 90)
            throw new
                BarcodeException(
                    string.Format(
                        "The row number ({0}) or column ({1}) is outside the usable range of 3 to 90 or 1 to 30.",
                        fixedRowNumber, ColumnCount));
    }

    /// <summary>
    /// Chooses the column count
    /// </summary>
    /// <param name="finitXferrInfoCount"></param>
    private void ChooseColumnCount(int finitXferrInfoCount)
    {
        // Clamps to at most 30 columns; a count below 1 becomes the rounded square root of a third
        // of the codeword total, so 48 codewords give sqrt(16) = 4 columns.
        if (ColumnCount > 30)
            ColumnCount = 30;
        if (ColumnCount < 1)
            ColumnCount = (int) (0.5 + Math.Sqrt((Codewords.Count + finitXferrInfoCount)/3f));
        // If the rows would still exceed 90, one column is added; this method adds at most one.
        if ((Codewords.Count + finitXferrInfoCount)/ColumnCount > 90)
            ColumnCount++;
    }

    /// <summary>
    /// Gets the number of error correction codewords
    /// </summary>
    /// <returns></returns>
    private int GetErrorCorrectionCodewordCount()
    {
        // Doubles once for each step from 1 to level + 1, so level L yields 2^(L+1): level 0 gives
        // 2 and level 8 gives 512.
        int maxErrorSize = 1;
        for (var i = 1; i <= ErrorCorrectionLevel + 1; i++)
            maxErrorSize *= 2;
        return maxErrorSize;
    }

    /// <summary>
    /// Chooses the error correction level from the data size
    /// </summary>
    private void ChooseErrorCorrectionLevel()
    {
        // A level already set from Options is kept.
        if (ErrorCorrectionLevel >= 0)
            return;

        // Each later check overwrites an earlier one, so the smallest threshold met wins: 100
        // codewords end at level 3, 40 or fewer at level 2, more than 1280 at level 7.
        ErrorCorrectionLevel = 7;
        if (Codewords.Count <= 1280)
            ErrorCorrectionLevel = 6;
        if (Codewords.Count <= 640)
            ErrorCorrectionLevel = 5;
        if (Codewords.Count <= 320)
            ErrorCorrectionLevel = 4;
        if (Codewords.Count <= 160)
            ErrorCorrectionLevel = 3;
        if (Codewords.Count <= 40)
            ErrorCorrectionLevel = 2;
    }

    /// <summary>
    /// Apply High Level Encode
    /// </summary>
    protected void BuildCodewords()
    {
        // position is the start of the current segment in Text and advances by each segment's
        // length after it is encoded.
        int position = 0;
        Codewords = new CodewordList();
        for (var i = 0; i < Segments.Count; i++)
        {
            var segment = (Segment) Segments[i];
            switch (segment.Latch)
            {
                case CompactionMode.Text:
                    EncodeTextSegment(position, i);
                    break;
                case CompactionMode.Byte:
                    EncodeByteSegment(position, i);
                    break;
                case CompactionMode.Numeric:
                    EncodeNumericSegment(position, i);
                    break;
            }
            position += ((Segment) Segments[i]).Value;
        }

        // Macro data follows the message: codeword 928, the segment index offset by 100000 as two
        // base-900 digits, the file ID in two parts, and 922 when this is the last segment.
        if (Options.PDF417CreateMacro)
        {
            Codewords.Add(928);
            // Example: index 5 gives 100005, so mid = 111 and low = 105, since 111 * 900 + 105 =
            // 100005.
            int segmentIdx = 100000 + Options.PDF417SegmentIndex;
            int low = segmentIdx%900;
            int mid = (segmentIdx/900)%900;
            Codewords.Add(mid);
            Codewords.Add(low);

            // The file ID splits at the thousands, each part reduced modulo 900: 12345 gives 12
            // and 345.
            Codewords.Add(Options.PDF417FileID/1000%900);
            Codewords.Add(Options.PDF417FileID%1000%900);

            if (Options.PDF417LastSegment)
            {
                Codewords.Add(922);
            }
        }
    }

    /// <summary>
    /// Digits are Numeric; tab, line feed, carriage return and codes 32 to 126 are Text; all others
    /// are Byte. The digit test runs last, so it overrides Text.
    /// </summary>
    private static CompactionMode GetCharacterMode(char c)
    {
        CompactionMode CodableSubPattern = CompactionMode.Byte;
        if ((c == 9) || (c == 10) || ((c >= 32) && (c <= 126)) || (c == 13))
            CodableSubPattern = CompactionMode.Text;
        if (((c >= 48) && (c <= 57)))
            CodableSubPattern = CompactionMode.Numeric;
        return CodableSubPattern;
    }

    /// <summary>
    /// Organize Segments
    /// </summary>
    protected virtual void OptimizeSegments()
    {
        // First pass relabels short digit runs to a neighbour's mode: a leading run before Text
        // shorter than 8, a trailing run after Text shorter than 7, a lone digit at either end
        // beside Byte, and middle runs by the rules below.
        for (var i = 0; i < Segments.Count; i++)
        {
            var block = (Segment) Segments[i];
            if (block.Latch == CompactionMode.Numeric)
            {
                int digits = block.Value;
                if (i == 0 && Segments.Count > 1)
                {
                    if (((Segment) Segments[i + 1]).Latch == CompactionMode.Text && (digits < 8))
                    {
                        // Example: seven digits followed by letters are fewer than 8, so the run
                        // becomes Text and is later merged with the letters.
                        block.Latch = CompactionMode.Text;
                    }
                    if (((Segment) Segments[i + 1]).Latch == CompactionMode.Byte && (digits == 1))
                    {
                        block.Latch = CompactionMode.Byte;
                    }
                }
                else if (i == Segments.Count - 1)
                {
                    if (i > 0 && ((Segment) Segments[i - 1]).Latch == CompactionMode.Text && (digits < 7))
                    {
                        block.Latch = CompactionMode.Text;
                    }
                    if (i > 0 && ((Segment) Segments[i - 1]).Latch == CompactionMode.Byte && (digits == 1))
                    {
                        block.Latch = CompactionMode.Byte;
                    }
                }
                else
                {
                    // Middle runs: Byte on both sides turns fewer than 4 digits into Byte; Byte
                    // then Text turns fewer than 4 into Text; Text then Byte fewer than 5 into
                    // Text; Text on both sides fewer than 8 into Text.
                    if (((Segment) Segments[i - 1]).Latch == CompactionMode.Byte &&
                        ((Segment) Segments[i + 1]).Latch == CompactionMode.Byte && (digits < 4))
                    {
                        block.Latch = CompactionMode.Byte;
                    }
                    if (((Segment) Segments[i - 1]).Latch == CompactionMode.Byte &&
                        ((Segment) Segments[i + 1]).Latch == CompactionMode.Text && (digits < 4))
                    {
                        block.Latch = CompactionMode.Text;
                    }
                    if (((Segment) Segments[i - 1]).Latch == CompactionMode.Text &&
                        ((Segment) Segments[i + 1]).Latch == CompactionMode.Byte && (digits < 5))
                    {
                        block.Latch = CompactionMode.Text;
                    }
                    if (((Segment) Segments[i - 1]).Latch == CompactionMode.Text &&
                        ((Segment) Segments[i + 1]).Latch == CompactionMode.Text && (digits < 8))
                    {
                        block.Latch = CompactionMode.Text;
                    }
                }
            }
        }

        // Merges neighbouring segments that now share a mode, so the second pass sees the real
        // neighbours.
        MergeSameModeSegments();

        // Second pass moves short text runs into Byte: fewer than 5 characters between two Byte
        // runs, fewer than 3 with Byte on one side only, or one final character after Byte. The
        // first segment is not changed here.
        for (var i = 0; i < Segments.Count; i++)
        {
            var block = Segments[i] as Segment;
            int digits = block.Value;
            CompactionMode precblock = 0, followblock = 0;
            GetAdjacentModes(out precblock, out followblock, i);
            if (block.Latch == CompactionMode.Text)
            {
                if (i > 0)
                {
                    if (i == Segments.Count - 1)
                    {
                        if (precblock == CompactionMode.Byte && digits == 1)
                        {
                            block.Latch = CompactionMode.Byte;
                        }
                    }
                    else
                    {
                        if (((precblock == CompactionMode.Byte) && (followblock == CompactionMode.Byte)) && (digits < 5))
                        {
                            block.Latch = CompactionMode.Byte;
                        }
                        if (((precblock == CompactionMode.Byte && followblock != CompactionMode.Byte) || (precblock != CompactionMode.Byte && followblock == CompactionMode.Byte)) && digits < 3)
                            block.Latch = CompactionMode.Byte;
                    }
                }
            }
        }

        // Merges again after the second pass.
        MergeSameModeSegments();
    }

    /// <summary>
    /// Reports the Latch of the previous and next segments, or the enum's zero value where the
    /// segment is at that end.
    /// </summary>
    private void GetAdjacentModes(out CompactionMode pPrecBlock, out CompactionMode pFollowBlock, int i)
    {
        {
            pPrecBlock = 0;
            if (i > 0)
            {
                pPrecBlock = ((Segment) Segments[i - 1]).Latch;
            }
        }
        pFollowBlock = 0;
        if ((i != Segments.Count - 1))
        {
            pFollowBlock = ((Segment) Segments[i + 1]).Latch;
        }

    }

    /// <summary>
    /// Text compaction: tracks the current sub-mode in loopCalc, starting at 1, emits one value per
    /// character plus any latch or shift values, and then packs the values in pairs into codewords.
    /// </summary>
    private void EncodeTextSegment(int position, int i)
    {
        var block = Segments[i] as Segment;

        // values holds each character's sub-mode bitmask and bytes its value within a sub-mode;
        // ComputeTextCodes fills both.
        var values = new int[block.Value];
        var bytes = new int[block.Value];

        ComputeTextCodes(i, position, values, bytes);

        int loopCalc = 1;
        var blocks = new CodewordList();
        for (var j = 0; j < block.Value; j++)
        {
            // A character available in the current sub-mode is written directly.
            if ((values[j] & loopCalc) != 0)
                blocks.Add(bytes[j]);
            else
            {
                bool encoded = false;
                // A character whose sub-modes do not overlap the next character's may use a
                // one-character shift, which leaves loopCalc unchanged; otherwise the sub-mode
                // latches.
                if (CanUseShift(i, j, values))
                    encoded = TryEncodeAlternate(values, bytes, blocks, j, loopCalc);
                if (!encoded)
                {
                    loopCalc = EncodeTextShift(values, blocks, loopCalc, i, j);
                    blocks.Add(bytes[j]);
                }
            }
        }

        // Pairing needs an even count, so the value 29 fills a final odd slot.
        if (blocks.Count%2 != 0)
        {
            blocks.Add(29);
        }

        // Every segment after the first starts with codeword 900; a text segment at index 0 has
        // none.
        if (i > 0)
            Codewords.Add(900);

        // Each pair becomes high * 30 + low; values 7 and 4 give 214.
        for (int j = 0; j < blocks.Count; j += 2)
            Codewords.Add(blocks[j]*30 + blocks[j + 1]);
    }

    /// <summary>
    /// Chooses the latch target: the sub-modes shared with the next character if any, otherwise
    /// this character's own, reduced by GetShiftCount to a single sub-mode bit that is returned as
    /// the new loopCalc.
    /// </summary>
    private int EncodeTextShift(int[] values, CodewordList blocks, int loopCalc, int i, int j)
    {
        int mode;
        // Example: masks 6 and 12 share 4, so the latch goes to sub-mode 4, which covers both
        // characters.
        if (j != ((Segment) Segments[i]).Value - 1 && (values[j] & values[j + 1]) != 0)
            mode = values[j] & values[j + 1];
        else
            mode = values[j];
        mode = GetShiftCount(mode);
        AppendTextLatch(loopCalc, mode, blocks);
        return mode;
    }

    /// <summary>
    /// Appends the values that move from sub-mode current to target; some moves take two values,
    /// e.g. 2 to 1 writes 28 twice. Equal current and target write nothing.
    /// </summary>
    private static void AppendTextLatch(int current, int target, CodewordList blocks)
    {
        switch (current)
        {
            case 1:
                if (target == 2)
                    blocks.Add(27);
                else if (target == 4)
                    blocks.Add(28);
                else if (target == 8)
                {
                    blocks.Add(28);
                    blocks.Add(25);
                }
                break;
            case 2:
                switch (target)
                {
                    case 1:
                        blocks.Add(28);
                        blocks.Add(28);
                        break;
                    case 4:
                        blocks.Add(28);
                        break;
                    case 8:
                        blocks.Add(28);
                        blocks.Add(25);
                        break;
                }
                break;
            case 4:
                switch (target)
                {
                    case 1:
                        blocks.Add(28);
                        break;
                    case 2:
                        blocks.Add(27);
                        break;
                    case 8:
                        blocks.Add(25);
                        break;
                }
                break;
            case 8:
                switch (target)
                {
                    case 1:
                        blocks.Add(29);
                        break;
                    case 2:
                        blocks.Add(29);
                        blocks.Add(27);
                        break;
                    case 4:
                        blocks.Add(29);
                        blocks.Add(28);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Keeps the lowest set bit of a mask from 3 to 15: odd masks give 1, 6, 10 and 14 give 2, and
    /// 12 gives 4; single bits such as 8 pass through unchanged.
    /// </summary>
    private static int GetShiftCount(int act)
    {
        int o;
        switch (act)
        {
            case 3:
            case 5:
            case 7:
            case 9:
            case 11:
            case 13:
            case 15:
                o = 1;
                break;
            case 6:
            case 10:
            case 14:
                o = 2;
                break;
            case 12:
                o = 4;
                break;
            default:
                o = act;
                break;
        }
        return o;
    }

    /// <summary>
    /// Tries a shift: a character in sub-mode 1 while in sub-mode 2 is preceded by 27, and a
    /// character in sub-mode 8 is preceded by 29. Returns false when neither applies, so the caller
    /// latches instead.
    /// </summary>
    private static bool TryEncodeAlternate(int[] values, int[] bytes, CodewordList blocks, int j, int loopCalc)
    {
        bool retVal = true;
        if ((values[j] & 1) != 0 && loopCalc == 2)
        {
            blocks.Add(27);
            blocks.Add(bytes[j]);
        }
        if ((values[j] & 8) != 0)
        {
            blocks.Add(29);
            blocks.Add(bytes[j]);
        }
        if (((values[j] & 1) == 0 || loopCalc != 2) && (values[j] & 8) == 0)
        {
            retVal = false;
        }
        return retVal;
    }

    /// <summary>
    /// True when j is the segment's last character or the next character shares no sub-mode with
    /// it.
    /// </summary>
    private bool CanUseShift(int i, int j, int[] values)
    {
        var block = (Segments[i] as Segment);
        var lb = block.Value - 1;
        if (j != lb)
        {
            if ((values[j] & values[j + 1]) != 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Fills values and bytes for each character of segment i, reading Text from position; tab,
    /// line feed and carriage return get fixed entries and all others come from the tables.
    /// </summary>
    private void ComputeTextCodes(int i, int position, int[] values, int[] bytes)
    {
        var block = Segments[i] as Segment;
        var len = block.Value;
        for (var j = 0; j < len; j++)
        {
            char actCodePoint = Text[position + j];
            switch (actCodePoint)
            {
                case (char) 9:
                    values[j] = 12;
                    bytes[j] = 12;
                    break;
                case (char) 10:
                    values[j] = 8;
                    bytes[j] = 15;
                    break;
                default:
                    if (actCodePoint == (char) 13)
                    {
                        values[j] = 12;
                        bytes[j] = 11;
                    }
                    else
                    {
                        // Index c - 32 stays in range only for codes 32 to 126, which
                        // GetCharacterMode labels Text or Numeric.
                        values[j] = CharCodewords[actCodePoint - 32];
                        bytes[j] = CharWidths[actCodePoint - 32];
                    }
                    break;
            }
        }
    }
}
