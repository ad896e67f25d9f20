/*
 * Paints the fill and stroke paths of a text run onto a GDI+ Graphics or, when asked, returns the
 * bounds of the line subpaths it would have painted. Runs whose paint operator is "shading" fill
 * the newest clip path. All other runs paint the two paths built by PathBuilder2. Other helpers
 * map rectangle strings to device coordinates, resolve font family names through FontCache, build
 * CSS fragments, report progress through ProgressCallback, and group cell bounds per line into
 * segmentGroups and ColumnBounds. The progress methods share currentPosition and throw
 * AbortException when the callback asks to stop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PDFCore.Rendering;

internal partial class TextLayout : System.IDisposable
{
	#region Private Rendering related code

	/// <summary>
	/// Gets the bounds of the line subpaths of a path.
	/// </summary>
	/// <param name="a"></param>
	/// <returns></returns>
	internal RectangleF[] GetPathBounds(GraphicsPath a)
	{
		// Makes at most two passes over the path. Any exception other than AbortException is
		// swallowed and the walk is retried, and after two failed passes the method returns null.
		int itry = 0;
		while (itry < 2)
		{
			try
			{
				// Reset and get the iterator
				List<RectangleF> all = new List<RectangleF>();
				GraphicsPathIterator gpi = new GraphicsPathIterator(a);
				gpi.Rewind();
				int loops = 0;
				while (true)
				{
					// Checks for cancellation on the first subpath and on every 100th after it
					// (loops 0, 100, 200 and so on).
					if (loops++ % 100 == 0)
						CheckCancellation();
					if (gpi.NextSubpath(out int startIndex, out int endIndex, out bool isClosed) == 0)
						break;
					byte pathType = 0;
					// Reads only the first run of same-typed points in the current subpath,
					// because the next NextSubpath call moves on to the following subpath.
					if (gpi.NextPathType(out pathType, out int pointIndex, out int pointCountForPath) == 0)
						break;

					// just handling Lines
					if (pathType == (byte)PathPointType.Line)
					{
						// The buffers are sized to the whole path. CopyData fills them from
						// pointIndex and returns the number of points copied, so the trimmed
						// copies give the new path exactly cpd points.
						PointF[] ptsFs = new PointF[gpi.Count];
						byte[] types = new byte[gpi.Count];
						int cpd = gpi.CopyData(ref ptsFs, ref types, pointIndex, pointCountForPath);
						PointF[] ptsFss = new PointF[cpd];
						byte[] typess = new byte[cpd];

						for (int i = 0; i < cpd; ++i)
						{
							ptsFss[i] = ptsFs[i];
							typess[i] = types[i];
						}

						using (GraphicsPath newPath1 = new GraphicsPath(ptsFss, typess))
						{
							// Get the bounds and move on to the next shape
							all.Add(newPath1.GetBounds());
						}
					}
				}
				return all.ToArray();
			}
			catch (AbortException)
			{
				throw;
			}
			catch
			{
			}

			itry++;
		}
		return null;
	}

	/// <summary>
	/// Paint-only entry point; in this mode the internal method returns null instead of rectangles.
	/// </summary>
	protected RectangleF[] RenderElement(ref TextRun2 gcdata, ref Graphics gr, Bitmap bkg = null)
	{
		return RenderElementInternal(ref gcdata, ref gr, false, bkg);
	}
	
	/// <summary>
	/// Fills and strokes the paths of a text run.
	/// </summary>
	/// <param name="gcdata">Contains the paths to fill in.</param>
	/// <param name="gr">Graphics object</param>
	/// <param name="get_render_rects">If true only calculates rendered rectangles.</param>
	/// <param name="bkg"></param>
	/// <returns></returns>
	protected RectangleF[] RenderElementInternal(ref TextRun2 gcdata, ref Graphics gr, bool get_render_rects, Bitmap bkg = null)
	{
		// Rendering hints are only needed when pixels are drawn, not when bounds are collected.
		if (!get_render_rects)
			ApplyRenderingHints(gr, TextQualitySwitch, SmoothingSwitch, InterpolationSwitch);

		List<RectangleF> lrc = new List<RectangleF>();
		if (gcdata.PaintOperator == "shading")
		{
			// wi and he mix OriginX and OriginY by the rotation angle. At 0 degrees wi is OriginY
			// and he is OriginX; at about 90 degrees they swap.
			double wi = Math.Abs(Math.Cos(PdfValueParser.DegreesToRadians(RotationAngle))) * OriginY
					  + Math.Abs(Math.Sin(PdfValueParser.DegreesToRadians(RotationAngle))) * OriginX;
			double he = Math.Abs(Math.Sin(PdfValueParser.DegreesToRadians(RotationAngle))) * OriginY
					  + Math.Abs(Math.Cos(PdfValueParser.DegreesToRadians(RotationAngle))) * OriginX;

			// The last clip path is the one filled. When there is none, nothing is painted and an
			// empty array or null is returned.
			GraphicsPath gen = null;
			if (gcdata.State.ClipPaths.Count > 0)
				gen = gcdata.State.ClipPaths[gcdata.State.ClipPaths.Count - 1];

			if (gen != null)
			{
				// This changes the fill mode on the clip path object held in the state itself.
				gen.FillMode = FillMode.Winding;
				Brush Fbr = gcdata.Shading.CreateBrush(gcdata.Transform, HorizontalScale, ScaleY, RenderHeight, he, wi, gcdata.State.StrokeColor.A);
				// A null brush ends the run at once, with null returned even in bounds mode.
				if (Fbr == null)
					return null;

				if (gcdata.Shading.ShadingPath != null)
				{
					if (get_render_rects)
					{
						lrc.AddRange(GetPathBounds(gen));
					}
					else
					{
						try
						{
							// First fills the clip with the shading's own Brush. It then narrows
							// the clip to ShadingPath, fills with Fbr and restores the previous
							// clip. An OverflowException skips the rest of these steps silently.
							gr.FillPath(gcdata.Shading.Brush, gen);
							Region old = gr.Clip;
							gr.SetClip(gcdata.Shading.ShadingPath, CombineMode.Intersect);
							gr.FillPath(Fbr, gen);
							gr.Clip = old;
						}
						catch (System.OverflowException)
						{
						}
					}
				}
				else
				{
					if (get_render_rects)
					{
						lrc.AddRange(GetPathBounds(gen));
					}
					else
					{
						// Tensor-patch shadings are not filled here.
						if (gcdata.Shading.Type != PdfShading.ShadingKind.TensorPatch)
							gr.FillPath(Fbr, gen);
					}
				}
			}
			if (get_render_rects)
				return lrc.ToArray();
			return null;
		}

		// FirstPath is the outline used for stroking, and SecondPath is the area used for filling.
		PathPair data = PathBuilder2.BuildPathPair(ref gcdata, OriginX, ExtentX, OriginY, ExtentY, HorizontalScale, ScaleY, RenderHeight, RotationAngle, TopOffset);

		Color Fc = gcdata.State.FillColor;
		Color Fcbl = gcdata.State.StrokeColor;
		if (InvertColors)
		{
			// XOR with 0x00FFFFFF flips the RGB channels and keeps alpha, so opaque red FFFF0000
			// becomes FF00FFFF.
			Fc = Color.FromArgb(Fc.ToArgb() ^ 0x00FFFFFF);//invert colour
			Fcbl = Color.FromArgb(Fcbl.ToArgb() ^ 0x00FFFFFF);//invert colour
		}

		// Either fill flag turns filling on; the even-odd flag only chooses FillMode.Alternate
		// further down.
		if ((gcdata.Flags & PdfValueParser.FontFlags.EvenOddFill) == PdfValueParser.FontFlags.EvenOddFill
		||  (gcdata.Flags & PdfValueParser.FontFlags.Fill) == PdfValueParser.FontFlags.Fill)
		{
			if (get_render_rects)
			{
				lrc.AddRange(GetPathBounds(data.SecondPath));
			}
			else
			{
				Brush Fbr = null;
				if (PdfValueParser.StartsWith(gcdata.State.ColorSpaceName, "/Pattern"))
				{
					// Drops the eight characters of "/Pattern". A remainder longer than one
					// character names a pattern, and a shorter one falls back to the solid fill
					// colour.
					string wha = gcdata.State.ColorSpaceName.Substring(8);

					if (wha.Length > 1)
					{
						PatternColorSpace des = new PatternColorSpace(wha, Source, gcdata.Transform, this);
						Fbr = des.CreateBrush(Fc, Fcbl);
					}
					else
						Fbr = new SolidBrush(Fc);
				}
				else
				{
					// An opaque white overprinted fill with a black stroke, render mode 0, on a
					// five-point (box) path is skipped with null returned when its rounded bounds
					// lie inside the first clip path's rounded bounds.
					if ((Fc.Name == "ffffffff") &&                             //white
						gcdata.State.Overprint && gcdata.State.StrokeColor.Name == "ff000000" && //black
						gcdata.State.FillAlpha == 1 &&
						gcdata.State.StrokeAlpha == 1 &&
						gcdata.State.RenderMode == 0 &&
						gcdata.State.ClipPaths.Count > 0 &&
						data.SecondPath.PointCount == 5                        //box type
					   )
					{
						Rectangle rcfull = Rectangle.Round(gcdata.State.ClipPaths[0].GetBounds());
						Rectangle rcsmall = Rectangle.Round(data.SecondPath.GetBounds());
						if (rcfull == rcsmall || rcfull.Contains(rcsmall))
							return null;
					}
					Fbr = new SolidBrush(Fc);
				}

				if ((gcdata.Flags & PdfValueParser.FontFlags.EvenOddFill) == PdfValueParser.FontFlags.EvenOddFill)
					data.SecondPath.FillMode = FillMode.Alternate;
				else
					data.SecondPath.FillMode = FillMode.Winding;

				try
				{
					// Multiply blending against the backdrop clamps the path bounds to the bitmap.
					// For example, X -5 with width 20 becomes X 0 with width 15, and any overhang
					// past the right or bottom edge is cut. The clamped backdrop region is then
					// multiplied with the path drawn on its own bitmap.
					if (bkg != null && gcdata.State.BlendMode == PDFBlendModes.Multiply)
					{
						RectangleF rect = data.SecondPath.GetBounds();
						RectangleF rect1 = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
						if (rect.X < 0)
						{
							rect1.X = 0;
							rect1.Width += rect.X;
						}
						if (rect.Y < 0)
						{
							rect1.Y = 0;
							rect1.Height += rect.Y;
						}
						if (rect1.Right > bkg.Width)
							rect1.Width = bkg.Width - rect1.X;
						if (rect1.Bottom > bkg.Height)
							rect1.Height = bkg.Height - rect1.Y;
						Bitmap mat = bkg.Clone(rect1, bkg.PixelFormat);
						Bitmap i_mat = new Bitmap(mat.Width, mat.Height);

						Matrix mtx = new Matrix();
						mtx.Translate(-rect1.X, -rect1.Y);

						// Transform changes SecondPath in place, leaving it in the local
						// coordinates of the cropped bitmap.
						data.SecondPath.Transform(mtx);

						using (Graphics g = Graphics.FromImage(i_mat))
						{
							g.FillPath(Fbr, data.SecondPath);
						}

						Bitmap result = BlendModes.Multiply(i_mat, mat);
						gr.DrawImage(result, rect1.X, rect1.Y);

						PdfValueParser.DisposeAndNull(ref i_mat);
						PdfValueParser.DisposeAndNull(ref mat);
						PdfValueParser.DisposeAndNull(ref result);
					}
					else
						gr.FillPath(Fbr, data.SecondPath);
				}
				catch (System.OverflowException ex)
				{
					// GDI+ overflow while filling is reported as a damaged document; any other
					// exception propagates unchanged.
					throw new DamagedDocumentException("Parsing Error", ex);
				}
				catch 
				{
					throw;
				}

				// The brush is disposed only after a fill that did not throw.
				Fbr.Dispose();
			}
		}

		if ((gcdata.Flags & PdfValueParser.FontFlags.Stroke) == PdfValueParser.FontFlags.Stroke)
		{
			// The stroke width is LineWidth times LineWidthScale times the mean of the transform's
			// ScaleX and ScaleY. For example, 2 × 1 × (1.5 + 0.5) / 2 = 2.
			if(get_render_rects)
				lrc.AddRange(GetPathBounds(data.FirstPath));
			else
			{
				// Line width
				double lw = gcdata.State.LineWidth * LineWidthScale * (gcdata.Transform.ScaleX + gcdata.Transform.ScaleY) / 2;

				// get pen
				Pen P = new Pen(Fcbl, (float)lw);

				//line caps
				switch (gcdata.State.LineCap)
				{
					// Cap codes 0, 1 and 2 select flat, round and square ends; any other value
					// leaves the pen's default caps.
					case (0):
						P.StartCap = LineCap.Flat;
						P.EndCap = LineCap.Flat;
						P.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
						break;
					case (1):
						P.StartCap = LineCap.Round;
						P.DashCap = System.Drawing.Drawing2D.DashCap.Round;
						P.EndCap = LineCap.Round;
						break;
					case (2):
						P.StartCap = LineCap.Square;
						P.EndCap = LineCap.Square;
						P.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
						break;
				}
				switch (gcdata.State.LineJoin)
				{
					case (0):
						// A MiterLimit of -1 means no limit, so a plain Miter join is used.
						// Otherwise the limit is scaled by the mean of HorizontalScale and ScaleY.
						if (gcdata.State.MiterLimit != -1)
						{
							P.LineJoin = LineJoin.MiterClipped;
							P.MiterLimit = (float)(gcdata.State.MiterLimit * (HorizontalScale + ScaleY) / 2);
						}
						else
							P.LineJoin = LineJoin.Miter;
						break;
					case (1):
						P.LineJoin = LineJoin.Round;
						break;
					case (2):
						P.LineJoin = LineJoin.Bevel;
						// A bevel join also forces flat caps, overriding the cap chosen above.
						P.EndCap = LineCap.Flat;
						P.StartCap = LineCap.Flat;
						break;
				}
				//set dash pattern
				if (gcdata.State.DashArray != null && gcdata.State.DashArray.Length > 1)
				{
					// The last DashArray entry is used as the phase and the earlier entries as
					// lengths, all divided by the line width because GDI+ dash lengths are
					// multiples of pen width. Widths below 0.6 divide by 0.511 instead. {3,2,0}
					// with width 1 gives pattern {3,2} and offset 0.
					P.DashStyle = DashStyle.Custom;
					float[] dash = gcdata.State.DashArray;

					float[] arr1 = new float[dash.Length - 1];
					float scale = (float)gcdata.State.LineWidth;
					if (scale < 0.6f)
						scale = 0.511f;

					for (int i = 0; i < arr1.Length; ++i)
						arr1[i] = (float)(dash[i] / scale);

					P.DashOffset = (float)(dash[dash.Length - 1] / scale);

					// A zero-length dash in a two-entry pattern takes the gap's length, so {0,4}
					// becomes {4,4}.
					if (arr1[0] == 0 && arr1.Length == 2)
						arr1[0] = arr1[1] * 1.0f;

					// An odd-length pattern is written out twice to give an even count, so {2,1,3}
					// becomes {2,1,3,2,1,3}.
					if (arr1.Length % 2 == 1)
					{
						float[] arr = new float[arr1.Length * 2];
						Array.Copy(arr1, 0, arr, 0, arr1.Length);
						Array.Copy(arr1, 0, arr, arr1.Length, arr1.Length);
						arr1 = arr;
					}

					P.DashPattern = arr1;

				}
				else
				{
					// Any DashArray with fewer than two entries produces a solid line.
					P.DashPattern = new float[] { 1.66E+07f, 0.0001f };
					P.DashStyle = DashStyle.Solid;
				}

				try
				{
					// Errors from DrawPath are ignored, and the finally block disposes the pen in
					// every case.
					try
					{
						gr.DrawPath(P, data.FirstPath);
					}
					catch
					{
					}
				}
				finally
				{
					P.Dispose();
				}
			}
		}
		data.Dispose();
		if (get_render_rects)
			return lrc.ToArray();
		return null;
	}
	#endregion

	/// <summary>
	/// Font is either a font index, whose font entry's name supplies the style string, or the
	/// numeric string itself. Its numbers are read as x, y, w and h and are made relative to the
	/// origin and scaled. They may also be rotated about the rotation centre before being flipped
	/// and shifted into device coordinates.
	/// </summary>
	internal double[] ParseRectangle(string Font)
	{
		int fnr;
		string font_style;
		if (PdfValueParser.TryParseFontIndex(Font, out fnr))
		{
			PdfDictionary3 f = Source.GetFontEntry(fnr);
			font_style = PdfValueParser.GetFontStyle(f.Name).Trim();
		}
		else
			font_style = Font;

		double[] d = PdfValueParser.ParseNumbers(font_style);
		double x = d[0] - OriginX;
		double w = d[2] * HorizontalScale;
		double y = d[1] - OriginY;
		double h = d[3] * ScaleY;

		if (HasMatrix)
		{
			Matrix3 m = new Matrix3();
			m[2, 0] = x;
			m[2, 1] = y;
			m = m.Rotate(RotationCenterX, RotationCenterY, RotationAngle);
			x = m[2, 0];
			y = m[2, 1];
		}

		// Flips the vertical axis, so with RenderHeight 800 a y of 100 becomes 700.
		y = RenderHeight - y;

		// Angles above 90 are made negative before the shift lookups, so 270 becomes -90.
		int angli = RotationAngle;
		if(angli > 90)
			angli -=360;

		double wdeadg = GetLeftShift(angli, w, h);
		double hdeadg = GetTopShift(angli, w, h);

		x = HorizontalScale * (x + OffsetX) + wdeadg;
		y = ScaleY * (y + OffsetY) + hdeadg + TopOffset;

		return new double[] { x, y, w, h };
	}

	/// <summary>
	/// Trims the leading slash and turns "#20" into spaces. With StripSubsetPrefix set,
	/// "ABCDEF+Arial" becomes "Arial" and a cache miss returns that name without caching it.
	/// Otherwise a miss asks the font for its family name and stores it under the trimmed name.
	/// </summary>
	public string GetFontFamily(PdfFont font)
	{
		string n = font.Name;
		if(n != null)
		{
			n = n.TrimStart('/');
			n = n.Replace("#20", " ");
		}

		if (StripSubsetPrefix)
		{
			int i = n?.IndexOf('+') ?? -1;
			if (i != -1)
			{
				n = n.Substring(i + 1);
			}
		}

		string FontName = null;
		if (n != null)
		{
			FontName = (string)FontCache[n];
		}
		
		if(FontName == null)
		{
			if(StripSubsetPrefix)
				return n;

			FontName = font.GetFamilyName();

			if (n != null)
			{
				FontCache[n] = FontName;
			}
		}
		return FontName;
	}

	public string BuildFontFamilyCss(PdfFont font)
	{
		// For a family named Arial this yields font-family:'Arial';
		return "font-family:'" + GetFontFamily(font) + "';";
	}

	public string BuildTextDecorationCss(TextRun2 a)
	{
		// Gives "text-decoration:underline" or "text-decoration:underline line-through".
		// Strike-out alone gives "text-decoration: line-through", and neither flag gives an empty
		// string.
		string r = "";
		if (a.Underline)
		{
			r += "underline";
		}

		if (a.StrikeOut)
		{
			r += " line-through";
		}

		if (r?.Length > 0)
			r = "text-decoration:" + r;
		return r;
	}

	/// <summary>
	/// The default Switch value chooses the quality setting for each hint, and any other value
	/// chooses the faster one.
	/// </summary>
	public static void ApplyRenderingHints(Graphics gr, Switch textQuality, Switch smoothing, Switch interpolation)
	{
		gr.CompositingMode = CompositingMode.SourceOver;
		gr.CompositingQuality = CompositingQuality.HighQuality;
		gr.PixelOffsetMode = PixelOffsetMode.HighQuality;
		gr.TextRenderingHint = textQuality == default(Switch) ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
		gr.SmoothingMode = smoothing == default(Switch) ? SmoothingMode.HighQuality : SmoothingMode.HighSpeed;
		gr.InterpolationMode = interpolation == default(Switch) ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
	}

	internal void AdvanceBy(double res, double tot)
	{
		// The position is clamped to tot, so 90 advanced by 20 with tot 100 ends at 100.
		currentPosition = currentPosition + res;
		if (currentPosition > tot)
			currentPosition = tot;
		if (ProgressCallback != null)
		{
			// The callback sets this flag to true to abort the work through AbortException.
			bool itrrupt = false;
			ProgressCallback(currentPosition, ref itrrupt);
			if (itrrupt)
				throw new AbortException();
		}
	}

	internal void UpdatePosition(double percentage)
	{
		currentPosition = percentage;
		if (ProgressCallback != null)
		{
			bool itrrupt = false;
			ProgressCallback(currentPosition, ref itrrupt);
			if (itrrupt)
				throw new AbortException();
		}
	}

	internal void CheckCancellation()
	{
		if (ProgressCallback != null)
		{
			bool itrrupt = false;
			ProgressCallback(currentPosition, ref itrrupt);
			if (itrrupt) throw new AbortException();
		}
	}

	public RenderOutput ExtractContent(bool getImages)
	{
		// Always throws in this build.
		throw new ContentParseException("this function can be used with PDFEXTRACTOR define only");
	}

	/// <summary>
	/// Returns true when any segment of the first line overlaps any segment of the second. The
	/// break only leaves the inner loop, and the result stays true once set.
	/// </summary>
	private bool ColumnsOverlap(int first, int second, int factor)
	{
		bool overlap = false;
		List<Bounds> firstGroup = segmentGroups[first];
		List<Bounds> secondGroup = segmentGroups[second];
		for (int i = 0; i < firstGroup.Count; ++i)
		{
			Bounds a = firstGroup[i];
			for (int j = 0; j < secondGroup.Count; ++j)
			{
				if (SegmentsOverlap(a, secondGroup[j], factor))
				{
					overlap = true;
					break;
				}
			}
		}
		return overlap;
	}

	private bool LegacyColumnsOverlap(int first, int second, int factor)
	{
		throw new ContentParseException("this function can be used with PDFEXTRACTOR define only");
	}

	private bool SegmentsOverlap(Bounds a, Bounds b, int factor)
	{
		// A factor of 0 always counts as overlap. Otherwise with Right 100, Width 20 and factor 1
		// the threshold is 80, so b.Left 85 overlaps.
		if (factor == 0)
			return true;
		if (b.Left > a.Right - a.Width * factor)
			return true;
		return false;
	}

	/// <summary>
	/// Builds one list of cell bounds per line, passing the running element index totElem and using
	/// an empty Bounds wherever a cell has none. The widest line is the first one with the most
	/// cells. For each of its column positions, ColumnBounds receives the smallest Bottom among the
	/// lines that have a cell at that position.
	/// </summary>
	private bool BuildSegmentGroups()
	{
		ColumnBounds.Clear();
		int lineCount = CountRuns();
		if (lineCount == 0)
			return false;
		if (segmentGroups == null)
			segmentGroups = new List<List<Bounds>>();
		else
			segmentGroups.Clear();
		int totElem = 0;
		int p;
		List<Bounds> line;
		int i;
		Bounds e;
		for (p = 0; p < lineCount; p++)
		{
			int tnum = CountRunsAt(p);
			line = new List<Bounds>();
			for (i = 0; i < tnum; ++i)
			{
				e = GetCellBounds(p, i, totElem);
				if (e == null)
					e = new Bounds();
				line.Add(e);
			}
			segmentGroups.Add(line);
			totElem += tnum;
		}
		// find line with more items
		int maxItemLine = -1;
		int maxItems = 0;
		for (int j = 0; j < segmentGroups.Count; ++j)
		{
			List<Bounds> l = segmentGroups[j];
			if (maxItems < l.Count)
			{
				maxItemLine = j;
				maxItems = l.Count;
			}
		}
		List<Bounds> longestLine = new List<Bounds>();
		if (maxItemLine > -1)
		{
			foreach (Bounds tt in segmentGroups[maxItemLine])
				longestLine.Add(tt);
		}
		int tlines = longestLine.Count;
		for (i = 0; i < tlines; ++i)
		{
			double minValue = double.MaxValue;
			foreach (List<Bounds> l in segmentGroups)
			{
				if (i > l.Count - 1)
					continue;
				if (l[i].Bottom < minValue)
					minValue = l[i].Bottom;
			}
			ColumnBounds.Add(minValue);
		}
		// True here because lineCount is above zero, so at least one line list was added.
		return segmentGroups.Count > 0;
	}
	
	public RenderOutput ExtractDefault()
	{
		return ExtractContent(true);
	}

	public RenderOutput ExtractRelaxed()
	{
		return ExtractWithReset(true);
	}
	
	public RenderOutput ExtractWithReset(bool getImages)
	{
		// Resets the active index to -1 before extracting.
		ActiveIndex = -1;
		return ExtractContent(getImages);
	}
	
	protected void ApplyStyles(bool getImages, List<TextRun2> contexts)
	{
		throw new ContentParseException("this function can be used with PDFEXTRACTOR define only");
	}

	internal List<Bounds> CreateSegmentList()
	{
		List<Bounds> all = new List<Bounds>();
		return all;
	}
	
	private double ComputeZoomedHeight()
	{
		// Scales the base height by a percentage, so 800 at 150 percent gives 1200.
		return BaseHeight * ZoomPercent / 100d;
	}
}
