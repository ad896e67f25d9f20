/*
 * Configures a PathBuilder2 from the reader's settings, traces the image with an AztecDetector
 * bound to a Grid of that image, and returns the results left after dropping overlaps.
 */
using System.Collections.Generic;

internal class AztecReader : RecognizerBase
{
	public int MinLayers
	{
		get
		{
			return this.minLayers;
		}
		set
		{
			this.minLayers = value;
		}
	}

	public override ShapeKind GetBarcodeFormat()
	{
		return ShapeKind.Aztec;
	}

	protected override ContourResult[] DecodeAll()
	{
		Grid grid = new Grid(this.Image);
		AztecDetector detector = new AztecDetector(grid, this.bmuj, this.tryHarder);
		ContourResult[] results = new ContourResult[0];
		// Abort is checked once, before tracing, and raises AbortException.
		if (this.IsAborted())
		{
			throw new AbortException();
		}
		PathBuilder2 builder = new PathBuilder2
		{
			MaxProbeSteps = this.MinLayers
		};
		// MinLayers feeds MaxProbeSteps and MaxSize feeds MinSegmentCount, as assigned here.
		builder.bbow = this.DefaultDensity;
		builder.bbre = this.DefaultMargin;
		builder.MaxResults = this.bmug;
		builder.MinSegmentCount = this.maxSize;
		builder.deadline = this.azxv;
		ContourResult[] first = builder.Trace(this.Image, detector, this.bmue, this.bmuf);
		results = this.MergeResults(results, first);
		return results;
	}

	/// <summary>
	/// Appends each src result whose Bounds meet no dest result; src entries are not compared with
	/// one another, so with an empty dest every src result is kept.
	/// </summary>
	private ContourResult[] MergeResults(ContourResult[] dest, ContourResult[] src)
	{
		List<ContourResult> list = new List<ContourResult>(dest);
		for (int i = 0; i < src.Length; i++)
		{
			ContourResult result = src[i];
			bool overlaps = false;
			foreach (ContourResult existing in dest)
			{
				if (existing.Bounds.IntersectsWith(result.Bounds))
				{
					overlaps = true;
					break;
				}
			}
			if (!overlaps)
			{
				list.Add(result);
			}
		}
		return list.ToArray();
	}

	public int MaxSize
	{
		get
		{
			return this.maxSize;
		}
		set
		{
			this.maxSize = value;
		}
	}

	public bool TryHarder
	{
		get
		{
			return this.tryHarder;
		}
		set
		{
			this.tryHarder = value;
		}
	}

	private bool tryHarder;

	private int maxSize = 2147483647;

	internal double DefaultDensity = 11.0;

	internal double DefaultMargin = 0.15;

	private int minLayers;
}
