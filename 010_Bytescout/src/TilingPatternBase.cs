/// <summary>
/// Base class for tiling patterns.
/// </summary>
internal abstract class TilingPatternBase : PatternColorSpace2
{
	/// <summary>
	/// How the pattern cell is painted
	/// </summary>
	public abstract PaintKind PaintType { get; }

	/// <summary>
	/// Which tiling type should be used?
	/// </summary>
	public abstract TilingKind TilingType { get; set; }

	/// <summary>
	/// Height of a pattern cell
	/// </summary>
	public abstract float Height { get; set; }

	/// <summary>
	/// Width of a pattern cell
	/// </summary>
	public abstract float Width { get; set; }

	/// <summary>
	/// Horizontal spacing of pattern cells
	/// </summary>
	public abstract float XStep { get; set; }

	/// <summary>
	/// Vertical spacing of pattern cells
	/// </summary>
	public abstract float YStep { get; set; }

	/// <summary>
	/// An affine transformation matrix to do a rotation, shearing
	/// or scaling of the pattern
	/// </summary>
	public abstract float[] Matrix { get; set; }
	
	/// <summary>
	/// Gets the type of the pattern, which is always Tiling.
	/// </summary>
	public override PatternKind PatternType
	{
		get { return PatternKind.Tiling; }
	}
}
