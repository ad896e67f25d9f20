/*
 * Wraps a PDF shading dictionary and turns it into GDI+ brushes. Coords, Extend, Functions and
 * Type are read from the dictionary on first use and cached. The constructor records the
 * anti-alias flag and stores a resolved color space under /MyAltColorSpace. It also keeps a
 * separation or DeviceN space when that entry names one. CreateBrush asks ResolveColors for a
 * start and end color from the functions, then builds a linear gradient for axial shadings or a
 * path gradient for radial ones; the axial case also sets ShadingPath and FillBrush as side
 * results.
 */
using System;
using System.Collections.Generic;

internal class ShadingPattern
{
	internal enum ShadingKind
	{
		Unspecified = 0,
		FunctionBased,
		Axial,
		Radial,
		FreeFormTriangles,
		LatticeTriangles,
		CoonsPatches,
		TensorPatches
	}

	private PdfObject shadingObject;

	private PdfDocument pdfDocument;

	private ShadingKind kind;

	private List<ShadingFunction> functions;

	private bool antiAlias;

	private bool[] extend;

	private double[] coords;

	private SeparationSpace separationSpace;

	private DeviceNSpace deviceNSpace;

	public System.Drawing.Drawing2D.GraphicsPath ShadingPath;

	public System.Drawing.Brush FillBrush;

	/// <summary>
	/// Distance, in device units, by which the axial case pushes the quad corners and the
	/// fill-brush ends away from the axis.
	/// </summary>
	private const double GradientExtent = 9600.0;

	public double[] Coords
	{
		get
		{
			// Parsed once; the raw entry is passed through pdfDocument.gii first. Axial shadings
			// read four values and radial shadings read six.
			if (coords == null)
			{
				string text = shadingObject.Dictionary["/Coords"];
				text = pdfDocument.gii(text);
				coords = PdfUtil.ParseDoubleArray(text);
			}
			return coords;
		}
	}

	/// <summary>
	/// Defaults to no extension at either end when there is no function or the shading has no
	/// /Extend.
	/// </summary>
	public bool[] Extend
	{
		get
		{
			if (extend == null)
			{
				extend = new bool[2];
				// With no functions, both flags stay false even when /Extend is present.
				if (Functions == null || Functions.Count <= 0 || shadingObject.Dictionary["/Extend"] == null)
				{
					return extend;
				}
				string text = shadingObject.Dictionary["/Extend"];
				// Strips the brackets, lowercases the text and collapses repeated spaces, so
				// "[true  false]" becomes "true false" and sets only extend[0].
				text = text.Substring(1, text.Length - 2).Trim().ToLower();
				while (text.IndexOf("  ") > -1)
				{
					text = text.Replace("  ", " ");
				}
				if (PdfUtil.StartsWith(text, "true"))
				{
					extend[0] = true;
				}
				// Keeps the text after the first space, which holds the second flag.
				text = text.Substring(text.IndexOf(" ")).Trim();
				if (!PdfUtil.StartsWith(text, "true"))
				{
					return extend;
				}
				extend[1] = true;
			}
			return extend;
		}
	}

	public bool AntiAlias => antiAlias;

	public List<ShadingFunction> Functions
	{
		get
		{
			if (functions == null)
			{
				functions = new List<ShadingFunction>();
			}
			// Parsing repeats whenever the list is empty, so a /Function entry that yields no
			// items is read again on every access.
			if (functions.Count == 0)
			{
				if (shadingObject.Dictionary["/Function"] != null)
				{
					string text = shadingObject.Dictionary["/Function"].Trim();
					object[] entries = null;
					// An array is split into its items. A single entry becomes an object number
					// when it parses as a reference and stays inline text otherwise; ints build
					// functions from object numbers and strings build them from text.
					if (text[0] == '[' && text[text.Length - 1] == ']')
					{
						entries = PdfUtil.GetObjectsArray(text);
					}
					else
					{
						int result = 0;
						entries = ((!PdfUtil.TryParseReference(text, out result)) ? new object[1] { text } : new object[1] { result });
					}
					object[] items = entries;
					for (int i = 0; i < items.Length; i++)
					{
						object obj = items[i];
						if (obj is int)
						{
							functions.Add(new ShadingFunction((int)obj, pdfDocument));
						}
						else
						{
							functions.Add(new ShadingFunction((string)obj, pdfDocument));
						}
					}
				}
				else
				{
					// Null tells callers there are no functions; the next access creates a new
					// list and checks the dictionary again.
					functions = null;
				}
			}
			return functions;
		}
	}

	/// <summary>
	/// Caches the parsed /ShadingType, but a parsed 0 leaves the cache unset, so the value is
	/// parsed again on the next read.
	/// </summary>
	public ShadingKind Type => ((kind == ShadingKind.Unspecified) ? (kind = (ShadingKind)PdfUtil.ParseInt(shadingObject.Dictionary["/ShadingType"])) : kind);

	public ShadingPattern(int number, ref PdfDocument document)
		: this(document.ggl(number), ref document)
	{
	}

	public ShadingPattern(PdfObject shading, ref PdfDocument document)
	{
		pdfDocument = document;
		shadingObject = shading;
		// The check ignores case because the value is lowercased first.
		if (shadingObject.Dictionary["/AntiAlias"] != null && PdfUtil.StartsWith(shadingObject.Dictionary["/AntiAlias"].ToLower(), "true"))
		{
			antiAlias = true;
		}
		// The resolved color space is written into the shading object's own dictionary once, so
		// later constructions on the same object find it and skip ghf.
		if (shadingObject.Dictionary["/MyAltColorSpace"] == null && shadingObject.Dictionary["/ColorSpace"] != null)
		{
			shadingObject.Dictionary.Add("/MyAltColorSpace", document.ghf(ref shadingObject));
		}
		if (PdfUtil.StartsWith(shadingObject.Dictionary["/MyAltColorSpace"], "/Separation"))
		{
			separationSpace = new SeparationSpace(shadingObject.Dictionary["/MyAltColorSpace"], document);
		}
		else if (PdfUtil.StartsWith(shadingObject.Dictionary["/MyAltColorSpace"], "/DeviceN"))
		{
			deviceNSpace = new DeviceNSpace(shadingObject.Dictionary["/MyAltColorSpace"], document);
		}
	}

	public System.Drawing.Brush CreateBrush(ClipPath clip, double scaleX, double scaleY, double height, double left, double top, int alpha)
	{
		// With no functions the ramp runs from white to black; either way, both colors then take
		// the caller's alpha.
		System.Drawing.Brush result = null;
		System.Drawing.Color endColor = System.Drawing.Color.Black;
		System.Drawing.Color startColor = System.Drawing.Color.White;
		if (Functions != null)
		{
			ResolveColors(Functions, out startColor, out endColor);
		}
		startColor = System.Drawing.Color.FromArgb(alpha, startColor.R, startColor.G, startColor.B);
		endColor = System.Drawing.Color.FromArgb(alpha, endColor.R, endColor.G, endColor.B);
		// Function-based shadings return null, and kinds not handled below get a solid black
		// brush.
		switch (Type)
		{
		case ShadingKind.FunctionBased:
			break;
		default:
			result = System.Drawing.Brushes.Black;
			break;
		case ShadingKind.Axial:
		{
			Point2D[] axis = new Point2D[2]
			{
				new Point2D(Coords[0], Coords[1]),
				new Point2D(Coords[2], Coords[3])
			};
			// The axis angle minus 180° and minus the clip rotation drives the quad and the
			// extension below. For (0,0)-(100,0) with no rotation it is -180°.
			double angle = PdfUtil.Rad2Deg(Math.Atan2(axis[1].Y - axis[0].Y, axis[1].X - axis[0].X) - Math.PI);
			angle -= clip.RotationAngle;
			for (int i = 0; i < axis.Length; i++)
			{
				axis[i] = clip.Transform(axis[i]);
				// Axis ends go through the clip transform and then the same device mapping used
				// for glyph paths, without rise.
				axis[i] = new Point2D((axis[i].X - left) * scaleX, (height - (axis[i].Y - top)) * scaleY);
			}
			System.Drawing.PointF startPoint = new System.Drawing.PointF((float)Math.Round(axis[0].X, 2), (float)Math.Round(axis[0].Y, 2));
			System.Drawing.PointF endPoint = new System.Drawing.PointF((float)Math.Round(axis[1].X, 2), (float)Math.Round(axis[1].Y, 2));
			float minDelta = 0.016f;
			// Ends that coincide after rounding to two decimals give no direction, so null is
			// returned before any brush is built.
			if (startPoint.X == endPoint.X && startPoint.Y == endPoint.Y)
			{
				return null;
			}
			// This brush spans exactly the axis and is the return value; FillBrush below is a
			// separate, extended brush.
			System.Drawing.Drawing2D.LinearGradientBrush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(startPoint, endPoint, startColor, endColor);
			angle += 90.0;
			// corner1 and corner3 lie 9600 units on either side of axis[0], at right angles to the
			// axis, and corner2 and corner4 are the same points shifted by the axis vector. In the
			// -180° example, corner1 is axis[0] + (0, 9600) and corner3 is axis[0] - (0, 9600).
			Point2D corner1 = new Point2D(axis[0].X * 1.0, axis[0].Y * 1.0);
			corner1.X -= GradientExtent * PdfUtil.CosDeg(angle);
			corner1.Y -= GradientExtent * PdfUtil.SinDeg(angle);
			Point2D corner2 = new Point2D(corner1.X * 1.0, corner1.Y * 1.0);
			corner2.X += axis[1].X - axis[0].X;
			corner2.Y += axis[1].Y - axis[0].Y;
			angle -= 90.0;
			angle *= -1.0;
			Point2D corner3 = new Point2D(axis[0].X * 1.0, axis[0].Y * 1.0);
			corner3.X += GradientExtent * PdfUtil.SinDeg(angle);
			corner3.Y += GradientExtent * PdfUtil.CosDeg(angle);
			Point2D corner4 = new Point2D(corner3.X * 1.0, corner3.Y * 1.0);
			corner4.X += axis[1].X - axis[0].X;
			corner4.Y += axis[1].Y - axis[0].Y;
			ShadingPath = new System.Drawing.Drawing2D.GraphicsPath();
			ShadingPath.AddLine(corner1.GetPointF(), corner2.GetPointF());
			ShadingPath.AddLine(corner2.GetPointF(), corner4.GetPointF());
			ShadingPath.AddLine(corner4.GetPointF(), corner3.GetPointF());
			ShadingPath.AddLine(corner3.GetPointF(), corner1.GetPointF());
			ShadingPath.CloseFigure();
			System.Drawing.Drawing2D.Blend blend = new System.Drawing.Drawing2D.Blend();
			// The factors jump from 0 to 1 just around position 0.5, so the fill brush shows one
			// color on each half with a hard edge at the midpoint.
			float[] positions = new float[4] { 0f, 0.4999999f, 0.5000001f, 1f };
			float[] factors = new float[4] { 0f, 0f, 1f, 1f };
			blend.Factors = factors;
			blend.Positions = positions;
			angle *= -1.0;
			angle += 90.0;
			// Moves the two ends 9600 units in opposite senses along the axis line. In the -180°
			// example with unit scale and zero left, axis[0] goes to x = 9600 and axis[1] to x =
			// -9500, so the color switch falls at x = 50.
			axis[0].X -= GradientExtent * PdfUtil.SinDeg(angle);
			axis[0].Y += GradientExtent * PdfUtil.CosDeg(angle);
			angle -= 90.0;
			angle *= -1.0;
			axis[1].X += GradientExtent * PdfUtil.CosDeg(angle);
			axis[1].Y -= GradientExtent * PdfUtil.SinDeg(angle);
			if (Math.Abs(axis[0].X - axis[1].X) < minDelta)
			{
				axis[1].X += ((axis[1].X > axis[0].X) ? minDelta : -minDelta);
			}
			FillBrush = new System.Drawing.Drawing2D.LinearGradientBrush(axis[0].GetPointF(), axis[1].GetPointF(), startColor, endColor);
			((System.Drawing.Drawing2D.LinearGradientBrush)FillBrush).Blend = blend;
			result = gradientBrush;
			break;
		}
		case ShadingKind.Radial:
		{
			// Coords are x0, y0, r0, x1, y1, r1; when both radii are zero there is no area to
			// shade.
			if (Coords[2] == 0.0 && Coords[5] == 0.0)
			{
				return null;
			}
			double focusScale = 0.0;
			Point2D[] bounds;
			// The larger circle sets the ellipse bounds. If that is the first circle, the colors
			// swap so the center gets the smaller circle's color; otherwise r0 / r1 becomes the
			// focus scale, so r0 = 10 and r1 = 40 give 0.25.
			if (Coords[2] > Coords[5])
			{
				bounds = new Point2D[2]
				{
					new Point2D(Coords[0] - Coords[2], Coords[1] - Coords[2]),
					new Point2D(Coords[0] + Coords[2], Coords[1] + Coords[2])
				};
				System.Drawing.Color swap = startColor;
				startColor = endColor;
				endColor = swap;
			}
			else
			{
				bounds = new Point2D[2]
				{
					new Point2D(Coords[3] - Coords[5], Coords[4] - Coords[5]),
					new Point2D(Coords[3] + Coords[5], Coords[4] + Coords[5])
				};
				if (Coords[2] > 0.0)
				{
					focusScale = Coords[2] / Coords[5];
				}
			}
			for (int j = 0; j < bounds.Length; j++)
			{
				bounds[j] = clip.Transform(bounds[j]);
				bounds[j] = new Point2D((bounds[j].X - left) * scaleX, (height - (bounds[j].Y - top)) * scaleY);
			}
			float minSize = 0.015f;
			// Each side below 0.015 device units is widened by 0.015, so neither side of the
			// ellipse is zero.
			if (Math.Abs(bounds[0].X - bounds[1].X) < minSize)
			{
				bounds[1].X += ((bounds[1].X > bounds[0].X) ? minSize : -minSize);
			}
			if (Math.Abs(bounds[0].Y - bounds[1].Y) < minSize)
			{
				bounds[1].Y += ((bounds[1].Y > bounds[0].Y) ? minSize : -minSize);
			}
			System.Drawing.Drawing2D.GraphicsPath ellipse = new System.Drawing.Drawing2D.GraphicsPath();
			ellipse.AddEllipse(new System.Drawing.RectangleF((float)bounds[0].X, (float)bounds[0].Y, (float)(bounds[1].X - bounds[0].X), (float)(bounds[1].Y - bounds[0].Y)));
			System.Drawing.Drawing2D.PathGradientBrush radialBrush = new System.Drawing.Drawing2D.PathGradientBrush(ellipse);
			// The gradient is centered on the larger circle's center; the other circle affects
			// only the focus scale.
			radialBrush.CenterPoint = new System.Drawing.PointF((float)(bounds[0].X + (bounds[1].X - bounds[0].X) / 2.0), (float)(bounds[0].Y + (bounds[1].Y - bounds[0].Y) / 2.0));
			radialBrush.CenterColor = startColor;
			radialBrush.SurroundColors = new System.Drawing.Color[1] { endColor };
			if (focusScale > 0.0)
			{
				radialBrush.FocusScales = new System.Drawing.PointF((float)focusScale, (float)focusScale);
			}
			result = radialBrush;
			break;
		}
		}
		return result;
	}

	/// <summary>
	/// Evaluates the functions at the ends given by their asel values to get integer color
	/// components for start and end, then turns those into opaque colors.
	/// </summary>
	private void ResolveColors(List<ShadingFunction> functionList, out System.Drawing.Color startColor, out System.Drawing.Color endColor)
	{
		int[] startComponents = null;
		int[] endComponents = null;
		if (functionList.Count == 1)
		{
			ShadingFunction function = functionList[0];
			if (separationSpace != null)
			{
				// With a separation space, only the first output value at asel[0] and asel[1] is
				// passed to separationSpace.hmx.
				double[] startInput = function.hmy(function.asel[0]);
				double[] endInput = function.hmy(function.asel[1]);
				startComponents = separationSpace.hmx(startInput[0]);
				endComponents = separationSpace.hmx(endInput[0]);
			}
			else if (deviceNSpace != null)
			{
				double[] startInput = function.hmy(function.asel[0]);
				double[] endInput = function.hmy(function.asel[1]);
				byte[] startBytes = deviceNSpace.jtf(startInput);
				byte[] endBytes = deviceNSpace.jtf(endInput);
				startComponents = Array.ConvertAll(startBytes, Convert.ToInt32);
				endComponents = Array.ConvertAll(endBytes, Convert.ToInt32);
			}
			else if (function.asel.Length == 2)
			{
				startComponents = function.hmx(function.asel[0]);
				endComponents = function.hmx(function.asel[1]);
			}
			else
			{
				// With more than two asel values, they are read in pairs, even indexes for the
				// start and odd indexes for the end, so [0, 1, 0, 1] gives start [0, 0] and end
				// [1, 1].
				double[] startDomain = new double[function.asel.Length / 2];
				double[] endDomain = new double[function.asel.Length / 2];
				for (int i = 0; i < function.asel.Length / 2; i++)
				{
					startDomain[i] = function.asel[2 * i];
					endDomain[i] = function.asel[2 * i + 1];
				}
				startComponents = function.hmx(startDomain);
				endComponents = function.hmx(endDomain);
			}
		}
		else if (separationSpace != null)
		{
			double[] startValues = new double[functionList.Count];
			double[] endValues = new double[functionList.Count];
			for (int j = 0; j < functionList.Count; j++)
			{
				// With several functions, each is evaluated at its own asel[0] and asel[1] and its
				// first output is kept; this separation branch then uses only the first function's
				// value.
				startValues[j] = functionList[j].hmy(functionList[j].asel[0])[0];
				endValues[j] = functionList[j].hmy(functionList[j].asel[1])[0];
			}
			startComponents = separationSpace.hmx(startValues[0]);
			endComponents = separationSpace.hmx(endValues[0]);
		}
		else if (deviceNSpace != null)
		{
			double[] startValues = new double[functionList.Count];
			double[] endValues = new double[functionList.Count];
			for (int k = 0; k < functionList.Count; k++)
			{
				startValues[k] = functionList[k].hmy(functionList[k].asel[0])[0];
				endValues[k] = functionList[k].hmy(functionList[k].asel[1])[0];
			}
			byte[] startBytes = deviceNSpace.jtf(startValues);
			byte[] endBytes = deviceNSpace.jtf(endValues);
			startComponents = Array.ConvertAll(startBytes, Convert.ToInt32);
			endComponents = Array.ConvertAll(endBytes, Convert.ToInt32);
		}
		else
		{
			// Without a separation or DeviceN space, each function yields one component, so three
			// functions give red, green and blue in order.
			startComponents = new int[functionList.Count];
			endComponents = new int[functionList.Count];
			for (int l = 0; l < functionList.Count; l++)
			{
				startComponents[l] = functionList[l].hmx(functionList[l].asel[0])[0];
				endComponents[l] = functionList[l].hmx(functionList[l].asel[1])[0];
			}
		}
		// Four components go through pdfDocument.arxw.job, and its first three bytes are used as
		// red, green and blue. Any other count uses the first three components directly. Alpha is
		// 255 here and is replaced by the caller's value in CreateBrush.
		if (startComponents.Length == 4 && endComponents.Length == 4)
		{
			byte[] rgb = pdfDocument.arxw.job((byte)startComponents[0], (byte)startComponents[1], (byte)startComponents[2], (byte)startComponents[3]);
			startColor = System.Drawing.Color.FromArgb(255, rgb[0], rgb[1], rgb[2]);
			rgb = pdfDocument.arxw.job((byte)endComponents[0], (byte)endComponents[1], (byte)endComponents[2], (byte)endComponents[3]);
			endColor = System.Drawing.Color.FromArgb(255, rgb[0], rgb[1], rgb[2]);
		}
		else
		{
			startColor = System.Drawing.Color.FromArgb(255, startComponents[0], startComponents[1], startComponents[2]);
			endColor = System.Drawing.Color.FromArgb(255, endComponents[0], endComponents[1], endComponents[2]);
		}
	}
}
