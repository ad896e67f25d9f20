/*
 * Holds a precinct's size and bounds, four three-entry arrays and an optional subband set. BandX0,
 * BandX1, BandY0 and BandY1 return the lengths, offsets, weights and levels arrays as they stand.
 * The getters hand out the live arrays, so callers fill them in place.
 */
using System;

internal class Link2 : ICloneable
{
	private int[] lengths;
	private int[] offsets;
	private int[] weights;
	private int[] levels;

	public Link2()
	{
		lengths = new int[3];
		offsets = new int[3];
		weights = new int[3];
		levels = new int[3];
	}

	public int PrecinctWidth { get; set; }

	public int PrecinctHeight { get; set; }

	public int X0 { get; set; }

	public int Y0 { get; set; }

	public int X1 { get; set; }

	public int Y1 { get; set; }

	public int[] BandX0
	{
		get
		{
			return lengths;
		}
	}

	public int[] BandX1
	{
		get
		{
			return offsets;
		}
	}

	public int[] BandY0
	{
		get
		{
			return weights;
		}
	}

	public int[] BandY1
	{
		get
		{
			return levels;
		}
	}

	public SubbandSet Bands { get; set; }

	/// <summary>
	/// Each array is cloned into the copy, so later writes to the copy's band arrays do not reach
	/// this instance. Bands is cloned only when set.
	/// </summary>
	public object Clone()
	{
		Link2 copy = new Link2();
		copy.PrecinctWidth = PrecinctWidth;
		copy.PrecinctHeight = PrecinctHeight;
		copy.X0 = X0;
		copy.Y0 = Y0;
		copy.X1 = X1;
		copy.Y1 = Y1;
		copy.lengths = (int[])lengths.Clone();
		copy.offsets = (int[])offsets.Clone();
		copy.weights = (int[])weights.Clone();
		copy.levels = (int[])levels.Clone();
		if (Bands != null)
			copy.Bands = (SubbandSet)Bands.Clone();
		return copy;
	}
}
