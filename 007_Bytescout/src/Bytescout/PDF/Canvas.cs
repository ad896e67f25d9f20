using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// A drawing surface (a page's content stream or a graphics template). Its origin is the top
	/// left corner and y grows downwards; every drawing call appends content operators to the
	/// stream and registers fonts, images and graphics states in the resources.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Canvas
	{
		internal MemoryStream ContentStream;

		internal AcroFormState Resources;

		private GraphicsState state;

		private readonly List<GraphicsState> savedStates = new List<GraphicsState>();

		private RectangleF area;

		internal Page OwnerPage;

		internal event DataCallback DataChanged;

		/// <summary>
		/// Gets the width of the canvas.
		/// </summary>
		public float Width => area.Width;

		/// <summary>
		/// Gets the height of the canvas.
		/// </summary>
		public float Height => area.Height;

		internal Canvas(float width, float height) : this(new MemoryStream(), new AcroFormState(), width, height)
		{
		}

		internal Canvas(MemoryStream stream, AcroFormState resources, float width, float height)
			: this(stream, resources, new RectangleF(0f, 0f, width, height))
		{
		}

		internal Canvas(MemoryStream stream, AcroFormState resources, RectangleF area)
		{
			ContentStream = stream;
			Resources = resources;
			state = new GraphicsState();
			this.area = area;
			Emit(new CurveToOperator(1f, 0f, 0f, 1f, area.Left, area.Top + area.Height));
		}

		internal void Resize(RectangleF newArea)
		{
			area = newArea;
		}

		private Pen CurrentPen
		{
			set
			{
				state.CurrentPen.WriteChanges(value, ContentStream, Resources);
				state.CurrentPen = value.Clone() as Pen;
			}
		}

		private Brush CurrentBrush
		{
			set
			{
				state.CurrentBrush.WriteChanges(value, ContentStream, Resources);
				state.CurrentBrush = value.Clone() as Brush;
			}
		}

		/// <summary>
		/// Saves the graphics state (pen, brush, transformation); RestoreState brings it back.
		/// </summary>
		public void SaveState()
		{
			savedStates.Add(state.Clone() as GraphicsState);
			Emit(default(SaveStateOperator));
		}

		/// <summary>
		/// Restores the last saved graphics state.
		/// </summary>
		public void RestoreState()
		{
			if (savedStates.Count == 0)
				return;
			state = savedStates[savedStates.Count - 1];
			savedStates.RemoveAt(savedStates.Count - 1);
			Emit(default(RestoreStateOperator));
		}

		/// <summary>
		/// Multiplies the transformation matrix by the given one.
		/// </summary>
		public void Transform(float m11, float m12, float m21, float m22, float dx, float dy)
		{
			Emit(new CurveToOperator(m11, m12, m21, m22, dx, dy));
		}

		public void Translate(float dx, float dy)
		{
			Transform(1f, 0f, 0f, 1f, dx, -dy);
		}

		public void Rotate(float angle)
		{
			angle *= -(float)Math.PI / 180f;
			Transform((float)Math.Cos(angle), (float)Math.Sin(angle), -(float)Math.Sin(angle), (float)Math.Cos(angle), 0f, 0f);
		}

		public void Scale(float sx, float sy)
		{
			Transform(sx, 0f, 0f, sy, 0f, 0f);
		}

		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			CurrentPen = pen;
			Emit(new MoveToOperator(x1, -y1));
			Emit(new LineToOperator(x2, -y2));
			Stroke();
		}

		[ComVisible(false)]
		public void DrawLine(Pen pen, PointF start, PointF end)
		{
			DrawLine(pen, start.X, start.Y, end.X, end.Y);
		}

		public void DrawRectangle(Pen pen, float x, float y, float width, float height)
		{
			CurrentPen = pen;
			AddRectangle(x, y, width, height);
			Stroke();
		}

		public void DrawRectangle(Brush brush, float x, float y, float width, float height)
		{
			CurrentBrush = brush;
			AddRectangle(x, y, width, height);
			Fill();
		}

		public void DrawRectangle(Pen pen, Brush brush, float x, float y, float width, float height)
		{
			CurrentPen = pen;
			CurrentBrush = brush;
			AddRectangle(x, y, width, height);
			FillAndStroke();
		}

		public void DrawRoundedRectangle(Pen pen, float x, float y, float width, float height, float radius)
		{
			CurrentPen = pen;
			Emit(new RoundedRectanglePath(x, -(y + height), width, height, radius));
			Stroke();
		}

		public void DrawEllipse(Pen pen, float x, float y, float width, float height)
		{
			CurrentPen = pen;
			AddEllipse(x + width / 2f, y + height / 2f, width / 2f, height / 2f);
			Stroke();
		}

		public void DrawEllipse(Brush brush, float x, float y, float width, float height)
		{
			CurrentBrush = brush;
			AddEllipse(x + width / 2f, y + height / 2f, width / 2f, height / 2f);
			Fill();
		}

		public void DrawCircle(Pen pen, float centerX, float centerY, float radius)
		{
			CurrentPen = pen;
			AddEllipse(centerX, centerY, radius, radius);
			Stroke();
		}

		public void DrawCircle(Brush brush, float centerX, float centerY, float radius)
		{
			CurrentBrush = brush;
			AddEllipse(centerX, centerY, radius, radius);
			Fill();
		}

		public void DrawArc(Pen pen, float x, float y, float width, float height, float startAngle, float sweepAngle)
		{
			CurrentPen = pen;
			Emit(new ArcPath(x + width / 2f, -(y + height / 2f), width / 2f, height / 2f, -startAngle, -sweepAngle));
			Stroke();
		}

		public void DrawPie(Brush brush, float x, float y, float width, float height, float startAngle, float sweepAngle)
		{
			CurrentBrush = brush;
			Emit(new PieSlicePath(x + width / 2f, -(y + height / 2f), width / 2f, height / 2f, -startAngle, -sweepAngle));
			Fill();
		}

		public void DrawImage(Image image, float x, float y, float width, float height)
		{
			SaveState();
			Transform(width, 0f, 0f, height, x, -(y + height));
			image.WriteImageData(ContentStream, Resources);
			RestoreState();
			DataChanged?.Invoke(this, new ItemEventArgs(image.GetPdfObject()));
		}

		public void DrawImage(Image image, float x, float y)
		{
			DrawImage(image, x, y, image.Width, image.Height);
		}

		public void DrawTemplate(GraphicsTemplate template, float x, float y)
		{
			SaveState();
			Translate(x, y + template.Height);
			template.SaveToStream(ContentStream, Resources);
			RestoreState();
		}

		public void DrawString(string text, Font font, Brush brush, float x, float y)
		{
			DrawString(text, font, brush, x, y, new StringFormat());
		}

		public void DrawString(string text, Font font, Brush brush, float x, float y, StringFormat format)
		{
			if (string.IsNullOrEmpty(text))
				return;
			CurrentBrush = brush;
			TextBlock2 block = new TextBlock2(text, font, format);
			WriteText(block, font, x, y);
		}

		[ComVisible(false)]
		public void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format)
		{
			if (string.IsNullOrEmpty(text))
				return;
			CurrentBrush = brush;
			TextBlock2 block = new TextBlock2(text, font, rect.Size, format);
			WriteText(block, font, rect.Left, rect.Top);
		}

		[ComVisible(false)]
		public void DrawString(string text, Font font, Brush brush, RectangleF rect)
		{
			DrawString(text, font, brush, rect, new StringFormat());
		}

		private void WriteText(TextBlock2 block, Font font, float x, float y)
		{
			string[] lines = block.Lines;
			PointF[] origins = block.GetLineOrigins();
			Emit(new TerminalSegment());
			font.WriteObject(ContentStream, Resources);
			for (int i = 0; i < lines.Length; i++)
			{
				PointF origin = i < origins.Length ? origins[i] : new PointF(0f, i * font.GetTextHeight());
				Emit(new SixValueSegment(1f, 0f, 0f, 1f, x + origin.X, -(y + origin.Y + font.Size)));
				font.Backend.RegisterText(lines[i]);
				Emit(new BlockSegment(font.Backend.CreateGlyphString(lines[i])));
			}
			Emit(new TerminalClassSegment());
		}

		private void AddRectangle(float x, float y, float width, float height)
		{
			if (width < 0f)
				throw new ArgumentOutOfRangeException("width");
			if (height < 0f)
				throw new ArgumentOutOfRangeException("height");
			Emit(new RoundSegment(x, -(y + height), width, height));
		}

		private void AddEllipse(float centerX, float centerY, float radiusX, float radiusY)
		{
			Emit(new ArcPath(centerX, -centerY, radiusX, radiusY, 0f, -360f));
		}

		private void Stroke()
		{
			Emit(default(SmoothCubicSegment));
		}

		private void Fill()
		{
			Emit(default(FlipSegment));
		}

		private void FillAndStroke()
		{
			Emit(default(BoundarySegment));
		}

		private void Emit(IStreamedObject operation)
		{
			operation.Deserialize(ContentStream);
		}
	}
}
