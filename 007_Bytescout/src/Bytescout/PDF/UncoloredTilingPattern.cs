using System;
using System.IO;

namespace Bytescout.PDF
{
	/// <summary>
	/// An uncoloured tiling pattern (PaintType 2): its cell is drawn on a canvas without colours and
	/// painted in FillColor. The pattern is written as a pattern resource with its colour space
	/// [/Pattern base], then selected with the colour's components.
	/// </summary>
	internal class UncoloredTilingPattern : ICloneable
	{
		private DeviceColor fillColor = new ColorRGB(0, 0, 0);

		private Canvas canvas;

		private TilingType tilingMode = TilingType.ConstantSpacing;

		private float[] matrix = { 1f, 0f, 0f, 1f, 0f, 0f };

		internal UncoloredTilingPattern(float width, float height)
		{
			XStep = width;
			YStep = height;
			BoundingWidth = width;
			BoundingHeight = height;
			canvas = new Canvas(width, height);
		}

		internal DeviceColor FillColor
		{
			get { return fillColor; }
			set { fillColor = value; }
		}

		internal Canvas PatternCanvas => canvas;

		internal TilingType TilingMode
		{
			get { return tilingMode; }
			set { tilingMode = value; }
		}

		/// <summary>
		/// Width of the pattern cell.
		/// </summary>
		internal float XStep { get; }

		/// <summary>
		/// Height of the pattern cell.
		/// </summary>
		internal float YStep { get; }

		/// <summary>
		/// Horizontal spacing of the cells.
		/// </summary>
		internal float BoundingWidth { get; set; }

		/// <summary>
		/// Vertical spacing of the cells.
		/// </summary>
		internal float BoundingHeight { get; set; }

		internal float[] Matrix
		{
			get { return matrix; }
			set { matrix = value; }
		}

		public object Clone()
		{
			UncoloredTilingPattern copy = MemberwiseClone() as UncoloredTilingPattern;
			copy.fillColor = fillColor.Clone() as DeviceColor;
			copy.matrix = (float[])matrix.Clone();
			MemoryStream content = new MemoryStream();
			content.Write(new byte[] { (byte)'q', 0xD }, 0, 2);
			canvas.ContentStream.WriteTo(content);
			content.Write(new byte[] { 0xD, (byte)'Q' }, 0, 2);
			copy.canvas = new Canvas(content, canvas.Resources.Clone() as AcroFormState, canvas.Width, canvas.Height);
			return copy;
		}

		/// <summary>
		/// Selects the pattern for stroking.
		/// </summary>
		internal void WriteColorSpace(MemoryStream stream, AcroFormState state)
		{
			IStreamedObject space = new SetStrokeColorSpace(state.AddResource(ScaleLevel.ColorSpace, CreateColorSpace()));
			space.Deserialize(stream);
			IStreamedObject color = new SetStrokeColorN(fillColor.ToArray(), state.AddResource(ScaleLevel.Pattern, CreatePattern()));
			color.Deserialize(stream);
		}

		/// <summary>
		/// Selects the pattern for filling.
		/// </summary>
		internal void WriteReference(MemoryStream stream, AcroFormState state)
		{
			IStreamedObject space = new SetFillColorSpace(state.AddResource(ScaleLevel.ColorSpace, CreateColorSpace()));
			space.Deserialize(stream);
			IStreamedObject color = new SetFillColorN(fillColor.ToArray(), state.AddResource(ScaleLevel.Pattern, CreatePattern()));
			color.Deserialize(stream);
		}

		/// <summary>
		/// Selects the other pattern for stroking when it differs from this one.
		/// </summary>
		internal void CompareAndWrite(UncoloredTilingPattern other, MemoryStream stream, AcroFormState state)
		{
			if (other == this)
				return;
			other.WriteColorSpace(stream, state);
		}

		private PdfArray CreateColorSpace()
		{
			PdfArray array = new PdfArray();
			array.Add(new PdfName2("Pattern"));
			array.Add(new PdfName2(fillColor.Colorspace.N == 1 ? "DeviceGray" : fillColor.Colorspace.N == 4 ? "DeviceCMYK" : "DeviceRGB"));
			return array;
		}

		private PdfStream CreatePattern()
		{
			PdfDictionary2 dictionary = new PdfDictionary2();
			dictionary.Set("Type", new PdfName2("Pattern"));
			dictionary.Set("PatternType", new PdfNumber(1));
			dictionary.Set("PaintType", new PdfNumber(2));
			dictionary.Set("TilingType", new PdfNumber((int)tilingMode));
			PdfArray box = new PdfArray();
			box.Add(new PdfNumber(0));
			box.Add(new PdfNumber(0));
			box.Add(new PdfNumber(XStep));
			box.Add(new PdfNumber(YStep));
			dictionary.Set("BBox", box);
			dictionary.Set("XStep", new PdfNumber(BoundingWidth));
			dictionary.Set("YStep", new PdfNumber(BoundingHeight));
			PdfArray matrixArray = new PdfArray();
			foreach (float value in matrix)
				matrixArray.Add(new PdfNumber(value));
			dictionary.Set("Matrix", matrixArray);
			dictionary.Set("Resources", canvas.Resources.Dictionary);
			return new PdfStream(dictionary, canvas.ContentStream);
		}
	}
}
