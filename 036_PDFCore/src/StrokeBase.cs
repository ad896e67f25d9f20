/*
 * Defines the settings every stroke exposes and three writing steps: the full stroke, a fill-style
 * appearance, and only the changes needed to go from this stroke to another.
 */
using System.IO;


abstract class StrokeBase
{

	public abstract float MiterLimit
	{
		get;
		set;
	}

	public abstract FillPaint Fill
	{
		get;
		set;
	}

	public abstract float LineWidth
	{
		get;
		set;
	}

	public abstract LineCapType LineCap
	{
		get;
		set;
	}

	public abstract LineJoinType LineJoin
	{
		get;
		set;
	}

	public abstract float Opacity
	{
		get;
		set;
	}

	public abstract object Clone();

	internal abstract void WriteStroke(MemoryStream stream, PdfWriter writer);

	internal abstract void WriteChanges(StrokeBase other, MemoryStream stream, PdfWriter writer);

	internal abstract void WriteStrokeAppearance(MemoryStream stream, PdfWriter writer);
}
