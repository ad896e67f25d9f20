/*
 * Decodes a two-character symbol on one row around a 42-width finder area. bbbs checks the finder
 * by comparing its three 14-width sums and looks up its middle part in a pattern table.
 * SplitCodeReader turns each side's 14 widths into a value through group arithmetic, and azwx
 * packs the two values into one number. bbby checks a weighted sum of both sides' element widths
 * against the third character's value.
 */
using System;
using System.Collections;
using System.Drawing;

class PairCodeScanner : dzr
{
    public PairCodeScanner() : this(null) { }
    private int[] characterModules = new int[2]{
26,
26
};
    private int[][] checksumWeights = new int[2][]{
    new int[14]{
        1,
        3,
        9,
        27,
        81,
        65,
        17,
        51,
        64,
        14,
        42,
        37,
        22,
        66
    },
    new int[14]{
        20,
        60,
        2,
        6,
        18,
        54,
        73,
        41,
        34,
        13,
        39,
        28,
        84,
        74
    }
};
    private const float MinSideRatio = 1.3611112F;
    private const float MaxSideRatio = 1.5277778F;
    private const int PairCount = 2;
    public PairCodeScanner(dvx reader) : base(reader)
    {
        bbbb = false;
        // The finder area is read as 42 widths, which bbbs splits into three runs of 14; each
        // character is read as 14 widths.
        bbbf = 42;
        bbbn = 14;
        bbbd = dzq.bbch;
        bbbe = false;
        bbbj = false;
        bbbg = new SplitCodeReader();
        bbbh = new SymbolLookup();
    }
    public override ShapeKind aztv()
    {
        return ShapeKind.bbee;
    }
    protected override ContourResult azwx(int row, BitRow bits, int left, int right, ArrayList finders)
    {
        // The reads below move left and right in place, so the bounds are taken from these unmoved
        // copies.
        int start = left;
        int end = right;
        int[][] widths = new int[2][];
        widths[0] = bbbx(bits, ref left, bbbn, true, true);
        widths[1] = bbbx(bits, ref right, bbbn, false, true);
        if(widths[0] == null || widths[1] == null)
        {
            return null;
        }
        ArrayList[] candidates = new ArrayList[2];
        for(int side = 0;side < 2;side++)
        {
            candidates[side] = bbbg.bazx(widths[side], characterModules[side], dzg.bce, bbbo);
            if((candidates[side]).Count == 0)
            {
                return null;
            }
        }
    float distance;
    var best = bbbz(candidates, new ArrayList[]{finders}, out distance);
    if(best == null || distance > dzr.bbbp)
    {
        return null;
    }
    // 2013571 is the end of the last group range in GetGroup (1996939 + 1*16632). Each side value
    // is below it, so the pair packs without overlap: for example, 3 and 5 give 6040718.
    long value = 2013571L * ((dzf)(candidates[0][best[0]])).bazo + ((dzf)(candidates[1][best[1]])).bazo;
    var result = new ContourResult();
    start++;
    bbbx(bits, ref start, 1, false, false);
    bbbx(bits, ref end, 2, true, true);
    result.Bounds = new Rectangle(start, row, end - start, 1);
    result.Text = bbbw(Convert.ToString(value));
    // Distance 0 gives 1, and distance 13 gives about 0.67.
    result.Confidence = (39F - distance)/39F;
    result.RawData = bbcb(candidates, best);
    return result;
}
    /// <summary>
    /// Accepts the finder only when both outer sums are between about 1.36 and 1.53 times the
    /// middle sum. It then decodes the middle 14 widths by table lookup. Any failure returns an
    /// empty list, so azwx in the base class gets no second finder.
    /// </summary>
    protected override ArrayList bbbs(int[] widths, dzq direction)
    {
        int[] sums = new int[3];
    for(int index = 0;index < 42;index++)
    {
        // index / 14 sends widths 0-13, 14-27 and 28-41 to sums 0, 1 and 2, so widths needs at
        // least 42 entries.
        sums[index / 14] += widths[index];
    }
    float leftRatio = (float)sums[0] / (float)sums[1];
    float rightRatio = (float)sums[2] / (float)sums[1];
    // Example: sums 20, 14, 20 give about 1.43 on both sides and pass. Sums 22, 14, 20 give about
    // 1.57 on the left and fail.
    if(1.3611112F <= leftRatio && leftRatio <= 1.5277778F && 1.3611112F <= rightRatio && rightRatio <= 1.5277778F)
    {
        int[] middle = new int[14];
        for(int source = 14, target = 0; source < 28;source++)
        {
            middle[target++] = widths[source];
        }
    var matches = bbbh.bazx(middle, 18, dzg.bbcf, bbbo);
    if((matches).Count > 0)
    {
        return matches;
    }
}
    return new ArrayList(0);
}
    /// <summary>
    /// Multiplies every element width of both sides by its weight, sums the results modulo 89 and
    /// compares with the value of characters[2]. Example: contributions of 1 at weight 81 and 1 at
    /// weight 84 give 165 mod 89 = 76.
    /// </summary>
    protected override bool bbby(dzf[] characters, int offset)
    {
    int checksum = 0;
    for(int side = 0;side < 2;side++)
    {
        for(int element = 0;element < 14;element++)
        {
            checksum += (characters[side]).bazm[element] * checksumWeights[side][element];
        }
    }
    checksum %= 89;
    return checksum == characters[2].bazo;
}
    private class SymbolLookup : dzh
    {
        /// <summary>
        /// Joins the first 12 widths as decimal text and returns that key's index in Patterns, or
        /// -1 from Array.IndexOf when it is absent. A width of 10 or more adds two characters to
        /// the key.
        /// </summary>
        public override int bazv(int[] widths, int modules, dzg direction)
        {
            string pattern = "";
            for(int index = 0;index < 12;index++)
            {
                pattern += (widths[index]).ToString();
        }
    int position = Array.IndexOf(Patterns, pattern);
    return position;
}
    private static readonly string[] Patterns = new string[]{
StringTable.bfya("궬", 57996),
StringTable.bfya("궼", 58014),
StringTable.bfya("", 57597),
StringTable.bfya("", 58912),
StringTable.bfya("", 60238),
StringTable.bfya("", 60678),
StringTable.bfya("", 58223),
StringTable.bfya("", 58592),
StringTable.bfya("", 59049),
StringTable.bfya("", 61734),
StringTable.bfya("", 60847),
StringTable.bfya("", 60145),
StringTable.bfya("", 63503),
StringTable.bfya("", 62471),
StringTable.bfya("", 59645),
StringTable.bfya("", 62295),
StringTable.bfya("", 63009),
StringTable.bfya("", 58157),
StringTable.bfya("", 63206),
StringTable.bfya("", 60651),
StringTable.bfya("", 57534),
StringTable.bfya("", 60309),
StringTable.bfya("", 61773),
StringTable.bfya("", 62119),
StringTable.bfya("", 59062),
StringTable.bfya("", 59498),
StringTable.bfya("", 63405),
StringTable.bfya("", 60664),
StringTable.bfya("", 61011),
StringTable.bfya("", 61814),
StringTable.bfya("", 60564),
StringTable.bfya("", 63608),
StringTable.bfya("", 58084),
StringTable.bfya("", 58355),
StringTable.bfya("", 63560),
StringTable.bfya("", 59106),
StringTable.bfya("", 61803),
StringTable.bfya("", 58975),
StringTable.bfya("", 61153),
StringTable.bfya("", 57965),
StringTable.bfya("", 58517),
StringTable.bfya("", 62779),
StringTable.bfya("", 59220),
StringTable.bfya("", 60364),
StringTable.bfya("", 63249),
StringTable.bfya("", 57741),
StringTable.bfya("", 61404),
StringTable.bfya("", 59509),
StringTable.bfya("", 63585),
StringTable.bfya("", 62880),
StringTable.bfya("", 60212),
StringTable.bfya("", 63370),
StringTable.bfya("", 60003),
StringTable.bfya("", 61530),
StringTable.bfya("", 62341),
StringTable.bfya("", 62474),
StringTable.bfya("", 58902),
StringTable.bfya("", 61052),
StringTable.bfya("", 63231),
StringTable.bfya("", 58086),
StringTable.bfya("", 62105),
StringTable.bfya("", 62315),
StringTable.bfya("", 57579),
StringTable.bfya("", 63678),
StringTable.bfya("", 58448),
StringTable.bfya("", 60803),
StringTable.bfya("", 62747),
StringTable.bfya("", 62265),
StringTable.bfya("", 63195),
StringTable.bfya("", 58147),
StringTable.bfya("", 61368),
StringTable.bfya("", 62543),
StringTable.bfya("", 59414),
StringTable.bfya("", 57801),
StringTable.bfya("", 62813),
StringTable.bfya("", 63510),
StringTable.bfya("", 57977),
StringTable.bfya("", 57521),
StringTable.bfya("", 59253),
StringTable.bfya("", 58455),
StringTable.bfya("", 62446),
StringTable.bfya("", 59966),
StringTable.bfya("", 59973),
StringTable.bfya("", 61123),
StringTable.bfya("", 57804),
StringTable.bfya("", 62577),
StringTable.bfya("", 62046),
StringTable.bfya("", 63513),
StringTable.bfya("", 63563)
};
}
    private class SplitCodeReader : dzh
    {
        /// <summary>
        /// Splits the widths into odd and even elements with their sums and picks a group from the
        /// odd sum. The result is oddValue*evenTotal + evenValue + groupStart. Example: odd sum 13
        /// with oddValue 2 and evenValue 5 gives 2*728+5+183064 = 184525.
        /// </summary>
        public override int bazv(int[] widths, int modules, dzg direction)
        {
            int oddSum;
            var oddWidths = bbac(widths, out oddSum);
            int evenSum;
            var evenWidths = bbad(widths, out evenSum);
    int oddMaxWidth;
    int evenMaxWidth;
    int groupStart;
    int oddTotal;
    int evenTotal;
    bool found = GetGroup(oddSum, modules, out oddMaxWidth, out evenMaxWidth,
        out groupStart, out oddTotal, out evenTotal);
    if(!found)
    {
        return -1;
    }
    int oddValue = bbae(oddWidths, 7, oddMaxWidth, direction == dzg.bcf);
    int evenValue = bbae(evenWidths, 7, evenMaxWidth, direction == dzg.bce);
    var value = oddValue * evenTotal + evenValue + groupStart;
    return value;
}
    /// <summary>
    /// Each groupStart equals the previous start plus oddTotal*evenTotal (0 + 6538*28 = 183064), so
    /// the groups tile 0 to 2013570 without gaps. Sums not listed, such as 21 or any even sum,
    /// leave groupStart at -1 and return false.
    /// </summary>
    private bool GetGroup(int oddSum, int modules, out int oddMaxWidth, out int evenMaxWidth, out int groupStart, out int oddTotal, out int evenTotal)
    {
    oddMaxWidth = evenMaxWidth = groupStart = oddTotal = evenTotal = -1;
        switch (oddSum)
        {
                case 17:
        oddMaxWidth = 6;
    evenMaxWidth = 3;
    groupStart = 0;
    oddTotal = 6538;
    evenTotal = 28;
    break;
                case 13:
        oddMaxWidth = 5;
    evenMaxWidth = 4;
    groupStart = 183064;
    oddTotal = 875;
    evenTotal = 728;
    break;
                case 9:
        oddMaxWidth = 3;
    evenMaxWidth = 6;
    groupStart = 820064;
    oddTotal = 28;
    evenTotal = 6454;
    break;
                case 15:
        oddMaxWidth = 5;
    evenMaxWidth = 4;
    groupStart = 1000776;
    oddTotal = 2415;
    evenTotal = 203;
    break;
                case 11:
        oddMaxWidth = 4;
    evenMaxWidth = 5;
    groupStart = 1491021;
    oddTotal = 203;
    evenTotal = 2408;
    break;
                case 19:
        oddMaxWidth = 8;
    evenMaxWidth = 1;
    groupStart = 1979845;
    oddTotal = 17094;
    evenTotal = 1;
    break;
                case 7:
        oddMaxWidth = 1;
    evenMaxWidth = 8;
    groupStart = 1996939;
    oddTotal = 1;
    evenTotal = 16632;
    break;
                default:
    break;
    }
    return groupStart != -1;
}
}
}
