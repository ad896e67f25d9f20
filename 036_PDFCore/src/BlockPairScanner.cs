/*
 * Decodes a four-character symbol from one scan row. It reads four character width groups plus a
 * second finder around the known one, decodes each character and picks the closest-matching
 * combination against both finder sets. The four values are packed into one number, whose digits
 * become the result text. All reads share the left and right positions they advance, so their call
 * order fixes which bars each group covers.
 */
using System;
using System.Collections;
using System.Drawing;

class BlockPairScanner : dzv
{
    public BlockPairScanner() : this(null) { }
    private int[] characterModules = new int[4]{
16,
15,
16,
15
};
    public BlockPairScanner(dvx reader) : base(reader)
    {
        bbbd = dzq.bbch;
        bbbe = false;
        bbbj = false;
    }
    public override ShapeKind aztv()
    {
        return ShapeKind.bbdx;
    }
    protected override ContourResult azwx(int row, BitRow bits, int left, int right, ArrayList finders)
    {
        int[][] widths = new int[4][];
    widths[0] = bbbx(bits, ref left, bbbn, false, true);
    widths[1] = bbbx(bits, ref right, bbbn, true, false);
    // The right-hand reads advance right in place, so after the first finder the order is
    // character 1, character 3, the second finder, then character 2.
    widths[3] = bbbx(bits, ref right, bbbn, true, true);
    int[] finderWidths = bbbx(bits, ref right, bbbf, true, false);
    widths[2] = bbbx(bits, ref right, bbbn, true, false);
    if(widths[0] == null || widths[1] == null || widths[2] == null || widths[3] == null || finderWidths == null)
    {
        return null;
    }
    ArrayList[] candidates = new ArrayList[4];
    for(int index = 0;index < 4;index++)
    {
        candidates[index] = bbbg.bazx(widths[index], characterModules[index], ((index % 2) == 0) ? dzg.bce : dzg.bcf, bbbo);
        if((candidates[index]).Count == 0)
        {
            return null;
        }
    }
    var secondFinders = bbbs(finderWidths, dzq.bbch);
    if((secondFinders).Count == 0)
    {
        return null;
    }
    var finderSets = new ArrayList[2];
    finderSets[0] = finders;
    finderSets[1] = secondFinders;
    float distance;
    var best = bbbz(candidates, finderSets, out distance);
    if(best == null || distance > dzr.bbbp)
    {
        return null;
    }
    // Example: values 1 and 2 give 1597*1+2 = 1599. The right pair is built the same way, and the
    // two combine as 4537077*leftPair+rightPair.
    int leftPair = 1597 * ((dzf)(candidates[0][best[0]])).bazo + ((dzf)(candidates[1][best[1]])).bazo;
    int rightPair = 1597 * ((dzf)(candidates[2][best[2]])).bazo + ((dzf)(candidates[3][best[3]])).bazo;
    long value = 4537077L * leftPair + rightPair;
    var result = new ContourResult();
    left++;
    bbbx(bits, ref left, 1, false, false);
    bbbx(bits, ref right, 2, true, true);
    result.Bounds = new Rectangle(left, row, right - left, 1);
    result.Text = bbbw(Convert.ToString(value));
    // A distance of 0 gives 1, and a distance of 9 gives 0.75.
    result.Confidence = (36F - distance)/36F;
    result.RawData = bbcb(candidates, best);
    return result;
}
}
