/// <summary>
/// Abstract contract for chart series: a kind, X and Y float arrays, and table data.
/// </summary>
internal abstract class ChartSeriesBase
{
    public abstract AlignmentKind Kind { get; }

    public abstract float[] Xs { get; set; }

    public abstract float[] Ys { get; set; }

    public abstract TableData Data { get; }

    protected ChartSeriesBase()
    {
    }
}
