using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// Base class of the brushes that fill shapes and text.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class Brush : ICloneable
	{
		public abstract object Clone();

		internal abstract void WriteFillColor(MemoryStream stream, AcroFormState state);

		internal abstract void WriteChanges(Brush brush, MemoryStream stream, AcroFormState state);
	}

	/// <summary>
	/// A brush of one colour and opacity.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SolidBrush : Brush
	{
		private Color color;

		private float opacity;

		/// <summary>
		/// Gets or sets the opacity in percent (0 to 100).
		/// </summary>
		public float Opacity
		{
			get { return opacity * 100; }
			set
			{
				if (value < 0 || value > 100)
					throw new PDFOpacityException();
				opacity = value / 100;
			}
		}

		/// <summary>
		/// Gets or sets the colour of the brush.
		/// </summary>
		public Color Color
		{
			get { return color; }
			set
			{
				if (value == null)
					throw new NullReferenceException();
				color = value;
			}
		}

		/// <summary>
		/// Creates a black brush.
		/// </summary>
		public SolidBrush()
		{
			color = new ColorRGB(0, 0, 0);
			opacity = 1f;
		}

		/// <summary>
		/// Creates a brush of the given colour.
		/// </summary>
		public SolidBrush(Color color)
		{
			if (color == null)
				throw new ArgumentNullException();
			this.color = color;
			opacity = 1f;
		}

		public override object Clone()
		{
			SolidBrush copy = MemberwiseClone() as SolidBrush;
			copy.color = color.Clone() as Color;
			return copy;
		}

		internal override void WriteFillColor(MemoryStream stream, AcroFormState state)
		{
			if (color is ColorICC)
				color.Colorspace.WriteReference(stream, state);
			IStreamedObject colorOperation = new ColorOperator(color);
			colorOperation.Deserialize(stream);
			WriteOpacity(opacity, stream, state);
		}

		internal override void WriteChanges(Brush brush, MemoryStream stream, AcroFormState state)
		{
			SolidBrush other = brush as SolidBrush;
			if (other == null)
			{
				brush.WriteFillColor(stream, state);
				return;
			}
			if (!color.Equals(other.color))
			{
				if (other.color is ColorICC)
					other.color.Colorspace.WriteReference(stream, state);
				IStreamedObject colorOperation = new ColorOperator(other.color);
				colorOperation.Deserialize(stream);
			}
			if (!opacity.Equals(other.opacity))
				WriteOpacity(other.opacity, stream, state);
		}

		private static void WriteOpacity(float value, MemoryStream stream, AcroFormState state)
		{
			PdfDictionary2 graphicsState = new PdfDictionary2();
			graphicsState.Add("ca", new PdfNumber(value));
			string name = state.AddResource(ScaleLevel.ExtGState, graphicsState);
			IStreamedObject stateOperation = new GraphicsStateOperator(name);
			stateOperation.Deserialize(stream);
		}
	}
}
