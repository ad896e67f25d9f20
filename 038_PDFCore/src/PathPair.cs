/*
 * Owns an outline path and a fill GraphicsPath. Dispose frees each one that is non-null, while
 * Clear only drops both references and disposes nothing.
 */
using System;

internal class PathPair : IDisposable
{
	public System.Drawing.Drawing2D.GraphicsPath Outline;

	public System.Drawing.Drawing2D.GraphicsPath Fill;

	public PathPair(System.Drawing.Drawing2D.GraphicsPath outline, System.Drawing.Drawing2D.GraphicsPath fill)
	{
		Outline = outline;
		Fill = fill;
	}

	public void Clear()
	{
		Outline = null;
		Fill = null;
	}

	public void Dispose()
	{
		if (Outline != null)
		{
			Outline.Dispose();
		}
		if (Fill != null)
		{
			Fill.Dispose();
		}
	}
}
