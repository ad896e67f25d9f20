/*
 * Bounds plus a subband array, with a Clone that gives the copy its own array.
 */
using System;

internal class SubbandSet : ICloneable
{
	public int X0 { get; set; }

	public int Y0 { get; set; }

	public int X1 { get; set; }

	public int Y1 { get; set; }

	public Subband[] Subbands { get; set; }

	/// <summary>
	/// Array.Clone makes the new Subbands array, so Subbands must be non-null.
	/// </summary>
	public object Clone()
	{
		SubbandSet copy = new SubbandSet();
		copy.Subbands = (Subband[])Subbands.Clone();
		copy.X0 = X0;
		copy.Y0 = Y0;
		copy.X1 = X1;
		copy.Y1 = Y1;
		return copy;
	}
}
