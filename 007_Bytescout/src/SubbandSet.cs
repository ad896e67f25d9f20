using System;

internal class SubbandSet : ICloneable
{
	public int OriginX { get; set; }

	public int OriginY { get; set; }

	public int Width { get; set; }

	public int Height { get; set; }

	public Subband[] Resolutions { get; set; }

	public object Clone()
	{
		SubbandSet copy = new SubbandSet();
		copy.Resolutions = (Subband[])Resolutions.Clone();
		copy.OriginX = OriginX;
		copy.OriginY = OriginY;
		copy.Width = Width;
		copy.Height = Height;
		return copy;
	}
}
