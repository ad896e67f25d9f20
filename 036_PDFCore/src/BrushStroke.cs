/*
 * Describes a stroke painted with a ColorSource brush and writes it as path operations into a
 * content MemoryStream through a PdfWriter. WriteStroke and WriteStrokeAppearance write the brush
 * for stroking or for filling. When the brush is a ResourcePaint, its geometry's output goes
 * first. WriteChanges compares this stroke's settings with those of another StrokeBase and writes
 * operations only for the ones that differ. A caller can therefore keep the current stroke and
 * pass in the next one to move from one to the other.
 */
using System.IO;
using System;


class BrushStroke : StrokeBase
{

	/// <summary>
	/// The setter accepts 0 to 11.5 inclusive, and every constructor starts it at 10.
	/// </summary>
	private float miterLimit;

	private float lineWidth;

	private ColorSource brush;

	private LineCapType lineCap;

	private LineJoinType lineJoin;

	private FillPaint fill;

	/// <summary>
	/// Held as a fraction from 0 to 1 while the Opacity property works in percent; for example,
	/// setting Opacity to 50 stores 0.5 and reading it back returns 50.
	/// </summary>
	private float opacity;

	public override float MiterLimit
	{
		get
		{
			return miterLimit;
		}
		set
		{
			// This equality check runs before validation, so assigning the current value returns
			// without any range check.
			if (miterLimit == value)
			{
				return;
			}
			if (value < 0f || value > 11.5f)
			{
				throw new MiterLimitException();
			}
			miterLimit = value;
		}
	}

	public override float Opacity
	{
		get
		{
			return opacity * 100f;
		}
		set
		{
			if (value < 0f || value > 100f)
			{
				throw new OpacityRangeException();
			}
			opacity = value / 100f;
		}
	}

	public override FillPaint Fill
	{
		get
		{
			return fill;
		}
		set
		{
			if (value == null)
			{
				throw new NullReferenceException();
			}
			fill = value;
		}
	}

	public override float LineWidth
	{
		get
		{
			return lineWidth;
		}
		set
		{
			if (value <= 0f)
			{
				throw new ArgumentOutOfRangeException();
			}
			lineWidth = value;
		}
	}

	public override LineCapType LineCap
	{
		get
		{
			return lineCap;
		}
		set
		{
			lineCap = value;
		}
	}

	public override LineJoinType LineJoin
	{
		get
		{
			return lineJoin;
		}
		set
		{
			lineJoin = value;
		}
	}

	public ColorSource Brush
	{
		get
		{
			return brush;
		}
		set
		{
			if (value == null)
			{
				throw new NullReferenceException();
			}
			brush = value;
		}
	}

	/// <summary>
	/// Default stroke: black RGB brush, width 1, butt caps, miter joins, a new FillPaint, full
	/// opacity and a miter limit of 10.
	/// </summary>
	public BrushStroke()
	{
		lineWidth = 1f;
		brush = new RgbColor(0, 0, 0);
		lineCap = LineCapType.Butt;
		lineJoin = LineJoinType.Miter;
		fill = new FillPaint();
		opacity = 1f;
		miterLimit = 10f;
	}

	public BrushStroke(ColorSource source)
	{
		if (source == null)
		{
			throw new ArgumentNullException();
		}
		lineWidth = 1f;
		brush = source;
		lineCap = LineCapType.Butt;
		lineJoin = LineJoinType.Miter;
		fill = new FillPaint();
		opacity = 1f;
		miterLimit = 10f;
	}

	public BrushStroke(ColorSource source, float width)
	{
		if (source == null)
		{
			throw new ArgumentNullException(StringTable.GetString("Field_Some5", 58545));
		}
		// The width is only checked for being negative, so this overload accepts a width of zero.
		if (width < 0f)
		{
			throw new ArgumentOutOfRangeException(StringTable.GetString("Field_Some5", 62717));
		}
		lineWidth = width;
		brush = source;
		lineCap = LineCapType.Butt;
		lineJoin = LineJoinType.Miter;
		fill = new FillPaint();
		opacity = 1f;
		miterLimit = 10f;
	}

	public override object Clone()
	{
		// MemberwiseClone copies every field, so the brush is cloned separately to give the copy
		// its own brush; the fill reference stays shared between the copy and the original.
		BrushStroke stroke = MemberwiseClone() as BrushStroke;
		stroke.brush = brush.Clone() as ColorSource;
		return stroke;
	}

	internal override void WriteStroke(MemoryStream stream, PdfWriter writer)
	{
		// For a ResourcePaint brush, the brush geometry's stroke output is written into the stream
		// before the brush operation.
		ResourcePaint resourcePaint = brush as ResourcePaint;
		if (resourcePaint != null)
		{
			brush.Geometry.WriteStroke(stream, writer);
		}
		PathOperation operation = new BrushStrokeOperation(brush);
		operation.Write(stream);
	}

	internal override void WriteStrokeAppearance(MemoryStream stream, PdfWriter writer)
	{
		ResourcePaint resourcePaint = brush as ResourcePaint;
		if (resourcePaint != null)
		{
			brush.Geometry.WriteFill(stream, writer);
		}
		PathOperation operation = new BrushFillOperation(brush);
		operation.Write(stream);
	}

	internal override void WriteChanges(StrokeBase other, MemoryStream stream, PdfWriter writer)
	{
		// Each check compares this stroke's value with the other's and, only on a difference,
		// writes an operation carrying the other's value, in the fixed order fill, cap, join,
		// miter limit, opacity, width, then paint.
		if (!fill.Equals(other.Fill))
		{
			PathOperation fillOperation = new FillPaintOperation(other.Fill);
			fillOperation.Write(stream);
		}
		if (!lineCap.Equals(other.LineCap))
		{
			PathOperation capOperation = new LineCapOperation(other.LineCap);
			capOperation.Write(stream);
		}
		if (!lineJoin.Equals(other.LineJoin))
		{
			PathOperation joinOperation = new LineJoinOperation(other.LineJoin);
			joinOperation.Write(stream);
		}
		if (!miterLimit.Equals(other.MiterLimit))
		{
			PathOperation miterOperation = new MiterLimitOperation(other.MiterLimit);
			miterOperation.Write(stream);
		}
		// Opacity is compared as a fraction. For example, this stroke at 1 and the other at
		// Opacity 40 gives 0.4, which differs. A dictionary holding 0.4 is then registered as an
		// ExtGState resource, and the returned resource name is written by a DashOperation.
		if (!opacity.Equals(other.Opacity / 100f))
		{
			EncryptionDictionary dictionary = new EncryptionDictionary();
			dictionary.Add(StringTable.GetString("Field_Some6", 58594), new NumberValue(other.Opacity / 100f));
			string resourceName = writer.AddResource(RecordKind.ExtGState, dictionary);
			PathOperation stateOperation = new DashOperation(resourceName);
			stateOperation.Write(stream);
		}
		if (!lineWidth.Equals(other.LineWidth))
		{
			PathOperation widthOperation = new LineWidthOperation(other.LineWidth);
			widthOperation.Write(stream);
		}
		// When the other stroke is also a BrushStroke, paint is written only if its brush is
		// unequal to this one; any other stroke type always has its full stroke written.
		if (other is BrushStroke)
		{
			BrushStroke otherStroke = other as BrushStroke;
			if (!brush.Equals(otherStroke.Brush))
			{
				if (otherStroke.brush is ResourcePaint)
				{
					otherStroke.brush.Geometry.WriteStroke(stream, writer);
				}
				other.WriteStroke(stream, writer);
			}
		}
		else
		{
			other.WriteStroke(stream, writer);
		}
	}
}
