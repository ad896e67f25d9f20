/// <summary>
/// Collects path segments as content operations and negates every y coordinate and angle, so
/// callers work with y growing downward while the stored segments have y growing upward.
/// Rectangle-based overloads reduce to center-and-radius or corner forms before a segment is added.
/// The fill rule is kept alongside the segments, and Segments returns a new array on each read, so
/// changing that array does not touch the builder's list.
/// </summary>
internal class PathBuilder
{
    private FillRule fillRule;
    private readonly System.Collections.Generic.List<ContentOperation> segments;
    public FillRule FillRule
    {
        get
        {
            return fillRule;
        }
        set
        {
            fillRule = value;
        }
    }
    internal ContentOperation[] Segments
    {
        get
        {
            return segments.ToArray();
        }
    }
    public PathBuilder()
    {
        fillRule = FillRule.Winding;
        segments = new System.Collections.Generic.List<ContentOperation>();
    }
    public PathBuilder(FillRule rule)
    {
        fillRule = rule;
        segments = new System.Collections.Generic.List<ContentOperation>();
    }
    /// <summary>
    /// Negates centerY and both angles; for example, a start of 30 and a sweep of 90 are stored as
    /// -30 and -90.
    /// </summary>
    public void AddEllipse(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
    {
        segments.Add(new EllipseSegment(centerX, -centerY, radiusX, radiusY, -startAngle, -sweepAngle));
    }
    /// <summary>
    /// ComVisible(false) hides this System.Drawing overload from COM, which uses the float version.
    /// The center is rect.Left plus half the width: left 10 and width 20 give center x 20 and
    /// radius 10.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public void AddEllipseInRect(System.Drawing.RectangleF rect, float startAngle, float sweepAngle)
    {
        AddEllipse(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f, rect.Width / 2f, rect.Height / 2f, startAngle, sweepAngle);
    }
    public void MoveTo(float x, float y)
    {
        segments.Add(new MoveSegment(x, -y));
    }
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public void MoveToPoint(System.Drawing.PointF point)
    {
        segments.Add(new MoveSegment(point.X, -point.Y));
    }
    /// <summary>
    /// Stores the flipped lower corner: y 10 with height 20 becomes -30, so the shape spans -30 to
    /// -10, the mirror of 10 to 30.
    /// </summary>
    public void AddRectangle(float x, float y, float width, float height, float cornerRadius)
    {
        segments.Add(new RectSegment(x, -(y + height), width, height, cornerRadius));
    }
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public void AddRectangleInRect(System.Drawing.RectangleF rect, float cornerRadius)
    {
        AddRectangle(rect.Left, rect.Top, rect.Width, rect.Height, cornerRadius);
    }
    public void AddArc(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
    {
        segments.Add(new ArcSegment(centerX, -centerY, radiusX, radiusY, -startAngle, -sweepAngle));
    }
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public void AddArcInRect(System.Drawing.RectangleF rect, float startAngle, float sweepAngle)
    {
        AddArc(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f, rect.Width / 2f, rect.Height / 2f, startAngle, sweepAngle);
    }
    /// <summary>
    /// Adds the full ellipse directly with a sweep of -360, which matches AddEllipse with a sweep
    /// of 360 after its negation.
    /// </summary>
    public void AddCircle(float centerX, float centerY, float radius)
    {
        segments.Add(new EllipseSegment(centerX, -centerY, radius, radius, 0f, -360f));
    }
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public void AddCircleAt(System.Drawing.PointF center, float radius)
    {
        segments.Add(new EllipseSegment(center.X, -center.Y, radius, radius, 0f, -360f));
    }
    /// <summary>
    /// Converts the bounding box to a center and radii: x 0 and width 10 give center 5 and radius
    /// 5, with a full 360 sweep.
    /// </summary>
    public void AddOval(float x, float y, float width, float height)
    {
        AddEllipse(x + width / 2f, y + height / 2f, width / 2f, height / 2f, 0f, 360f);
    }
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public void AddOvalInRect(System.Drawing.RectangleF rect)
    {
        AddOval(rect.Left, rect.Top, rect.Width, rect.Height);
    }
    public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
    {
        segments.Add(new CurveSegment(x1, -y1, x2, -y2, x3, -y3));
    }
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public void CurveToPoints(System.Drawing.PointF point1, System.Drawing.PointF point2, System.Drawing.PointF point3)
    {
        CurveTo(point1.X, point1.Y, point2.X, point2.Y, point3.X, point3.Y);
    }
    /// <summary>
    /// Uses the same flipped lower corner as AddRectangle, without a corner radius.
    /// </summary>
    public void AddBox(float x, float y, float width, float height)
    {
        segments.Add(new BoxSegment(x, -(y + height), width, height));
    }
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public void AddBoxInRect(System.Drawing.RectangleF rect)
    {
        AddBox(rect.Left, rect.Top, rect.Width, rect.Height);
    }
    public void LineTo(float x, float y)
    {
        segments.Add(new LineSegment(x, -y));
    }
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public void LineToPoint(System.Drawing.PointF point)
    {
        LineTo(point.X, point.Y);
    }
    public void ClosePath()
    {
        segments.Add(new CloseSegment());
    }
    /// <summary>
    /// Clears the segments only; the fill rule stays.
    /// </summary>
    public void Reset()
    {
        segments.Clear();
    }
    /// <summary>
    /// Starts at the first point, adds a line to each later point, and closes the path. A single
    /// point gives just a move and a close, and an empty array throws on points[0].
    /// </summary>
    public void AddPolygon(System.Drawing.PointF[] points)
    {
        segments.Add(new MoveSegment(points[0].X, -points[0].Y));
        for (int i = 1; i < points.Length; i++)
        {
            segments.Add(new LineSegment(points[i].X, -points[i].Y));
        }
        ClosePath();
    }
}
