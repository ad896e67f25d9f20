/*
 * Builds and holds groupings of three squares. Build grows a tree of neighbouring Quads from one
 * origin, and TryAddTriangle turns any three nodes whose centers form a nearly isosceles triangle
 * into a TriangleTree. The vertex opposite the longest side becomes Primary, and the sign of a
 * cross product decides which of the other two is Secondary and which is Tertiary. Initialize then
 * derives unit directions from Primary's center, aligns all three quads to them, and computes
 * module sizes, three offset corners and the span.
 */
using System.Collections;

internal class TriangleTree : CurveCandidate
{
	public Quad Primary;

	public Quad Secondary;

	public Quad Tertiary;

	/// <summary>
	/// ModuleWidth and ModuleHeight are set in Initialize from the sizes of the aligned quads.
	/// </summary>
	public float ModuleWidth;

	public float ModuleHeight;

	/// <summary>
	/// Distance between the Primary and Tertiary centers.
	/// </summary>
	public float Span;

	/// <summary>
	/// Three corner estimates set in Initialize, offset by half a module from Primary, Tertiary and
	/// Secondary.
	/// </summary>
	public FloatPoint[] Corners;

	public FloatPoint PrimaryCenter;

	public FloatPoint TertiaryCenter;

	public FloatPoint SecondaryCenter;

	public Vector DirectionX;

	public Vector DirectionY;

	public bool Verified;

	private const float Tolerance = 0.5f;

	private static readonly Direction PositiveX = new Direction(1, 0);

	private static readonly Direction NegativeX = new Direction(-1, 0);

	private static readonly Direction NegativeY = new Direction(0, -1);

	private static readonly Direction PositiveY = new Direction(0, 1);

	private static readonly Direction[] AllDirections = new Direction[] { PositiveX, NegativeX, NegativeY, PositiveY };

	public float PrimaryWidth
	{
		get
		{
			return this.Primary.Width;
		}
	}

	public float PrimaryHeight
	{
		get
		{
			return this.Primary.Height;
		}
	}

	public float TertiaryWidth
	{
		get
		{
			return this.Tertiary.Width;
		}
	}

	public float TertiaryHeight
	{
		get
		{
			return this.Tertiary.Height;
		}
	}

	public float SecondaryWidth
	{
		get
		{
			return this.Secondary.Width;
		}
	}

	public float SecondaryHeight
	{
		get
		{
			return this.Secondary.Height;
		}
	}

	/// <summary>
	/// The fourth corner adds the offset from Primary's BottomLeft to Tertiary's BottomRight onto
	/// Secondary's TopLeft, which completes a parallelogram with the other three corners.
	/// </summary>
	public TriangleTree(Quad primary, Quad secondary, Quad tertiary)
	{
		this.Initialize(primary, secondary, tertiary);
		this.SetCorners(this.Secondary.TopLeft, this.Secondary.TopLeft + (this.Tertiary.BottomRight - this.Primary.BottomLeft), this.Primary.BottomLeft, this.Tertiary.BottomRight);
	}

	/// <summary>
	/// Build starts depth at 1, and recursion continues while depth is below 3, so nodes three
	/// levels below the root are created but not expanded. Neighbours found in a Y direction are
	/// rotated first.
	/// </summary>
	private static void Expand(Grid grid, EdgeSearcher lineSearcher, EdgeSearcher lineFitSearcher, EdgeSearcher ruleSearcher, EdgeSearcher ruleFitSearcher, Node node, int depth)
	{
		Direction[] directions = node.GetChildDirections();
		for (int i = 0; i < directions.Length; i++)
		{
			Direction direction = directions[i];
			Quad neighbor = FindNeighbor(grid, lineSearcher, lineFitSearcher, ruleSearcher, ruleFitSearcher, node.Shape, direction);
			if (neighbor == null)
			{
				continue;
			}
			if (direction == NegativeY || direction == PositiveY)
			{
				neighbor.Rotate();
			}
			// Each child node has two slots, one for each perpendicular direction.
			node.Children[i] = new Node(neighbor, direction, 2);
			if (depth < 3)
			{
				Expand(grid, lineSearcher, lineFitSearcher, ruleSearcher, ruleFitSearcher, node.Children[i], depth + 1);
			}
		}
	}

	/// <summary>
	/// The walker runs along one edge of origin, pointing in the search direction. Probes start on
	/// the edge that faces that way, at its middle and at 0.357 and 0.643 along it.
	/// </summary>
	private static Quad FindNeighbor(Grid grid, EdgeSearcher lineSearcher, EdgeSearcher lineFitSearcher, EdgeSearcher ruleSearcher, EdgeSearcher ruleFitSearcher, Quad origin, Direction direction)
	{
		LineWalker walker = null;
		FloatPoint start = new FloatPoint(0f, 0f);
		FloatPoint end = new FloatPoint(0f, 0f);
		if (direction == PositiveX)
		{
			walker = new LineWalker((GridPoint)origin.TopLeft, (GridPoint)origin.TopRight);
			start = origin.TopRight;
			end = origin.BottomRight;
		}
		else if (direction == NegativeX)
		{
			walker = new LineWalker((GridPoint)origin.TopRight, (GridPoint)origin.TopLeft);
			start = origin.TopLeft;
			end = origin.BottomLeft;
		}
		else if (direction == NegativeY)
		{
			walker = new LineWalker((GridPoint)origin.TopLeft, (GridPoint)origin.BottomLeft);
			start = origin.BottomLeft;
			end = origin.BottomRight;
		}
		else if (direction == PositiveY)
		{
			walker = new LineWalker((GridPoint)origin.BottomLeft, (GridPoint)origin.TopLeft);
			start = origin.TopLeft;
			end = origin.TopRight;
		}
		float[] fractions = new float[] { 0.5f, 0.35714287f, 0.64285713f };
		Vector offset = start - end;
		float edgeLength = offset.Norm;
		CurveFitParameters fitParameters = new CurveFitParameters();
		foreach (float fraction in fractions)
		{
			FloatPoint probe = start * fraction + end * (1f - fraction);
			walker.SetOrigin((GridPoint)probe);
			lineSearcher.Begin(walker, false, -1);
			Quad found = null;
			// This first pass skips edges that start closer to start than 0.8 of the edge length.
			// It accepts a fit only if the fit's width or height is within 20% of origin's width
			// or height, in either orientation.
			while (found == null && lineSearcher.Next() > -1)
			{
				GridPoint edgeStart = lineSearcher.EdgeStart;
				GridPoint edgeEnd = lineSearcher.EdgeEnd;
				offset = start - (FloatPoint)edgeStart;
				if (!(offset.Norm < edgeLength * 0.8f))
				{
					EdgePair pair = EdgePair.FitSegment(grid, edgeStart, edgeEnd, lineFitSearcher, fitParameters);
					if (pair != null)
					{
						found = (Quad)pair;
						if (found != null && !FloatMath.NearlyEqual(origin.Width, found.Width, origin.Width * 0.2f) && !FloatMath.NearlyEqual(origin.Height, found.Height, origin.Height * 0.2f) && !FloatMath.NearlyEqual(origin.Width, found.Height, origin.Width * 0.2f) && !FloatMath.NearlyEqual(origin.Height, found.Width, origin.Height * 0.2f))
						{
							found = null;
						}
						if (found != null)
						{
							return found;
						}
					}
				}
			}
		}
		// If no plain fit succeeds, a second pass runs from the same probes with the SearchRule
		// pattern check and no distance limit. Null means neither pass found a neighbour.
		SearchRule rule = new SearchRule();
		foreach (float fraction2 in fractions)
		{
			FloatPoint probe2 = start * fraction2 + end * (1f - fraction2);
			walker.SetOrigin((GridPoint)probe2);
			ruleSearcher.Begin(walker, false, -1);
			Quad found2 = null;
			while (found2 == null && ruleSearcher.Next() > -1)
			{
				GridPoint edgeStart2 = ruleSearcher.EdgeStart;
				GridPoint edgeEnd2 = ruleSearcher.EdgeEnd;
				EdgePair pair2 = EdgePair.FitSegment(grid, edgeStart2, edgeEnd2, ruleFitSearcher, rule);
				if (pair2 != null)
				{
					found2 = (Quad)pair2;
					if (found2 != null && !FloatMath.NearlyEqual(origin.Width, found2.Width, origin.Width * 0.2f) && !FloatMath.NearlyEqual(origin.Height, found2.Height, origin.Height * 0.2f) && !FloatMath.NearlyEqual(origin.Width, found2.Height, origin.Width * 0.2f) && !FloatMath.NearlyEqual(origin.Height, found2.Width, origin.Height * 0.2f))
					{
						found2 = null;
					}
					if (found2 != null)
					{
						return found2;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The vertex opposite the strictly longest side of the center triangle becomes Primary, so
	/// when the side from center1 to center2 is longest, quad3 is Primary. Ties for the longest
	/// side fall to the last branch, which makes quad2 Primary.
	/// </summary>
	private static void TryAddTriangle(Grid grid, ArrayList triangles, Node first, Node second, Node third)
	{
		Quad quad1 = new Quad(first.Shape);
		Quad quad2 = new Quad(second.Shape);
		Quad quad3 = new Quad(third.Shape);
		FloatPoint center1 = quad1.Center();
		FloatPoint center2 = quad2.Center();
		FloatPoint center3 = quad3.Center();
		Vector side12 = center1 - center2;
		Vector side23 = center2 - center3;
		Vector side31 = center3 - center1;
		float length12 = side12.Length;
		float length23 = side23.Length;
		float length31 = side31.Length;
		TriangleTree triangle = null;
		if (length12 > length23 && length12 > length31)
		{
			if (FloatMath.NearlyEqual(length23, length31, length23 * 0.5f))
			{
				float cross = side12.X * side23.Y - side12.Y * side23.X;
				if (cross > 0f)
				{
					triangle = new TriangleTree(quad3, quad2, quad1);
				}
				else
				{
					triangle = new TriangleTree(quad3, quad1, quad2);
				}
			}
		}
		else if (length23 > length12 && length23 > length31)
		{
			if (FloatMath.NearlyEqual(length12, length31, length31 * 0.5f))
			{
				float cross2 = side23.X * side31.Y - side23.Y * side31.X;
				if (cross2 > 0f)
				{
					triangle = new TriangleTree(quad1, quad3, quad2);
				}
				else
				{
					triangle = new TriangleTree(quad1, quad2, quad3);
				}
			}
		}
		else if (FloatMath.NearlyEqual(length23, length12, length12 * 0.5f))
		{
			float cross3 = side31.X * side12.Y - side31.Y * side12.X;
			if (cross3 > 0f)
			{
				triangle = new TriangleTree(quad2, quad1, quad3);
			}
			else
			{
				triangle = new TriangleTree(quad2, quad3, quad1);
			}
		}
		if (triangle != null)
		{
			triangles.Add(triangle);
		}
	}

	/// <summary>
	/// Root children follow AllDirections, so slots 0 and 1 hold the +X and -X neighbours and slots
	/// 2 and 3 the -Y and +Y ones. Triangles are tried from root, child and grandchild, and from
	/// root with one X neighbour and one Y neighbour.
	/// </summary>
	public static ArrayList Build(Grid grid, EdgeSearcher lineSearcher, EdgeSearcher lineFitSearcher, EdgeSearcher ruleSearcher, EdgeSearcher ruleFitSearcher, Quad origin)
	{
		Node root = new Node(origin, new Direction(0, 0), 4);
		Expand(grid, lineSearcher, lineFitSearcher, ruleSearcher, ruleFitSearcher, root, 1);
		ArrayList triangles = new ArrayList();
		for (int n = 0; n < 4; n++)
		{
			Node child = root.Children[n];
			if (child == null)
			{
				continue;
			}
			for (int p = 0; p < 2; p++)
			{
				if (child.Children[p] != null)
				{
					TryAddTriangle(grid, triangles, root, child, child.Children[p]);
				}
			}
		}
		if (root.Children[0] != null)
		{
			if (root.Children[2] != null)
			{
				TryAddTriangle(grid, triangles, root, root.Children[0], root.Children[2]);
			}
			if (root.Children[3] != null)
			{
				TryAddTriangle(grid, triangles, root, root.Children[0], root.Children[3]);
			}
		}
		if (root.Children[1] != null)
		{
			if (root.Children[2] != null)
			{
				TryAddTriangle(grid, triangles, root, root.Children[1], root.Children[2]);
			}
			if (root.Children[3] != null)
			{
				TryAddTriangle(grid, triangles, root, root.Children[1], root.Children[3]);
			}
		}
		return triangles;
	}

	/// <summary>
	/// An AxisX whose dot product with DirectionX is within 0.5 of zero is rotated first. Then the
	/// left and right corners, or the top and bottom corners, are swapped wherever an axis points
	/// against its direction.
	/// </summary>
	private void Align(Quad quad)
	{
		float dotX = quad.AxisX * this.DirectionX;
		if (FloatMath.NearlyEqual(dotX, 0f, 0.5f))
		{
			quad.Rotate();
		}
		dotX = quad.AxisX * this.DirectionX;
		if (dotX < 0f)
		{
			quad.TopLeft.Swap(ref quad.TopRight);
			quad.BottomLeft.Swap(ref quad.BottomRight);
			quad.AxisX *= -1f;
		}
		float dotY = quad.AxisY * this.DirectionY;
		if (dotY < 0f)
		{
			quad.TopLeft.Swap(ref quad.BottomLeft);
			quad.TopRight.Swap(ref quad.BottomRight);
			quad.AxisY *= -1f;
		}
	}

	private void Initialize(Quad primary, Quad secondary, Quad tertiary)
	{
		this.Primary = primary;
		this.Secondary = secondary;
		this.Tertiary = tertiary;
		this.PrimaryCenter = primary.Center();
		this.TertiaryCenter = tertiary.Center();
		this.SecondaryCenter = secondary.Center();
		// DirectionX and DirectionY must be set before Align, which reads them.
		this.DirectionX = (this.TertiaryCenter - this.PrimaryCenter).Normalized;
		this.DirectionY = (this.SecondaryCenter - this.PrimaryCenter).Normalized;
		this.Align(this.Primary);
		this.Align(this.Secondary);
		this.Align(this.Tertiary);
		// Module size is the summed size of two aligned quads divided by 14, so widths of 70 and
		// 70 give 10.
		this.ModuleWidth = (this.TertiaryWidth + this.PrimaryWidth) / 14f;
		this.ModuleHeight = (this.PrimaryHeight + this.SecondaryHeight) / 14f;
		// Corners[0] steps back half a module along both directions from Primary's TopRight.
		// Corners[1] and Corners[2] use that offset turned a quarter turn in opposite senses.
		Vector halfModule = this.DirectionX * (this.ModuleWidth / 2f) + this.DirectionY * (this.ModuleHeight / 2f);
		this.Corners = new FloatPoint[3];
		this.Corners[0] = primary.TopRight - halfModule;
		this.Corners[1] = tertiary.TopLeft + new Vector(halfModule.Y, -halfModule.X);
		this.Corners[2] = secondary.BottomRight + new Vector(-halfModule.Y, halfModule.X);
		this.Span = (this.PrimaryCenter - this.TertiaryCenter).Length;
	}

	private class Node
	{
		public Quad Shape;

		public Direction Direction;

		public Node[] Children;

		public Node(Quad shape, Direction direction, int childCount)
		{
			this.Shape = shape;
			this.Direction = direction;
			this.Children = new Node[childCount];
		}

		/// <summary>
		/// The root, with direction (0,0), gets all four directions, and any other node gets the
		/// two perpendicular ones, so (1,0) yields (0,1) and (0,-1).
		/// </summary>
		public Direction[] GetChildDirections()
		{
			if (this.Direction == new Direction(0, 0))
			{
				return TriangleTree.AllDirections;
			}
			return new Direction[]
			{
				new Direction(-this.Direction.Y, this.Direction.X),
				new Direction(this.Direction.Y, -this.Direction.X)
			};
		}
	}
}
