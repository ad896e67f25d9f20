/*
 * Creates a native state object for a Document and exposes write-only properties that each set one
 * entry on it through Module1. Each call identifies the object by the document's cpl value and
 * this object's handle. The handle is obtained once in the constructor and is later read by
 * Drawing.SetGState to apply the state to a canvas. Dispose only drops the document reference, so
 * any setter called afterwards dereferences a null document and throws.
 */
using System;
namespace Bytescout.PDF
{
	unsafe public class DrawingState: System.IDisposable
	{
		/// <summary>
		/// Stored as int but passed to native calls as uint; the unchecked casts keep the bit
		/// pattern, so a value above int.MaxValue round-trips unchanged.
		/// </summary>
		private int handle;
		private Document document;
		private bool disposed;
		public virtual void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose (bool disposeManagedResources)
		{
			if (!this.disposed)
			{
				this.document = null;
				this.disposed = true;
			}
		}

		internal int Handle
		{
			get
			{
				int result;
				
				checked
				{
					result = handle;
					return result;
				}
			}
		}

		/// <summary>
		/// Document must be non-null, because its cpl is read at once to create the native object.
		/// </summary>
		public DrawingState(Document Document)
		{
			this.disposed = false;
			this.document = Document;

			unchecked
			{
				handle = (int) Module1.cxe( document.cpl );
			}
			
		}

		/// <summary>
		/// Setters only: values live on the native side and nothing is cached here, so they cannot
		/// be read back.
		/// </summary>
		public double LineWidth
		{
			set
			{
				unchecked{Module1.civ( document.cpl, (uint)( handle ), value );}
			}
		}

		public LineCapType LineCap
		{
			set
			{
				
				unchecked
				{
					Module1.civ( document.cpl, (uint)( handle ), (int)( value ) );
				}
			}
		}

		public LineJoinType LineJoin
		{
			set
			{
				
				unchecked
				{
					Module1.ciw( document.cpl, (uint)( handle ), (int)( value ) );
				}
			}
		}

		public double MiterLimit
		{
			set
			{
				unchecked{Module1.ciw( document.cpl, (uint)( handle ), value );}
			}
		}

		public bool AlphaIsShape
		{
			set
			{
				unchecked{Module1.ciu( document.cpl, (uint)( handle ), value );}
			}
		}

		public double AlphaStroke
		{
			set
			{
				unchecked{Module1.cix( document.cpl, (uint)( handle ), value );}
			}
		}

		public double AlphaFill
		{
			set
			{
				unchecked{Module1.ciy( document.cpl, (uint)( handle ), value );}
			}
		}

		public bool TextKnockout
		{
			set
			{
				unchecked{Module1.civ( document.cpl, (uint)( handle ), value );}
			}
		}

		public bool OverprintStroke
		{
			set
			{
				unchecked{Module1.ciw( document.cpl, (uint)( handle ), value );}
			}
		}

		public bool OverprintFill
		{
			set
			{
				unchecked{Module1.cix( document.cpl, (uint)( handle ), value );}
			}
		}

		public int OverprintMode
		{
			set
			{
				unchecked{Module1.cyq( document.cpl, (uint)( handle ), value );}
			}
		}

		public double Flatness
		{
			set
			{
				unchecked{Module1.ciz( document.cpl, (uint)( handle ), value );}
			}
		}

		public ColorRenderingModeType ColorRenderingMode
		{
			set
			{
				
				unchecked
				{
					Module1.cix( document.cpl, (uint)( handle ), (int)( value ) );
				}
			}
		}

		public BlendingModeType BlendingMode
		{
			set
			{
				
				unchecked
				{
					Module1.ciy( document.cpl, (uint)( handle ), (int)( value ) );
				}
			}
		}

		public double Smoothness
		{
			set
			{
				unchecked{Module1.cja( document.cpl, (uint)( handle ), value );}
			}
		}

		public bool StrokeAdjustment
		{
			set
			{
				unchecked{Module1.ciy( document.cpl, (uint)( handle ), value );}
			}
		}

		public CosObjectBase DashPattern
		{
			set
			{
				// value must be non-null, since its cpo field is what the native call receives.
				unchecked{Module1.civ( document.cpl, (uint)( handle ), value.cpo );}
			}
		}

		public void SuppressFinalization()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
