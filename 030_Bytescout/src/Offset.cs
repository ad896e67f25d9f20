/// <summary>
/// Two mutable doubles, X and Y, both starting at zero.
/// </summary>
internal class Offset
{
    public double X = 0.0;

    public double Y = 0.0;
}
