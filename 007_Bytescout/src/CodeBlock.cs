/*
 * Holds one code block's bounds, inclusion state, zero bit-plane count, pass, length counters,
 * coefficient list and decoding objects.
 */
using System;

internal class CodeBlock : ICloneable
{
	public int X0 { get; set; }

	public int Y0 { get; set; }

	public int X1 { get; set; }

	public int Y1 { get; set; }

	public bool Included { get; set; }

	public int Inclusion { get; set; }

	public LevelMode Pass { get; set; }

	public int ZeroBitPlanes { get; set; }

	public ImageSize[] Coefficients { get; set; }

	public int PassCount { get; set; }

	public int LengthBits { get; set; }

	public int DataLength { get; set; }

	public ArithmeticDecoder Decoder { get; set; }

	public ContextStates Contexts { get; set; }

	/// <summary>
	/// Copies the bounds and counters, plus a new Coefficients array made by Array.Clone. Decoder
	/// and Contexts stay unset on the copy. Coefficients must be non-null.
	/// </summary>
	public object Clone()
	{
		CodeBlock copy = new CodeBlock();
		copy.X0 = X0;
		copy.Y0 = Y0;
		copy.X1 = X1;
		copy.Y1 = Y1;
		copy.Coefficients = (ImageSize[])Coefficients.Clone();
		copy.PassCount = PassCount;
		copy.LengthBits = LengthBits;
		copy.DataLength = DataLength;
		copy.ZeroBitPlanes = ZeroBitPlanes;
		copy.Pass = Pass;
		copy.Inclusion = Inclusion;
		copy.Included = Included;
		return copy;
	}
}
