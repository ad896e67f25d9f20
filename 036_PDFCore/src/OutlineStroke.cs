/*
 * Describes a stroke whose shape comes from a GeometryData object, with most shape-related
 * properties reading or writing that object directly. Line cap, join, width, miter limit, fill and
 * opacity are held in this object instead. WriteStroke and WriteStrokeAppearance pass stroke or
 * fill output to the geometry. WriteChanges writes only the settings that differ from another
 * StrokeBase, then either the geometry difference or the other's full stroke.
 */
using System.IO;
using System;


class OutlineStroke : StrokeBase
{

	private GeometryData geometry;

	/// <summary>
	/// Set to 1 by the constructor. WriteChanges compares the other stroke's LineWidth with this
	/// value, so a width of 3 writes a width operation and a width of 1 writes none.
	/// </summary>
	private float baseLineWidth;

	private float miterLimit;

	/// <summary>
	/// The constructor does not set this, so LineWidth reads 0 until assigned.
	/// </summary>
	private float lineWidth;

	private LineCapType lineCap;

	private LineJoinType lineJoin;

	private FillPaint fill;

	private float opacity;

	public BoundsBox Bounds
	{
		get
		{
			return geometry.Bounds;
		}
	}

	public FillMode Transform
	{
		get
		{
			return geometry.Mode;
		}
		set
		{
			geometry.Mode = value;
		}
	}

	public float CenterX
	{
		get
		{
			return geometry.Height;
		}
	}

	public float CenterY
	{
		get
		{
			return geometry.Width;
		}
	}

	public float RadiusX
	{
		get
		{
			return geometry.ScaleX;
		}
		set
		{
			// Zero is accepted; only negative radii throw ArgumentException.
			if (value < 0f)
			{
				throw new ArgumentException();
			}
			geometry.ScaleX = value;
		}
	}

	public float RadiusY
	{
		get
		{
			return geometry.ScaleY;
		}
		set
		{
			if (value < 0f)
			{
				throw new ArgumentException();
			}
			geometry.ScaleY = value;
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
			if (value < 0f)
			{
				throw new ArgumentException();
			}
			lineWidth = value;
		}
	}

	public override float MiterLimit
	{
		get
		{
			return miterLimit;
		}
		set
		{
			// Assigning the current value returns before the 0 to 11.5 range check.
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
			// Stored as a fraction: an Opacity of 80 becomes 0.8 and reads back as 80.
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

	internal float[] DashPattern
	{
		get
		{
			return geometry.Transform;
		}
		set
		{
			// The array must hold exactly six values; any other length throws DashLengthException
			// before the geometry is changed.
			if (value.Length != 6)
			{
				throw new DashLengthException();
			}
			geometry.Transform = value;
		}
	}

	public OutlineStroke(float width, float height)
	{
		if (width < 0f)
		{
			throw new ArgumentOutOfRangeException(StringTable.GetString("Field_Some3", 61452));
		}
		if (height < 0f)
		{
			throw new ArgumentOutOfRangeException(StringTable.GetString("Field_Some3", 59505));
		}
		// Only negative sizes are rejected, so both may be zero.
		geometry = new GeometryData(width, height);
		baseLineWidth = 1f;
		lineCap = LineCapType.Butt;
		lineJoin = LineJoinType.Miter;
		fill = new FillPaint();
		opacity = 1f;
		miterLimit = 10f;
	}

	public override object Clone()
	{
		// The copy gets its own GeometryData so that geometry edits on one do not reach the other,
		// while the fill reference stays shared.
		OutlineStroke stroke = MemberwiseClone() as OutlineStroke;
		stroke.geometry = geometry.Clone() as GeometryData;
		return stroke;
	}

	internal override void WriteStroke(MemoryStream stream, PdfWriter writer)
	{
		geometry.WriteStroke(stream, writer);
	}

	internal override void WriteStrokeAppearance(MemoryStream stream, PdfWriter writer)
	{
		geometry.WriteFill(stream, writer);
	}

	internal override void WriteChanges(StrokeBase other, MemoryStream stream, PdfWriter writer)
	{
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
		// The other's percent value is compared as a fraction. When it differs, a dictionary
		// holding that fraction is registered as an ExtGState resource and referenced by the
		// returned name.
		if (!opacity.Equals(other.Opacity / 100f))
		{
			EncryptionDictionary dictionary = new EncryptionDictionary();
			dictionary.Add(StringTable.GetString("Field_Some4", 57380), new NumberValue(other.Opacity / 100f));
			string resourceName = writer.AddResource(RecordKind.ExtGState, dictionary);
			PathOperation stateOperation = new DashOperation(resourceName);
			stateOperation.Write(stream);
		}
		if (!baseLineWidth.Equals(other.LineWidth))
		{
			PathOperation widthOperation = new LineWidthOperation(other.LineWidth);
			widthOperation.Write(stream);
		}
		// Between two OutlineStrokes only the geometry difference is written; any other stroke
		// type always gets its full stroke.
		if (other is OutlineStroke)
		{
			geometry.WriteDeltaStroke((other as OutlineStroke).geometry, stream, writer);
		}
		else
		{
			other.WriteStroke(stream, writer);
		}
	}
}
