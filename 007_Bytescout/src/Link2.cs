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

	public int Precision { get; set; }

	public int Shift { get; set; }

	public int X0 { get; set; }

	public int Y0 { get; set; }

	public int X1 { get; set; }

	public int Y1 { get; set; }

	public int[] Lengths
	{
		get
		{
			return lengths;
		}
	}

	public int[] Offsets
	{
		get
		{
			return offsets;
		}
	}

	public int[] Weights
	{
		get
		{
			return weights;
		}
	}

	public int[] Levels
	{
		get
		{
			return levels;
		}
	}

	public SubbandSet Parameters { get; set; }

	public object Clone()
	{
		Link2 copy = new Link2();
		copy.Precision = Precision;
		copy.Shift = Shift;
		copy.X0 = X0;
		copy.Y0 = Y0;
		copy.X1 = X1;
		copy.Y1 = Y1;
		copy.lengths = lengths;
		copy.offsets = offsets;
		copy.weights = weights;
		copy.levels = levels;
		if (Parameters != null)
			copy.Parameters = (SubbandSet)Parameters.Clone();
		return copy;
	}
}
