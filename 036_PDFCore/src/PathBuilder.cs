/*
 * Records drawing commands as a list of PathOperation objects, adjusting each call's coordinates
 * before the operation receives them. Every y value is negated, and arc and sector angles are
 * negated as well. The rectangle and point overloads break their arguments into a center and radii
 * or into plain values, producing the same operations as the float overloads. Operations returns
 * the recorded list as an array, and Reset empties it.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Runtime.InteropServices;


class PathBuilder
{

	private Scale scaling;

	private readonly List<PathOperation> operations;

	public Scale Scaling
	{
		get
		{
			return scaling;
		}
		set
		{
			scaling = value;
		}
	}

	internal PathOperation[] Operations
	{
		get
		{
			// Returns a new array on each call, so changing the array does not change the recorded
			// list.
			return operations.ToArray();
		}
	}

	public PathBuilder()
	{
		scaling = Scale.Points;
		operations = new List<PathOperation>();
	}

	public PathBuilder(Scale scale)
	{
		scaling = scale;
		operations = new List<PathOperation>();
	}

	public void AddArcCentered(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		// Both angles are negated along with the y value; for example, a start of 30 and a sweep
		// of 90 are stored as -30 and -90.
		operations.Add(new ArcOperation(centerX, -centerY, radiusX, radiusY, -startAngle, -sweepAngle));
	}

	[ComVisible(false)]
	public void AddArcInRect(RectangleF rect, float startAngle, float sweepAngle)
	{
		// For a rectangle at (0,0) sized 100 by 50, the arc is centered at (50,25) with radii 50
		// and 25.
		AddArcCentered(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f, rect.Width / 2f, rect.Height / 2f, startAngle, sweepAngle);
	}

	public void MoveTo(float x, float y)
	{
		operations.Add(new MoveOperation(x, -y));
	}

	[ComVisible(false)]
	public void MoveToPoint(PointF point)
	{
		operations.Add(new MoveOperation(point.X, -point.Y));
	}

	public void AddRectangle(float x, float y, float width, float height, float radius)
	{
		// The y passed on is the rectangle's far edge negated: with y 10 and height 20 the
		// operation gets -30.
		operations.Add(new RectangleOperation(x, -(y + height), width, height, radius));
	}

	[ComVisible(false)]
	public void AddRoundedRectangle(RectangleF rect, float radius)
	{
		AddRectangle(rect.Left, rect.Top, rect.Width, rect.Height, radius);
	}

	public void AddSectorArc(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		operations.Add(new SectorOperation(centerX, -centerY, radiusX, radiusY, -startAngle, -sweepAngle));
	}

	[ComVisible(false)]
	public void AddSectorInRect(RectangleF rect, float startAngle, float sweepAngle)
	{
		AddSectorArc(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f, rect.Width / 2f, rect.Height / 2f, startAngle, sweepAngle);
	}

	public void AddCircle(float centerX, float centerY, float radius)
	{
		// A full circle is stored as a start of 0 and a sweep of -360, the same values AddEllipse
		// produces through AddArcCentered.
		operations.Add(new ArcOperation(centerX, -centerY, radius, radius, 0f, -360f));
	}

	[ComVisible(false)]
	public void AddCircleAt(PointF center, float radius)
	{
		operations.Add(new ArcOperation(center.X, -center.Y, radius, radius, 0f, -360f));
	}

	public void AddEllipse(float x, float y, float width, float height)
	{
		AddArcCentered(x + width / 2f, y + height / 2f, width / 2f, height / 2f, 0f, 360f);
	}

	[ComVisible(false)]
	public void AddEllipseInRect(RectangleF rect)
	{
		AddEllipse(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	public void AddCurve(float x1, float y1, float x2, float y2, float x3, float y3)
	{
		operations.Add(new CurveOperation(x1, -y1, x2, -y2, x3, -y3));
	}

	[ComVisible(false)]
	public void AddCurvePoints(PointF point1, PointF point2, PointF point3)
	{
		AddCurve(point1.X, point1.Y, point2.X, point2.Y, point3.X, point3.Y);
	}

	public void AddBox(float x, float y, float width, float height)
	{
		operations.Add(new BoxOperation(x, -(y + height), width, height));
	}

	[ComVisible(false)]
	public void AddBoxInRect(RectangleF rect)
	{
		AddBox(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	public void LineTo(float x, float y)
	{
		operations.Add(new LineOperation(x, -y));
	}

	[ComVisible(false)]
	public void LineToPoint(PointF point)
	{
		LineTo(point.X, point.Y);
	}

	public void ClosePath()
	{
		operations.Add(default(CloseOperation));
	}

	public void Reset()
	{
		operations.Clear();
	}

	public void AddPolygon(PointF[] points)
	{
		// The first point is read directly, so an empty array throws IndexOutOfRangeException, and
		// a single point yields only a move followed by the close.
		operations.Add(new MoveOperation(points[0].X, -points[0].Y));
		for (int i = 1; i < points.Length; i++)
		{
			operations.Add(new LineOperation(points[i].X, -points[i].Y));
		}
		ClosePath();
	}
}
