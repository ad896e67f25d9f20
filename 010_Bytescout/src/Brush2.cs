/// <summary>
/// Base class for brush colors.
/// </summary>
internal abstract class Brush2 : ColorSpace
{
}
