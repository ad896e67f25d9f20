/*
 * Turns the path-command text stored on a text run into two GDI+ paths, an outline path and a fill
 * path, both mapped into device space. CreateGlyphPaths works out page offsets from the rotation
 * and the run's start matrix, then passes one reader to ParsePathCommands. That method walks the
 * text line by line and appends each move, curve, line and close to the paths. It keeps the
 * current point and the figure's start point between lines. When a new figure begins, it may
 * re-parse the previous figure's recorded text in replay mode, which adds that geometry to the
 * outline path a second time only.
 */
using System;
using System.Text;

internal class PathBuilder
{
	/// <summary>
	/// Returns the outline path first and the fill path second; the caller owns both through the
	/// PathPair and must dispose them.
	/// </summary>
	public static PathPair CreateGlyphPaths(ref TextRun run, double x1, double x2, double y1, double y2, double scaleX, double scaleY, double height, int rotation, double rise)
	{
		TextRun runCopy = run;
		ClipPath transform = run.StartMatrix.PageRotate(x2 - x1, y2 - y1, rotation);
		runCopy.StartMatrix = transform;
		// The parser's matrix is built from six entries of the run's StartMatrix, read as rows 0,
		// 1 and 2 of a 3x3 affine form.
		AffineMatrix matrix = new AffineMatrix(run.StartMatrix[0, 0], run.StartMatrix[0, 1], run.StartMatrix[1, 0], run.StartMatrix[1, 1], run.StartMatrix[2, 0], run.StartMatrix[2, 1]);
		// Offsets choose between x1 and y1 by rotation: at 0° offsetX = x1 and offsetY = y1, while
		// at 90° (cos 0, sin 1) they swap to offsetX = y1 and offsetY = x1. They become left and
		// top in the parser.
		double offsetY = Math.Abs(Math.Cos(PdfUtil.DegToRad(rotation))) * y1 + Math.Abs(Math.Sin(PdfUtil.DegToRad(rotation))) * x1;
		double offsetX = Math.Abs(Math.Sin(PdfUtil.DegToRad(rotation))) * y1 + Math.Abs(Math.Cos(PdfUtil.DegToRad(rotation))) * x1;
		Point2D current = new Point2D(0.0, 0.0);
		Point2D start = new Point2D(0.0, 0.0);
		System.IO.StringReader reader = new System.IO.StringReader(run.asfj);
		System.Drawing.Drawing2D.GraphicsPath outlinePath = new System.Drawing.Drawing2D.GraphicsPath();
		System.Drawing.Drawing2D.GraphicsPath fillPath = new System.Drawing.Drawing2D.GraphicsPath();
		// Both paths start empty, and hasSegments starts false, so the first m line can never
		// trigger a replay.
		ParsePathCommands(ref run, ref fillPath, ref outlinePath, false, ref reader, matrix, current, start, false, rise, offsetX, offsetY, scaleX, scaleY, height);
		reader.Dispose();
		return new PathPair(outlinePath, fillPath);
	}

	/// <summary>
	/// Reads until the reader runs out. Each line's operator is its last token, so operands are
	/// counted back from the end of the split line, with y at Length - 2 and x at Length - 3.
	/// Recursion goes at most one level deep, because replay calls pass isReplay = true, and that
	/// blocks a further replay.
	/// </summary>
	private static void ParsePathCommands(ref TextRun run, ref System.Drawing.Drawing2D.GraphicsPath fillPath, ref System.Drawing.Drawing2D.GraphicsPath outlinePath, bool isReplay, ref System.IO.StringReader reader, AffineMatrix matrix, Point2D current, Point2D start, bool hasSegments, double rise, double left, double top, double scaleX, double scaleY, double height)
	{
		// Records the current figure's m line and every segment line parsed outside replay, joined
		// by CRLF; close lines are not recorded.
		StringBuilder figureText = new StringBuilder();
		while (true)
		{
			string line = reader.ReadLine();
			if (line == null)
			{
				break;
			}
			if (line.Trim() == "")
			{
				continue;
			}
			if (PdfUtil.EndsWithCommand(line, "m"))
			{
				string[] parts = line.Split(' ');
				// A line with too few tokens is skipped, and the current point does not change.
				if (parts.Length < 3)
				{
					continue;
				}
				double x = PdfUtil.ParseDouble(parts[parts.Length - 3]);
				double y = PdfUtil.ParseDouble(parts[parts.Length - 2]);
				Point2D[] points = new Point2D[1]
				{
					new Point2D(x, y)
				};
				matrix.ibq(points);
				// Device mapping used by every command: x' = (x - left) * scaleX and y' = (height
				// - (y - top) + rise) * scaleY. For example, y = 700, top = 100, height = 792,
				// rise = 0 and scaleY = 1 give 192, which flips the y axis.
				points[0] = new Point2D((points[0].X - left) * scaleX, (height - (points[0].Y - top) + rise) * scaleY);
				if (hasSegments)
				{
					// Replay runs only outside replay, and only when ColorState.hns is null or a
					// single zero. It re-parses figureText so the outline gets the previous
					// figure's segments twice, while fill is skipped. It fires only on the next m,
					// so the last figure in the text is not replayed.
					if (!isReplay && (run.ColorState.hns == null || (run.ColorState.hns.Length == 1 && run.ColorState.hns[0] == 0f)))
					{
						System.IO.StringReader figureReader = new System.IO.StringReader(figureText.ToString());
						ParsePathCommands(ref run, ref fillPath, ref outlinePath, true, ref figureReader, matrix, current, start, true, rise, left, top, scaleX, scaleY, height);
						figureReader.Close();
					}
					// Starting a new figure on both paths stops the next move from being joined to
					// the previous figure by a connecting line.
					outlinePath.StartFigure();
					fillPath.StartFigure();
				}
				// Recording restarts with this move, so figureText never holds more than one
				// figure.
				figureText = new StringBuilder(line + "\r\n");
				hasSegments = false;
				current = points[0];
				// start is a separate Point2D, so it stays fixed while current moves on, and close
				// can return to it.
				start = new Point2D(current.X * 1.0, current.Y * 1.0);
				continue;
			}
			if (PdfUtil.EndsWithCommand(line, "v"))
			{
				hasSegments = true;
				string[] parts = line.Split(' ');
				if (parts.Length < 5)
				{
					continue;
				}
				double endX = PdfUtil.ParseDouble(parts[parts.Length - 3]);
				double endY = PdfUtil.ParseDouble(parts[parts.Length - 2]);
				double controlX = PdfUtil.ParseDouble(parts[parts.Length - 5]);
				double controlY = PdfUtil.ParseDouble(parts[parts.Length - 4]);
				Point2D[] points = new Point2D[1]
				{
					new Point2D(endX, endY)
				};
				matrix.ibq(points);
				Point2D endPoint = new Point2D((points[0].X - left) * scaleX, (height - (points[0].Y - top) + rise) * scaleY);
				points = new Point2D[1]
				{
					new Point2D(controlX, controlY)
				};
				matrix.ibq(points);
				Point2D controlPoint = new Point2D((points[0].X - left) * scaleX, (height - (points[0].Y - top) + rise) * scaleY);
				if (!isReplay)
				{
					// v uses the current point as the first control point, so the cubic runs
					// current, current, control, end.
					fillPath.AddBezier(current.GetPointF(), current.GetPointF(), controlPoint.GetPointF(), endPoint.GetPointF());
					figureText.Append(line + "\r\n");
				}
				// The outline gets the segment even during replay; only fill and figureText are
				// limited to the first pass.
				outlinePath.AddBezier(current.GetPointF(), current.GetPointF(), controlPoint.GetPointF(), endPoint.GetPointF());
				current = endPoint;
				continue;
			}
			if (PdfUtil.EndsWithCommand(line, "y"))
			{
				hasSegments = true;
				string[] parts = line.Split(' ');
				if (parts.Length < 3)
				{
					continue;
				}
				double endX = PdfUtil.ParseDouble(parts[parts.Length - 3]);
				double endY = PdfUtil.ParseDouble(parts[parts.Length - 2]);
				double controlX = PdfUtil.ParseDouble(parts[parts.Length - 5]);
				double controlY = PdfUtil.ParseDouble(parts[parts.Length - 4]);
				Point2D[] points = new Point2D[1]
				{
					new Point2D(endX, endY)
				};
				matrix.ibq(points);
				Point2D endPoint = new Point2D((points[0].X - left) * scaleX, (height - (points[0].Y - top) + rise) * scaleY);
				points = new Point2D[1]
				{
					new Point2D(controlX, controlY)
				};
				matrix.ibq(points);
				Point2D controlPoint = new Point2D((points[0].X - left) * scaleX, (height - (points[0].Y - top) + rise) * scaleY);
				if (!isReplay)
				{
					// y repeats the end point as the second control point.
					fillPath.AddBezier(current.GetPointF(), controlPoint.GetPointF(), endPoint.GetPointF(), endPoint.GetPointF());
					figureText.Append(line + "\r\n");
				}
				outlinePath.AddBezier(current.GetPointF(), controlPoint.GetPointF(), endPoint.GetPointF(), endPoint.GetPointF());
				current = endPoint;
				continue;
			}
			if (PdfUtil.EndsWithCommand(line, "c"))
			{
				string[] parts = line.Split(' ');
				if (parts.Length < 7)
				{
					continue;
				}
				hasSegments = true;
				double endX = PdfUtil.ParseDouble(parts[parts.Length - 3]);
				double endY = PdfUtil.ParseDouble(parts[parts.Length - 2]);
				double control2X = PdfUtil.ParseDouble(parts[parts.Length - 5]);
				double control2Y = PdfUtil.ParseDouble(parts[parts.Length - 4]);
				double control1X = PdfUtil.ParseDouble(parts[parts.Length - 7]);
				double control1Y = PdfUtil.ParseDouble(parts[parts.Length - 6]);
				Point2D[] points = new Point2D[1]
				{
					new Point2D(endX, endY)
				};
				matrix.ibq(points);
				Point2D endPoint = new Point2D((points[0].X - left) * scaleX, (height - (points[0].Y - top) + rise) * scaleY);
				points = new Point2D[1]
				{
					new Point2D(control1X, control1Y)
				};
				matrix.ibq(points);
				Point2D control1 = new Point2D((points[0].X - left) * scaleX, (height - (points[0].Y - top) + rise) * scaleY);
				points = new Point2D[1]
				{
					new Point2D(control2X, control2Y)
				};
				matrix.ibq(points);
				Point2D control2 = new Point2D((points[0].X - left) * scaleX, (height - (points[0].Y - top) + rise) * scaleY);
				if (!isReplay)
				{
					fillPath.AddBezier(current.GetPointF(), control1.GetPointF(), control2.GetPointF(), endPoint.GetPointF());
					figureText.Append(line + "\r\n");
				}
				outlinePath.AddBezier(current.GetPointF(), control1.GetPointF(), control2.GetPointF(), endPoint.GetPointF());
				current = endPoint;
				continue;
			}
			if (PdfUtil.EndsWithCommand(line, "l"))
			{
				string[] parts = line.Split(' ');
				if (parts.Length < 3)
				{
					continue;
				}
				double x = PdfUtil.ParseDouble(parts[parts.Length - 3]);
				double y = PdfUtil.ParseDouble(parts[parts.Length - 2]);
				Point2D[] points = new Point2D[1]
				{
					new Point2D(x, y)
				};
				matrix.ibq(points);
				Point2D endPoint = new Point2D((points[0].X - left) * scaleX, (height - (points[0].Y - top) + rise) * scaleY);
				hasSegments = true;
				// A zero-length line with a nonzero ColorState.hnt goes on the outline only, as
				// two separate strokes that start 0.005 below and 0.005 above the point and end at
				// it. At y = 10 they start at 9.995 and 10.005. Fill and figureText are left
				// unchanged in this case.
				if (current.X == endPoint.X && current.Y == endPoint.Y && run.ColorState.hnt != 0)
				{
					Point2D nudged = new Point2D(current.X, current.Y);
					nudged.Y -= 0.004999999888241291;
					outlinePath.AddLine(nudged.GetPointF(), endPoint.GetPointF());
					outlinePath.StartFigure();
					nudged.Y += 0.009999999776482582;
					outlinePath.AddLine(nudged.GetPointF(), endPoint.GetPointF());
				}
				else
				{
					if (!isReplay)
					{
						fillPath.AddLine(current.GetPointF(), endPoint.GetPointF());
						figureText.Append(line + "\r\n");
					}
					outlinePath.AddLine(current.GetPointF(), endPoint.GetPointF());
				}
				current = endPoint;
			}
			else if (PdfUtil.EndsWith(line, "h"))
			{
				// Close adds a closing edge only when the figure drew segments and has moved away
				// from its start, and current then snaps back to start. Both figures are closed
				// either way, and hasSegments resets, so the next m will not replay.
				if (hasSegments && (current.X != start.X || current.Y != start.Y))
				{
					if (!isReplay)
					{
						fillPath.AddLine(current.GetPointF(), start.GetPointF());
					}
					outlinePath.AddLine(current.GetPointF(), start.GetPointF());
					current.X = start.X * 1.0;
					current.Y = start.Y * 1.0;
				}
				outlinePath.CloseFigure();
				fillPath.CloseFigure();
				hasSegments = false;
			}
		}
	}
}
