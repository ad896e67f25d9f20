using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Drawing;

namespace Bytescout.PDF
{
	/// <summary>
	/// Represents pen to draw lines and curves.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class Pen
	{
		/// <summary>
		/// Gets or sets miter limit.
		/// </summary>
		public abstract float MiterLimit {get; set;}

		/// <summary>
		/// Gets or sets dash pattern.
		/// </summary>
		public abstract DashPattern DashPattern {get; set;}

		/// <summary>
		/// Gets or sets pen width.
		/// </summary>
		public abstract float Width {get; set;}

		///<summary>
		///Gets or sets pen line cap (line end style)
		///</summary>
		public abstract LineCapStyle LineCap {get; set;}

		///<summary>
		///Gets or sets pen line join (line join style)
		///</summary>
		public abstract LineJoinStyle LineJoin {get; set;}


		///<summary>
		///Gets or sets pen opacity.
		///</summary>
		public abstract float Opacity {get; set;}

		/// <summary>
		/// Clones current pen.
		/// </summary>
		/// <returns>The copy of this pen.</returns>
		/// <remarks>Implementation of classic prototype pattern.</remarks>
		public abstract object Clone();

		internal abstract void WriteStrokeColor(MemoryStream msc, AcroFormState m);

		internal abstract void WriteChanges(Pen p, MemoryStream ms, AcroFormState m);

        internal abstract void WriteFillColor(MemoryStream ms, AcroFormState m);
    }

	/// <summary>
	/// Represents pen to draw lines and curves with solid color.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SolidPen : Pen
	{	
		private float miterLimit;
		private float penWidth;
		private Color color;
		private LineCapStyle lineCapStyle;
		private LineJoinStyle lineJoinStyle;
		private DashPattern dashPattern;
		private float opacity;

		/// <summary>
		/// Gets or sets miter limit. Default = 10.
		/// </summary>
		public override float MiterLimit
		{
			get{return miterLimit;}
			set
			{
				if(miterLimit != value)
				{
					if(value < 0 || value > 11.5f)
						throw new PDFMiterLimitException();
					miterLimit = value;
				}

			}
		}


		/// <summary>
		/// Gets or sets pen opacity (0...100).
		/// </summary>
		public override float Opacity
		{
			get
			{
				return opacity * 100;
			}
			set
			{
				if(value < 0 || value > 100)
				{
					throw new PDFOpacityException();
				}
				this.opacity = value / 100f;
			}
		}

		/// <summary>
		/// Gets or sets dash pattern. Default value is solid.
		/// </summary>
		public override DashPattern DashPattern
		{
			get{return dashPattern;}
			set
			{
				if(value == null)
					throw new System.NullReferenceException();
				dashPattern = value;
			}
		}

		/// <summary>
		/// Gets or sets pen width. Default width = 1;
		/// </summary>
		public override float Width
		{
			get{return penWidth;}
			set
			{
				if(value <=0)
					throw new System.ArgumentOutOfRangeException();
				penWidth = value;
			}
		}

		///<summary>
		///Gets or sets pen line cap (line end style)
		///</summary>
		public override LineCapStyle LineCap
		{
			get {return lineCapStyle;}
			set {lineCapStyle = value;}
		}

		///<summary>
		///Gets or sets pen line join (line join style)
		///</summary>
		public override LineJoinStyle LineJoin
		{
			get {return lineJoinStyle;}
			set {lineJoinStyle = value;}
		}

		/// <summary>
		/// Gets or sets pen color.
		/// </summary>
		public Color Color
		{
			get {return color;}
			set
			{
				if(value == null)
					throw new System.NullReferenceException();
				this.color=value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the SolidPen class with black color and width 1.
		/// </summary>
		public SolidPen()
		{
			color = new ColorRGB(0,0,0);	
			penWidth=1;
			dashPattern = new DashPattern();
			lineCapStyle = LineCapStyle.Butt;
			lineJoinStyle = LineJoinStyle.Miter;
			opacity = 1f;
			miterLimit = 10;
		}

		/// <summary>
		/// Initializes a new instance of the SolidPen class with color specified.
		/// </summary>
		/// <param name="color">Color of pen.</param>
		public SolidPen(Color color)
		{
			if(color == null)
				throw new System.ArgumentNullException();

			penWidth=1;
			this.color=color;
			dashPattern = new DashPattern();
			lineCapStyle = LineCapStyle.Butt;
			lineJoinStyle = LineJoinStyle.Miter;
			opacity=1f;
			miterLimit = 10;
		}

		/// <summary>
		/// Initializes a new instance of the SolidPen class with color and width.
		/// </summary>
		/// <param name="color">Color of pen.</param>
		/// <param name="width">Width of pen.</param>
		public SolidPen(Color color, float width)
		{
			if(color == null)
				throw new System.ArgumentNullException("color");
			if(width < 0)
				throw new System.ArgumentOutOfRangeException("width");
			penWidth=width;
			this.color=color;
			dashPattern = new DashPattern();
			lineCapStyle = LineCapStyle.Butt;
			lineJoinStyle = LineJoinStyle.Miter;
			opacity=1f;
			miterLimit = 10;
		}


		/// <summary>
		/// Clones current solid pen.
		/// </summary>
		/// <returns>The copy of this solid pen.</returns>
		/// <remarks>Implementation of classic prototype pattern.</remarks>
		public override object Clone()
		{
			SolidPen pen = MemberwiseClone() as SolidPen;
			pen.color = color.Clone() as Color;
			return pen;
		}

		internal override void WriteStrokeColor(MemoryStream ms, AcroFormState document)
		{
			if(color is ColorICC)
				color.Colorspace.Write(ms,document);
			IStreamedObject op = new ColorSpaceOperator(color);
			op.Deserialize(ms);
		}
		internal override void WriteFillColor(MemoryStream ms, AcroFormState m)
        {
			if(color is ColorICC)
				color.Colorspace.WriteReference(ms,m);
			IStreamedObject op = new ColorOperator(color);
			op.Deserialize(ms);			
        }
		internal override void WriteChanges(Pen p, MemoryStream ms,AcroFormState document)
		{
			if(!dashPattern.Equals(p.DashPattern))
			{
				IStreamedObject op = new DashOperator(p.DashPattern);
				op.Deserialize(ms);
			}
			if(!lineCapStyle.Equals(p.LineCap))
			{
				IStreamedObject op = new LineCapOperator(p.LineCap);
				op.Deserialize(ms);
			}
			if(!lineJoinStyle.Equals(p.LineJoin))
			{
				IStreamedObject op = new LineJoinOperator(p.LineJoin);
				op.Deserialize(ms);
			}
			if(!miterLimit.Equals(p.MiterLimit))
			{
				IStreamedObject op = new MiterLimitOperator(p.MiterLimit);
				op.Deserialize(ms);
			}

			if(!opacity.Equals(p.Opacity/100))
			{
				PdfDictionary2 dictp = new PdfDictionary2();
				dictp.Set("CA",new PdfNumber(p.Opacity/100));
				string s = document.AddResource
					(ScaleLevel.ExtGState,dictp);
				IStreamedObject op = new GraphicsStateOperator(s);
				op.Deserialize(ms);
			}

			if(!penWidth.Equals(p.Width))
			{
				IStreamedObject op = new LineWidthOperator(p.Width);
				op.Deserialize(ms);
			}

			//has p another color?
			if(p is SolidPen)
			{
				if(!color.Equals((p as SolidPen).Color))
				{
					if((p as SolidPen).Color is ColorICC)
						(p as SolidPen).Color.Colorspace.Write(ms,document);
					p.WriteStrokeColor(ms,document);
				}
			}
			else
				p.WriteStrokeColor(ms,document);
		}
	}

	/// <summary>
	/// Represents pen to draw lines and curves with uncolored tiling pattern.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class UncoloredTilingPen:Pen
	{	
		private UncoloredTilingPattern uncoloredTilingPattern;
		private float penWidth;
		private float miterLimit;
		private LineCapStyle lineCapStyle;
		private LineJoinStyle lineJoinStyle;
		private DashPattern dashPattern;
		private float opacity;

		#region uncolored tiling pattern properties
		/// <summary>
		/// Gets or sets color of the uncolored tiling pattern.
		/// </summary>
		public DeviceColor Color
		{
			get{return uncoloredTilingPattern.FillColor;}
			set
			{
				if(value == null)
					throw new System.NullReferenceException();
				uncoloredTilingPattern.FillColor = value;
			}
		}

		/// <summary>
		/// Gets canvas where drawing the tiling pattern.
		/// </summary>
		public Canvas Canvas
		{
			get{return uncoloredTilingPattern.PatternCanvas;}
		}

		/// <summary>
		/// Gets or sets tiling type.
		/// </summary>
		public TilingType TilingType
		{
			get{return uncoloredTilingPattern.TilingMode;}
			set{uncoloredTilingPattern.TilingMode = value;}
		}

		/// <summary>
		/// Gets tiling pattern height.
		/// </summary>
		public float PatternHeight
		{
			get {return uncoloredTilingPattern.YStep;}
		}

		/// <summary>
		/// Gets tiling pattern width.
		/// </summary>
		public float PatternWidth
		{
			get {return uncoloredTilingPattern.XStep;}
		}

		/// <summary>
		/// Gets or sets horizontal spacing of the pattern cell.
		/// </summary>
		public float XStep
		{
			get{return uncoloredTilingPattern.BoundingWidth;}
			set
			{
				if(value <=0)
					throw new System.ArgumentOutOfRangeException();
				uncoloredTilingPattern.BoundingWidth=value;
			}
		}

		/// <summary>
		/// Gets or sets vertical spacing of the pattern cell.
		/// </summary>
		public float YStep
		{
			get{return uncoloredTilingPattern.BoundingHeight;}
			set
			{
				if(value <=0)
					throw new System.ArgumentOutOfRangeException();
				uncoloredTilingPattern.BoundingHeight=value;
			}
		}
		#endregion


		/// <summary>
		/// Gets or sets pen width. Default width = 1;
		/// </summary>
		public override float Width
		{
			get{return penWidth;}
			set
			{
				if(value < 0)
					throw new System.ArgumentOutOfRangeException();
				penWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets miter limit. Default = 10.
		/// </summary>
		public override float MiterLimit
		{
			get{return miterLimit;}
			set
			{

				if(miterLimit != value)
				{
					if(value < 0 || value > 11.5f)
						throw new PDFMiterLimitException();
					miterLimit = value;
				}

			}
		}

		/// <summary>
		/// Gets or sets pen opacity (0...100).
		/// </summary>
		public override float Opacity
		{
			get
			{
				return opacity*100;
			}
			set
			{
				if(value < 0 || value > 100)
				{
					throw new PDFOpacityException();
				}
				opacity = value/100;
			}
		}

		/// <summary>
		/// Gets or sets dash pattern. Default value is solid.
		/// </summary>
		public override DashPattern DashPattern
		{
			get{return dashPattern;}
			set
			{
				if(value == null)
					throw new System.NullReferenceException();
				dashPattern = value;
			}
		}

		///<summary>
		///Gets or sets pen line cap (line end style)
		///</summary>
		public override LineCapStyle LineCap
		{
			get {return lineCapStyle;}
			set {lineCapStyle = value;}
		}

		///<summary>
		///Gets or sets pen line join (line join style)
		///</summary>
		public override LineJoinStyle LineJoin
		{
			get {return lineJoinStyle;}
			set {lineJoinStyle = value;}
		}

		internal float[] PatternMatrix
		{
			get{return uncoloredTilingPattern.Matrix;}
			set
			{
				if(value.Length != 6)
					throw new PDFException();
				uncoloredTilingPattern.Matrix = value;
			}
		}


		/// <summary>
		/// Initializes a new instance of the UncoloredTilingPen class.
		/// </summary>
		/// <param name="width">Width of tiling pattern.</param>
		/// <param name="height">Height of tiling pattern.</param>
		public UncoloredTilingPen(float width, float height)
		{
			if(width < 0)
				throw new System.ArgumentOutOfRangeException("width");
			if(height <0)
				throw new System.ArgumentOutOfRangeException("height");

			uncoloredTilingPattern = new UncoloredTilingPattern(width, height);
			penWidth=1;
			dashPattern = new DashPattern();
			lineCapStyle = LineCapStyle.Butt;
			lineJoinStyle = LineJoinStyle.Miter;
			opacity=1;
			miterLimit = 10;
		}

		/// <summary>
		/// Clones current uncolored tiling pen.
		/// </summary>
		/// <returns>The copy of this uncolored tiling pen.</returns>
		/// <remarks>Implementation of classic prototype pattern.</remarks>
		public override object Clone()
		{
			UncoloredTilingPen pen = MemberwiseClone() as UncoloredTilingPen;
			pen.uncoloredTilingPattern = uncoloredTilingPattern.Clone() as UncoloredTilingPattern;
			return pen;
		}
		internal override void WriteStrokeColor(MemoryStream ms, AcroFormState document)
		{
			uncoloredTilingPattern.WriteColorSpace(ms, document);
		}
		internal  override void WriteFillColor(MemoryStream ms, AcroFormState m) 
		{
			uncoloredTilingPattern.WriteReference(ms, m);
		}
		internal override void WriteChanges(Pen p, MemoryStream ms, AcroFormState document)
		{
			if(!dashPattern.Equals(p.DashPattern))
			{
				IStreamedObject op = new DashOperator(p.DashPattern);
				op.Deserialize(ms);
			}
			if(!lineCapStyle.Equals(p.LineCap))
			{
				IStreamedObject op = new LineCapOperator(p.LineCap);
				op.Deserialize(ms);
			}
			if(!lineJoinStyle.Equals(p.LineJoin))
			{
				IStreamedObject op = new LineJoinOperator(p.LineJoin);
				op.Deserialize(ms);
			}
			if(!miterLimit.Equals(p.MiterLimit))
			{
				IStreamedObject op = new MiterLimitOperator(p.MiterLimit);
				op.Deserialize(ms);
			}

			if(!opacity.Equals(p.Opacity/100))
			{
				PdfDictionary2 dictp = new PdfDictionary2();
				dictp.Set("CA",new PdfNumber(p.Opacity/100));
				string s = document.AddResource(ScaleLevel.ExtGState,dictp);
				IStreamedObject op = new GraphicsStateOperator(s);
				op.Deserialize(ms);
			}

			if(!penWidth.Equals(p.Width))
			{
				IStreamedObject op = new LineWidthOperator(p.Width);
				op.Deserialize(ms);
			}

			//has p another color?
			if(p is UncoloredTilingPen)
			{
				(uncoloredTilingPattern as UncoloredTilingPattern).CompareAndWrite((p as UncoloredTilingPen).uncoloredTilingPattern, ms, document);
			}
			else
				p.WriteStrokeColor(ms,document);
		}
	}
}
