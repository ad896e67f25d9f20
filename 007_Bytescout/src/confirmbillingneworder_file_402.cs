using System;
using System.Collections.Generic;
using System.IO;
using Bytescout.PDF;

/// <summary>
/// Writes content primitives into a page content stream.
/// </summary>
internal static class ContentWriter
{
	/// <summary>
	/// Writes the primitive into the content stream inside a q ... Q block. When the stream already has content,
	/// the primitive is placed before its closing Q.
	/// </summary>
	/// <param name="s">Output stream.</param>
	/// <param name="op">Primitive to write.</param>
	public static void Serialize(MemoryStream s, IStreamedObject op)
	{
		if (s.Length != 0)
		{
			s.Position = s.Length - 2;
			s.WriteByte(13);
			op.Serialize(s);
			s.WriteByte(13);
			s.WriteByte(81);
		}
		else
		{
			s.Position = s.Length;
			s.WriteByte(113);
			s.WriteByte(13);
			op.Serialize(s);
			s.WriteByte(13);
			s.WriteByte(81);
		}
	}
}

/// <summary>
/// Elliptical arc path built from Bezier curves.
/// </summary>
/// <seealso cref="IStreamedObject" />
internal class ArcPath : IStreamedObject
{
	private List<IStreamedObject> items;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationPath;

	/// <summary>
	/// Initializes a new instance of the <see cref="ArcPath"/> class.
	/// </summary>
	/// <param name="x">X-axe of ellipse center.</param>
	/// <param name="y">Y-axe of ellipse center.</param>
	/// <param name="radiusX">The radius by X-axe.</param>
	/// <param name="radiusY">The radius by Y-axe.</param>
	/// <param name="startAngle">The start angle.</param>
	/// <param name="sweepAngle">The sweep angle.</param>
	/// <exception cref="ArgumentOutOfRangeException">
	/// radiusX - radiusX out of range.
	/// or
	/// radiusY - radiusY out of range.
	/// </exception>
	public ArcPath(float x, float y, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		items = new List<IStreamedObject>();

		if (radiusX < 0.0f)
			throw new ArgumentOutOfRangeException(Strings.radiusX___________radiusX_out_of_range);
		if (radiusY < 0.0f)
			throw new ArgumentOutOfRangeException(Strings.radiusY___________radiusY_out_of_range);

		NormalizeAngles(ref startAngle, ref sweepAngle);

		float curAngle = startAngle;

		items.Add(new MoveToOperator((float) (x + radiusX*Math.Cos(startAngle)),
			(float) (y + radiusY*Math.Sin(startAngle))));

		while (Math.Abs(sweepAngle) > 90.0F*(float) Math.PI/180)
		{
			if (sweepAngle < 0)
			{
				InternalArcToClockwise(x, y, radiusX, radiusY, curAngle, -90.0F*(float) Math.PI/180);

				sweepAngle += 90.0F*(float) Math.PI/180;
				curAngle -= 90.0F*(float) Math.PI/180;
			}
			else
			{
				InternalArcToClockwise(x, y, radiusX, radiusY, curAngle, 90.0F*(float) Math.PI/180);

				sweepAngle -= 90.0F*(float) Math.PI/180;
				curAngle += 90.0F*(float) Math.PI/180;
			}
		}

		InternalArcToClockwise(x, y, radiusX, radiusY, curAngle, sweepAngle);
	}

	private void InternalArcToClockwise(float x, float y, float radiusX, float radiusY, float startAngle,
		float sweepAngle)
	{
		float cos = (float) Math.Cos(sweepAngle/2);
		float sin = (float) Math.Sin(sweepAngle/2);
		float a1 = 1 - cos;
		float t = a1*4/3f;
		float b1 = sin - t*cos/sin;

		float cos1 = (float) Math.Cos(startAngle + sweepAngle/2);
		float sin1 = (float) Math.Sin(startAngle + sweepAngle/2);

		float cx = x + radiusX*((cos + t)*cos1 + b1*sin1);
		float cy = y + radiusY*((cos + t)*sin1 - b1*cos1);
		float cx1 = x + radiusX*((cos + t)*cos1 - b1*sin1);
		float cy1 = y + radiusY*((cos + t)*sin1 + b1*cos1);
		float cx2 = x + radiusX*(cos*cos1 - sin*sin1);
		float cy2 = y + radiusY*(cos*sin1 + sin*cos1);

		items.Add(new BezierCurveOperator(cx, cy, cx1, cy1, cx2, cy2));
	}

	private void NormalizeAngles(ref float startAngle, ref float sweepAngle)
	{
		startAngle = startAngle*((float) Math.PI/180);
		sweepAngle = sweepAngle*((float) Math.PI/180);

		while (startAngle > 2*(float) Math.PI)
			startAngle -= (float) (2*Math.PI);

		while (startAngle < 0)
			startAngle += (float) (2*Math.PI);
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (i != 0)
				s.WriteByte(13);
			items[i].Serialize(s);
		}
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Rounded rectangle path.
/// </summary>
/// <seealso cref="IStreamedObject" />
internal class RoundedRectanglePath : IStreamedObject
{
	private List<IStreamedObject> items;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationPath;

	/// <summary>
	/// Initializes a new instance of the <see cref="RoundedRectanglePath"/> class.
	/// </summary>
	/// <param name="x">The X-axe of rectangle corner.</param>
	/// <param name="y">The Y-axe of rectangle corner.</param>
	/// <param name="width">The width of rectangle.</param>
	/// <param name="height">The height of rectangle.</param>
	/// <param name="radius">The radius of rounded corner.</param>
	/// <exception cref="ArgumentOutOfRangeException">
	/// radius - Specified rectangle is too small for rounded corners.
	/// or
	/// width - Width is out of range.
	/// or
	/// height - Height is out of range.
	/// </exception>
	public RoundedRectanglePath(float x, float y, float width, float height, float radius)
	{
		items = new List<IStreamedObject>();

		if (radius < 0.0f)
			throw new ArgumentOutOfRangeException(Strings.radius___________Specified_rectangle_is_too_small_for_rounded_corners);
		if (width < 0.0f)
			throw new ArgumentOutOfRangeException(Strings.width___________Width_is_out_of_range);
		if (height < 0.0f)
			throw new ArgumentOutOfRangeException(Strings.height___________Height_is_out_of_range);
		if (radius > height/2 || radius > width/2)
			throw new ArgumentOutOfRangeException(Strings.radius___________Specified_rectangle_is_too_small_for_rounded_corners);

		items.Add(new MoveToOperator(x + radius, y));
		items.Add(new LineToOperator(x + width - radius, y));
		InternalArcToClockwise(x + width - radius, y + radius, radius, radius, 270.0F*(float) Math.PI/180,
			90.0F*(float) Math.PI/180);
		items.Add(new LineToOperator(x + width, y + height - radius));
		InternalArcToClockwise(x + width - radius, y + height - radius, radius, radius, 0.0F*(float) Math.PI/180,
			90.0F*(float) Math.PI/180);
		items.Add(new LineToOperator(x + radius, y + height));
		InternalArcToClockwise(x + radius, y + height - radius, radius, radius, 90.0F*(float) Math.PI/180,
			90.0F*(float) Math.PI/180);
		items.Add(new LineToOperator(x, y + radius));
		InternalArcToClockwise(x + radius, y + radius, radius, radius, 180.0F*(float) Math.PI/180,
			90.0F*(float) Math.PI/180);
	}

	private void InternalArcToClockwise(float x, float y, float radiusX, float radiusY, float startAngle,
		float sweepAngle)
	{
		float cos = (float) Math.Cos(sweepAngle/2);
		float sin = (float) Math.Sin(sweepAngle/2);
		float a1 = 1 - cos;
		float t = a1*4/3f;
		float b1 = sin - t*cos/sin;

		float cos1 = (float) Math.Cos(startAngle + sweepAngle/2);
		float sin1 = (float) Math.Sin(startAngle + sweepAngle/2);

		float cx = x + radiusX*((cos + t)*cos1 + b1*sin1);
		float cy = y + radiusY*((cos + t)*sin1 - b1*cos1);
		float cx1 = x + radiusX*((cos + t)*cos1 - b1*sin1);
		float cy1 = y + radiusY*((cos + t)*sin1 + b1*cos1);
		float cx2 = x + radiusX*(cos*cos1 - sin*sin1);
		float cy2 = y + radiusY*(cos*sin1 + sin*cos1);

		items.Add(new BezierCurveOperator(cx, cy, cx1, cy1, cx2, cy2));
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (i != 0)
				s.WriteByte(13);
			items[i].Serialize(s);
		}
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Pie slice path: an elliptical arc joined to the center and closed.
/// </summary>
/// <seealso cref="IStreamedObject" />
internal class PieSlicePath : IStreamedObject
{
	private List<IStreamedObject> items;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationPath;

	/// <summary>
	/// Initializes a new instance of the <see cref="PieSlicePath"/> class.
	/// </summary>
	/// <param name="x">X-axe of ellipse center.</param>
	/// <param name="y">Y-axe of ellipse center.</param>
	/// <param name="radiusX">The radius by X-axe.</param>
	/// <param name="radiusY">The radius by Y-axe.</param>
	/// <param name="startAngle">The start angle.</param>
	/// <param name="sweepAngle">The sweep angle.</param>
	public PieSlicePath(float x, float y, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		items = new List<IStreamedObject>();

		if (radiusX < 0.0f)
			throw new ArgumentOutOfRangeException(StringLookup.agku("", 61458));
		if (radiusY < 0.0f)
			throw new ArgumentOutOfRangeException(StringLookup.agku("", 60841));

		items.Add(new ArcPath(x, y, radiusX, radiusY, startAngle, sweepAngle));

		NormalizeAngles(ref startAngle, ref sweepAngle);

		items.Add(new LineToOperator(x, y));
		items.Add(new LineToOperator(x + radiusX*(float) Math.Cos(startAngle), y + radiusY*(float) Math.Sin(startAngle)));
		items.Add(default(ClosePathSegment));
	}

	private void NormalizeAngles(ref float startAngle, ref float sweepAngle)
	{
		startAngle = startAngle*((float) Math.PI/180);
		sweepAngle = sweepAngle*((float) Math.PI/180);

		while (startAngle > 2*(float) Math.PI)
			startAngle -= (float) (2*Math.PI);

		while (startAngle < 0)
			startAngle += (float) (2*Math.PI);
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (i != 0)
				s.WriteByte(13);
			items[i].Serialize(s);
		}
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Line width operator (w).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct LineWidthOperator : IStreamedObject
{
	private float lineWidth;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationLineWidth;

	/// <summary>
	/// Line width.
	/// </summary>
	public float LineWidth => lineWidth;

	/// <summary>
	/// Initializes an instance of <see cref="LineWidthOperator"/> structure.
	/// </summary>
	/// <param name="width">Line width.</param>
	public LineWidthOperator(float width)
	{
		lineWidth = width;
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double lw = lineWidth;
		TextHelper.WriteDouble(lw, s);
		s.WriteByte(32);
		s.WriteByte(119);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Line cap operator (J).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct LineCapOperator : IStreamedObject
{
	private byte _cap;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationLineCap;

	/// <summary>
	/// Gets the line cap style.
	/// </summary>
	public byte CapStyle => _cap;

	/// <summary>
	/// Initializes a new instance of the <see cref="LineCapOperator" /> structure.
	/// </summary>
	/// <param name="cap">The cap.</param>
	public LineCapOperator(LineCapStyle cap)
	{
		_cap = (byte) cap;
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double lineCap = _cap;
		TextHelper.WriteDouble(lineCap, s);
		s.WriteByte(32);
		s.WriteByte(74);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Line join operator (j).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct LineJoinOperator : IStreamedObject
{
	private byte _join;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationLineJoin;

	/// <summary>
	/// Gets the type of line join which actually can be Miter, Round, or Bevel.
	/// </summary>
	public byte JoinStyle => _join;

	/// <summary>
	/// Initializes a new instance of the <see cref="LineJoinOperator"/> structure.
	/// </summary>
	/// <param name="join">The line join.</param>
	public LineJoinOperator(LineJoinStyle join)
	{
		_join = (byte) join;
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double lineJoin = _join;
		TextHelper.WriteDouble(lineJoin, s);
		s.WriteByte(32);
		s.WriteByte(106);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Miter limit operator (M).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct MiterLimitOperator : IStreamedObject
{
	private float miterLimit;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationMiterLimit;

	/// <summary>
	/// Gets the miter limit.
	/// </summary>
	public float MiterLimit => miterLimit;

	/// <summary>
	/// Initializes a new instance of the <see cref="MiterLimitOperator"/> structure.
	/// </summary>
	/// <param name="ml">The miter limit.</param>
	public MiterLimitOperator(float ml)
	{
		miterLimit = ml;
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double ml = miterLimit;
		TextHelper.WriteDouble(ml, s);
		s.WriteByte(32);
		s.WriteByte(77);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Dash pattern operator (d).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal class DashOperator : IStreamedObject
{
	private DashPattern pattern;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationDashPattern;

	/// <summary>
	/// Gets dash pattern.
	/// </summary>
	public DashPattern Pattern => pattern;

	/// <summary>
	/// Initializes a new instance of the <see cref="DashOperator"/> class.
	/// </summary>
	/// <param name="dp">The dash pattern.</param>
	public DashOperator(DashPattern dp) => pattern = dp;

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		s.WriteByte(91);
		float[] values = pattern.GetPattern();
		for (int i = 0; i < values.Length; i++)
		{
			double lineDashPattern1 = values[i];
			TextHelper.WriteDouble(lineDashPattern1, s);
			if (i != values.Length - 1)
				s.WriteByte(32);
		}
		s.WriteByte(93);
		s.WriteByte(32);
		double lineDashPattern = pattern.Phase;
		TextHelper.WriteDouble(lineDashPattern, s);
		s.WriteByte(32);
		s.WriteByte(100);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Rendering intent operator (ri).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct RenderingIntentOperator : IStreamedObject
{
	private string name;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationRenderingIntent;

	/// <summary>
	/// Gets the rendering intent name.
	/// </summary>
	public string Name => name;

	/// <summary>
	/// Initializes a new instance of the <see cref="RenderingIntentOperator"/> structure.
	/// </summary>
	/// <param name="n">Name of the rendering intent.</param>
	public RenderingIntentOperator(string n)
	{
		name = n;
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		PdfName2.WriteName(s, name);
		s.WriteByte(32);
		s.WriteByte(114);
		s.WriteByte(105);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Flatness operator (i).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct FlatnessOperator : IStreamedObject
{
	private float flatness;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationFlatness;

	/// <summary>
	/// Gets the flatness.
	/// </summary>
	public float Flatness => flatness;

	/// <summary>
	/// Initializes a new instance of the <see cref="FlatnessOperator"/> structure.
	/// </summary>
	/// <param name="f">The flatness value.</param>
	public FlatnessOperator(float f)
	{
		flatness = f;
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double f = flatness;
		TextHelper.WriteDouble(f, s);
		s.WriteByte(32);
		s.WriteByte(105);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Graphics state parameters operator (gs).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct GraphicsStateOperator : IStreamedObject
{
	private string graphicsStateName;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationGraphicsState;

	/// <summary>
	/// Gets the name of the graphics state parameter dictionary.
	/// </summary>
	public string GraphicsStateName => graphicsStateName;

	/// <summary>
	/// Initializes a new instance of the <see cref="GraphicsStateOperator"/> structure.
	/// </summary>
	/// <param name="n">Name of resource.</param>
	public GraphicsStateOperator(string n)
	{
		graphicsStateName = n;
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		PdfName2.WriteName(s, graphicsStateName);
		s.WriteByte(32);
		s.WriteByte(103);
		s.WriteByte(115);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Save graphics state operator (q).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct SaveStateOperator : IStreamedObject
{
	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationGraphicsStateSave;

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		s.WriteByte(113);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Restore graphics state operator (Q).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct RestoreStateOperator : IStreamedObject
{
	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationGraphicsStateRestore;

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		s.WriteByte(81);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Operator with six numeric operands written as "cm".
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct CurveToOperator : IStreamedObject
{
	private float x1;
	private float y1;
	private float x2;
	private float y2;
	private float x3;
	private float y3;

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationCurveTo;

	/// <summary>
	/// Gets the first operand.
	/// </summary>
	public float X1 => x1;

	/// <summary>
	/// Gets the second operand.
	/// </summary>
	public float Y1 => y1;

	/// <summary>
	/// Gets the third operand.
	/// </summary>
	public float X2 => x2;

	/// <summary>
	/// Gets the fourth operand.
	/// </summary>
	public float Y2 => y2;

	/// <summary>
	/// Gets the fifth operand.
	/// </summary>
	public float X3 => x3;

	/// <summary>
	/// Gets the sixth operand.
	/// </summary>
	public float Y3 => y3;

	/// <summary>
	/// Initializes a new instance of the <see cref="CurveToOperator"/> structure.
	/// </summary>
	public CurveToOperator(float x1, float y1, float x2, float y2, float x3, float y3)
	{
		this.x1 = x1;
		this.y1 = y1;
		this.x2 = x2;
		this.y2 = y2;
		this.x3 = x3;
		this.y3 = y3;
	}

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double x1 = this.x1;
		TextHelper.WriteDouble(x1, s);
		s.WriteByte(32);
		double y1 = this.y1;
		TextHelper.WriteDouble(y1, s);
		s.WriteByte(32);
		double x2 = this.x2;
		TextHelper.WriteDouble(x2, s);
		s.WriteByte(32);
		double y2 = this.y2;
		TextHelper.WriteDouble(y2, s);
		s.WriteByte(32);
		double x3 = this.x3;
		TextHelper.WriteDouble(x3, s);
		s.WriteByte(32);
		double y3 = this.y3;
		TextHelper.WriteDouble(y3, s);
		s.WriteByte(32);
		s.WriteByte(99);
		s.WriteByte(109);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Move to operator (m).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct MoveToOperator : IStreamedObject
{
	private float x;
	private float y;

	/// <summary>
	/// Initializes a new instance of the <see cref="MoveToOperator"/> structure.
	/// </summary>
	/// <param name="x">The x.</param>
	/// <param name="y">The y.</param>
	public MoveToOperator(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationMove;

	/// <summary>
	/// Gets the move to x-axe.
	/// </summary>
	public float X => x;

	/// <summary>
	/// Gets the move to y-axe.
	/// </summary>
	public float Y => y;

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double x = this.x;
		TextHelper.WriteDouble(x, s);
		s.WriteByte(32);
		double y = this.y;
		TextHelper.WriteDouble(y, s);
		s.WriteByte(32);
		s.WriteByte(109);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Line to operator (l).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct LineToOperator : IStreamedObject
{
	private float x;
	private float y;

	/// <summary>
	/// Initializes a new instance of the <see cref="LineToOperator"/> structure.
	/// </summary>
	/// <param name="x">The x.</param>
	/// <param name="y">The y.</param>
	public LineToOperator(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationLine;

	/// <summary>
	/// Gets the line to x-axe.
	/// </summary>
	public float X => x;

	/// <summary>
	/// Gets the line to y-axe.
	/// </summary>
	public float Y => y;

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double x = this.x;
		TextHelper.WriteDouble(x, s);
		s.WriteByte(32);
		double y = this.y;
		TextHelper.WriteDouble(y, s);
		s.WriteByte(32);
		s.WriteByte(108);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Bezier curve operator (c).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct BezierCurveOperator : IStreamedObject
{
	private float x1;
	private float y1;
	private float x2;
	private float y2;
	private float x3;
	private float y3;

	/// <summary>
	/// Initializes a new instance of the <see cref="BezierCurveOperator"/> structure.
	/// </summary>
	/// <param name="x1">The x1.</param>
	/// <param name="y1">The y1.</param>
	/// <param name="x2">The x2.</param>
	/// <param name="y2">The y2.</param>
	/// <param name="x3">The x3.</param>
	/// <param name="y3">The y3.</param>
	public BezierCurveOperator(float x1, float y1, float x2, float y2, float x3, float y3)
	{
		this.x1 = x1;
		this.y1 = y1;
		this.x2 = x2;
		this.y2 = y2;
		this.x3 = x3;
		this.y3 = y3;
	}

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationBezierCurve;

	/// <summary>
	/// Gets first x-axe of bezier control point.
	/// </summary>
	public float X1 => x1;

	/// <summary>
	/// Gets first y-axe of bezier control point.
	/// </summary>
	public float Y1 => y1;

	/// <summary>
	/// Gets second x-axe of bezier control point.
	/// </summary>
	public float X2 => x2;

	/// <summary>
	/// Gets the second y-axe of bezier control point.
	/// </summary>
	public float Y2 => y2;

	/// <summary>
	/// Gets the x-axe of the end point.
	/// </summary>
	public float X3 => x3;

	/// <summary>
	/// Gets the y-axe of the end point.
	/// </summary>
	public float Y3 => y3;

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double x1 = this.x1;
		TextHelper.WriteDouble(x1, s);
		s.WriteByte(32);
		double y1 = this.y1;
		TextHelper.WriteDouble(y1, s);
		s.WriteByte(32);
		double x2 = this.x2;
		TextHelper.WriteDouble(x2, s);
		s.WriteByte(32);
		double y2 = this.y2;
		TextHelper.WriteDouble(y2, s);
		s.WriteByte(32);
		double x3 = this.x3;
		TextHelper.WriteDouble(x3, s);
		s.WriteByte(32);
		double y3 = this.y3;
		TextHelper.WriteDouble(y3, s);
		s.WriteByte(32);
		s.WriteByte(99);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}

/// <summary>
/// Bezier curve operator whose first control point is the current point (v).
/// </summary>
/// <seealso cref="IStreamedObject" />
internal struct CurveToFinalOperator : IStreamedObject
{
	private float x1;
	private float y1;
	private float x2;
	private float y2;

	/// <summary>
	/// Initializes a new instance of the <see cref="CurveToFinalOperator"/> structure.
	/// </summary>
	/// <param name="x1">The x1.</param>
	/// <param name="y1">The y1.</param>
	/// <param name="x2">The x2.</param>
	/// <param name="y2">The y2.</param>
	public CurveToFinalOperator(float x1, float y1, float x2, float y2)
	{
		this.x1 = x1;
		this.y1 = y1;
		this.x2 = x2;
		this.y2 = y2;
	}

	/// <summary>
	/// Gets the type of this primitive.
	/// </summary>
	public ObjectKind Type => ObjectKind.OperationBezierCurveV;

	/// <summary>
	/// Gets x-axe of bezier control point.
	/// </summary>
	public float X1 => x1;

	/// <summary>
	/// Gets y-axe of bezier control point.
	/// </summary>
	public float Y1 => y1;

	/// <summary>
	/// Gets the x-axe of the end point.
	/// </summary>
	public float X2 => x2;

	/// <summary>
	/// Gets the y-axe of the end point.
	/// </summary>
	public float Y2 => y2;

	/// <summary>
	/// Serializes primitive to raw PDF format.
	/// </summary>
	/// <param name="s">Stream to serialize the primitive.</param>
	public void Serialize(MemoryStream s)
	{
		double x1 = this.x1;
		TextHelper.WriteDouble(x1, s);
		s.WriteByte(32);
		double y1 = this.y1;
		TextHelper.WriteDouble(y1, s);
		s.WriteByte(32);
		double x2 = this.x2;
		TextHelper.WriteDouble(x2, s);
		s.WriteByte(32);
		double y2 = this.y2;
		TextHelper.WriteDouble(y2, s);
		s.WriteByte(32);
		s.WriteByte(118);
	}

	/// <summary>
	/// Writes the primitive into the content stream inside its q ... Q block.
	/// </summary>
	/// <param name="s">Output stream.</param>
	public void Deserialize(MemoryStream s)
	{
		ContentWriter.Serialize(s, this);
	}
}
