/*
 * Wraps a native canvas pointer handed in by an internal constructor and forwards each path,
 * clipping, painting, graphics-state, image and text call to a Module1 function with that pointer
 * as first argument. A path is built with MoveTo, LineTo, CurveTo or a shape method, then ended
 * with Fill, Stroke, Clip or one of their combinations. StateStore and StateRestore bracket
 * changes to line and text settings. Static helpers build Color and RGBColor values without
 * touching any canvas.
 */
using System;
using System.Runtime.InteropServices;
namespace Bytescout.PDF
{
	unsafe public class Drawing: System.IDisposable
	{
		/// <summary>
		/// Opaque native pointer set once by the constructor; Dispose leaves it untouched, so
		/// methods keep forwarding it after Dispose.
		/// </summary>
		unsafe private void* canvas;
		/// <summary>
		/// Only holds a reference to the creating object; nothing in this class reads it, and
		/// Dispose clears it.
		/// </summary>
		private object owner;
		private bool disposed;
		public virtual void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The body runs once: a second call sees disposed set and does nothing.
		/// disposeManagedResources is not consulted, and the native canvas is not released here.
		/// </summary>
		protected virtual void Dispose (bool disposeManagedResources)
		{
			if (!this.disposed)
			{
				this.owner = null;
				this.disposed = true;
			}
		}

		/// <summary>
		/// Internal, so instances come only from library code, which supplies both the owner and
		/// the native pointer.
		/// </summary>
		unsafe internal Drawing(object owner, void* canvas)
		{
			this.disposed = false;
			this.owner = owner;
			this.canvas = canvas;
		}

		public double Width
		{
			get
			{
				double result;
				unchecked{result = Module1.cuh( canvas );}
				return result;
			}
		}

		public double Height
		{
			get
			{
				double result;
				unchecked{result = Module1.cva( canvas );}
				return result;
			}
		}

		public void Close()
		{
			unchecked{Module1.cjf( canvas, true );}
		}

		/// <summary>
		/// Identical to Close except that it passes false instead of true to Module1.cjf.
		/// </summary>
		public void CloseUnPacked()
		{
			unchecked{Module1.cjf( canvas, false );}
		}

		public static Color RGBToColor(byte R, byte G, byte B)
		{
			Color result;

			
			checked
			{
				Color color = new Color();
				color.Space = ColorSpaceType.RGB;
				// Scales each byte by 1/255 so 0..255 maps onto 0..1: R = 255 gives 1.0, R = 128
				// gives about 0.502, R = 0 gives 0. The surrounding checked block does not affect
				// this floating-point arithmetic.
				color.Color1 = R * 0.00392156862745098;
				color.Color2 = G * 0.00392156862745098;
				color.Color3 = B * 0.00392156862745098;
				result = color;
				return result;
			}
		}

		/// <summary>
		/// Stores the components as given, with no scaling or clamping, so 0.5 here matches a byte
		/// of about 127.5 in RGBToColor.
		/// </summary>
		public static Color RGBToColorUsingIntensityFactors(double R, double G, double B)
		{
			Color result;

			
			checked
			{
				Color color = new Color();
				color.Space = ColorSpaceType.RGB;
				color.Color1 = R;
				color.Color2 = G;
				color.Color3 = B;
				result = color;
				return result;
			}
		}

		/// <summary>
		/// Only Color1 is set; the other components keep their default values.
		/// </summary>
		public static Color GrayToColor(double G)
		{
			Color result;

			
			checked
			{
				Color color = new Color();
				color.Space = ColorSpaceType.Gray;
				color.Color1 = G;
				result = color;
				return result;
			}
		}

		public static Color CMYKToColor(double C, double M, double Y, double K)
		{
			Color result;

			
			checked
			{
				Color color = new Color();
				color.Space = ColorSpaceType.CMYK;
				color.Color1 = C;
				color.Color2 = M;
				color.Color3 = Y;
				color.Color4 = K;
				result = color;
				return result;
			}
		}

		/// <summary>
		/// Same 1/255 scaling as RGBToColor, but the result is an RGBColor with no Space field set.
		/// </summary>
		public static RGBColor CreateRGBColor(byte R, byte G, byte B)
		{
			RGBColor result;

			
			checked
			{
				RGBColor color = new RGBColor();
				color.R = R * 0.00392156862745098;
				color.G = G * 0.00392156862745098;
				color.B = B * 0.00392156862745098;
				result = color;
				return result;
			}
		}

		public static RGBColor CreateRGBColorFromIntensityFactors(double R, double G, double B)
		{
			RGBColor result;
			
			checked
			{
				RGBColor color =  new RGBColor();
				color.R = R;
				color.G = G;
				color.B = B;
				result = color;
				return result;
			}
		}
		public void NewPath()
		{
			unchecked{Module1.cjr( canvas );}
		}

		public void ClosePath()
		{
			unchecked{Module1.cjs( canvas );}
		}

		public void Clip()
		{
			unchecked{Module1.cjt( canvas );}
		}

		public void EoClip()
		{
			unchecked{Module1.cju( canvas );}
		}

		public void Fill()
		{
			unchecked{Module1.cjw( canvas );}
		}

		public void EoFill()
		{
			unchecked{Module1.cjv( canvas );}
		}

		public void FillAndStroke()
		{
			unchecked{Module1.cjy( canvas );}
		}

		public void EoFillAndStroke()
		{
			unchecked{Module1.cjx( canvas );}
		}

		public void Stroke()
		{
			unchecked{Module1.cjz( canvas );}
		}

		public void MoveTo(double X, double Y)
		{
			unchecked{Module1.cxo( canvas, X, Y );}
		}

		public void LineTo(double X, double Y)
		{
			unchecked{Module1.civ( canvas, X, Y );}
		}

		public void CurveTo(double X1, double Y1, double X2, double Y2, double X3, double Y3)
		{
			unchecked{Module1.ciu( canvas, X1, Y1, X2, Y2, X3, Y3 );}
		}

		public void rectangle(double X1, double Y1, double X2, double Y2)
		{
			unchecked{Module1.ciu( canvas, X1, Y1, X2, Y2 );}
		}

		public void Circle(double X, double Y, double R)
		{
			unchecked{Module1.ciu( canvas, X, Y, R );}
		}

		public void Ellipse(double X1, double Y1, double X2, double Y2)
		{
			unchecked{Module1.civ( canvas, X1, Y1, X2, Y2 );}
		}

		public void Arc(double X1, double Y1, double X2, double Y2, double BeginAngle, double EndAngle)
		{
			unchecked{Module1.civ( canvas, X1, Y1, X2, Y2, BeginAngle, EndAngle );}
		}

		/// <summary>
		/// Takes four points instead of two angles and is forwarded to a different native function
		/// than the angle form.
		/// </summary>
		public void Arc(double X1, double Y1, double X2, double Y2, double X3, double Y3, double X4, double Y4)
		{
			unchecked{Module1.czt( canvas, X1, Y1, X2, Y2, X3, Y3, X4, Y4 );}
		}

		public void Pie(double X1, double Y1, double X2, double Y2, double BeginAngle, double EndAngle)
		{
			unchecked{Module1.ciw( canvas, X1, Y1, X2, Y2, BeginAngle, EndAngle );}
		}

		/// <summary>
		/// Point-based overload, forwarded to a different native function than the angle form
		/// above.
		/// </summary>
		public void Pie(double X1, double Y1, double X2, double Y2, double X3, double Y3, double X4, double Y4)
		{
			unchecked{Module1.civ( canvas, X1, Y1, X2, Y2, X3, Y3, X4, Y4 );}
		}

		public void RectRotated(double X, double Y, double W, double H, double Angle)
		{
			unchecked{Module1.ciu( canvas, X, Y, W, H, Angle );}
		}

		public void RoundRect(double X1, double Y1, double X2, double Y2, double X3, double Y3)
		{
			unchecked{Module1.cix( canvas, X1, Y1, X2, Y2, X3, Y3 );}
		}

		public void StateStore()
		{
			unchecked{Module1.cka( canvas );}
		}

		public void StateRestore()
		{
			unchecked{Module1.ckb( canvas );}
		}

		public void NoDash()
		{
			unchecked{Module1.ckc( canvas );}
		}

		/// <summary>
		/// Makes a null-terminated ANSI copy of Dash in unmanaged memory because the native call
		/// takes a char pointer; the finally block frees that copy even when the call throws.
		/// </summary>
		unsafe public void SetDash(string Dash)
		{
			sbyte* dashText;

			dashText = (sbyte*)(void*)Marshal.StringToHGlobalAnsi(Dash);

			try
			{
				unchecked{Module1.cvs( canvas, dashText );}
			}
			finally
			{
				IntPtr pointer = new IntPtr((void*)dashText);
				Marshal.FreeHGlobal(pointer);
			}
		}

		public void SetFlatness(int Flatness)
		{
			
			checked
			{
				unchecked{Module1.ciz( canvas, Flatness );}
			}
		}

		public void SetLineWidth(double LineWidth)
		{
			unchecked{Module1.civ( canvas, LineWidth );}
		}

		public void SetLineCap(LineCapType LineCap)
		{
			
			checked
			{
				// The enum is passed as its underlying integer value.
				unchecked{Module1.cxt( canvas, (int)( LineCap ) );}
			}
		}

		public void SetLineJoin(LineJoinType LineJoin)
		{
			
			checked
			{
				unchecked{Module1.cyt( canvas, (int)( LineJoin ) );}
			}
		}

		public void SetMiterLimit(double MiterLimit)
		{
			unchecked{Module1.ciw( canvas, MiterLimit );}
		}

		/// <summary>
		/// Applies a DrawingState through its handle, converted from the stored int to uint;
		/// ExtState must be non-null or this throws.
		/// </summary>
		public void SetGState(DrawingState ExtState)
		{
			
			checked
			{
				unchecked{Module1.czd( canvas, (uint)( ExtState.Handle ) );}
			}
		}

		public void PlaceImage(uint Index, double X, double Y, double Width, double Height, double Angle)
		{
			unchecked{Module1.ciu( canvas, Index, X, Y, Width, Height, Angle );}
		}

		public void SetActiveFont(uint Index, double FontSize, bool UnderLine, bool StrikeOut)
		{
			unchecked{Module1.ciu( canvas, Index, FontSize, UnderLine, StrikeOut );}
		}

		public void SetActiveFont(uint Index, double FontSize, byte Charset, bool UnderLine, bool StrikeOut)
		{
			unchecked{Module1.ciu( canvas, Index, FontSize, Charset, UnderLine, StrikeOut );}
		}

		public void SetCharacterSpacing(double Spacing)
		{
			unchecked{Module1.ciy( canvas, Spacing );}
		}

		public void SetWordSpacing(double Spacing)
		{
			unchecked{Module1.cja( canvas, Spacing );}
		}

		public void SetHorizontalScaling(double Scaling)
		{
			unchecked{Module1.ciz( canvas, Scaling );}
		}

		public void SetTextRenderingMode(TextRenderingModeType Mode)
		{
			
			checked
			{
				unchecked{Module1.cja( canvas, (int)( Mode ) );}
			}
		}

		/// <summary>
		/// Lets a caller opt out of finalization without disposing; owner and disposed stay as they
		/// are.
		/// </summary>
		public void SuppressFinalization()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
