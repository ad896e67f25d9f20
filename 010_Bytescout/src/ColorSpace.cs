using System;
namespace Bytescout.PDF
{

/// <summary>
/// Base class for colors. This type can't be used by you, only the derived
/// classes.
/// </summary>
public abstract class Color : ICloneable
{
	/// <summary>
	/// Gets the color space of this color.
	/// </summary>
	public abstract Colorspace Colorspace { get; }

	/// <summary>
	/// Deep-clones this color.
	/// </summary>
	public abstract object Clone();

	/// <summary>
	/// Returns the color's components as a float array.
	/// </summary>
	internal abstract float[] ToArray();
}

}
