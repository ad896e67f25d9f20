using System;
using System.Collections;
using System.Drawing;

class StatefulPairScanner : dzv
{
    private int rowIndex;
    private bool spansRows;
    public StatefulPairScanner() : this(null) { }
    private System.Collections.ArrayList[] rowCandidates = new System.Collections.ArrayList[4];
    private System.Collections.ArrayList[] finderSets = new System.Collections.ArrayList[2];
    private int[] characterModules = new int[2]{
16,
15
};
    public StatefulPairScanner(dvx reader) : base(reader)
    {
    }
    public override ShapeKind aztv()
    {
        return ShapeKind.bbec;
    }
    public override void Reset()
    {
        rowIndex = 0;
    }
    protected override void bbbv(int line)
    {
        if(line == 0)
        {
            Reset();
        }
        bbbd = ((rowIndex == 0) ? dzq.bbch : dzq.bbci);
        bbbe = (rowIndex == 1);
    bbbj = (rowIndex == 1);
}
    protected override ContourResult azwx(int row, BitRow bits, int left, int right, ArrayList finders)
    {
        int[][] widths = new int[2][];
    // On the second row the left read fills widths[1] and the right read fills widths[0].
    widths[rowIndex] = bbbx(bits, ref left, bbbn, false, true);
    widths[1 - rowIndex] = bbbx(bits, ref right, bbbn, true, false);
    if(widths[0] == null || widths[1] == null)
    {
        return null;
    }
    for(int index = 0; index < 2; index++)
    {
        // Slots 0-1 hold the first row's characters and slots 2-3 hold the second row's, giving
        // bbbz four lists as in the single-row scanner.
        rowCandidates[2 * rowIndex + index] = bbbg.bazx(widths[index], characterModules[index], ((index % 2) == 0) ? dzg.bce : dzg.bcf, bbbo);
        if(rowCandidates[2 * rowIndex + index].Count == 0)
        {
            return null;
        }
    }
    if(rowIndex == 0)
    {
        finderSets[0] = finders;
        rowIndex = 1;
        bbbk = left;
        bbbl = right;
        bbbm = row;
        spansRows = true;
        // Returning null defers the result; the next call, with rowIndex 1, completes the symbol.
        return null;
    }
    else
    {
        finderSets[1] = finders;
    }
    float distance;
    var best = bbbz(rowCandidates, finderSets, out distance);
    if(best == null || distance > dzr.bbbp)
    {
        return null;
    }
    int leftPair = 1597 * ((dzf)(rowCandidates[0][best[0]])).bazo + ((dzf)(rowCandidates[1][best[1]])).bazo;
    int rightPair = 1597 * ((dzf)(rowCandidates[2][best[2]])).bazo + ((dzf)(rowCandidates[3][best[3]])).bazo;
    long value = 4537077L * leftPair + rightPair;
    var result = new ContourResult();
    // A two-row result spans from the stored first row to this one, so rows 40 and 46 give top 40
    // and height 6.
    int height = spansRows ? (row - bbbm) : 1;
    int top = spansRows ? bbbm : row;
    left++;
    bbbx(bits, ref left, 1, false, false);
    bbbx(bits, ref right, 2, true, true);
    result.Bounds = new Rectangle(left, top, right - left, height);
    result.Text = bbbw(Convert.ToString(value));
    result.Confidence = (36F - distance)/36F;
    result.RawData = bbcb(rowCandidates, best);
    spansRows = false;
    return result;
}
}
