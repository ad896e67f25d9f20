using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// AcroForm controls class
	/// </summary>
	public abstract class AcroControl : IDisposable
	{
		///<summary>document class</summary>
		protected Document FDocument;

		///<summary>control's Acro index</summary>
		protected uint AcroIndex;

		/// <summary>
		/// Guards against disposing twice, so repeated Dispose calls do nothing.
		/// </summary>
		private bool _Disposed;

		///<summary>Free unmanaged resources</summary>
		public virtual void Dispose()
		{
			// Suppressing finalization afterwards stops the finalizer from running this cleanup a
			// second time.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		///<summary>Free unmanaged resources</summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposeManagedResources)
		{
			// Only the first call clears the document. After that, every member that reads
			// FDocument._handle throws a NullReferenceException.
			if (!_Disposed)
			{
				FDocument = null;
				_Disposed = true;
			}
		}

		/// <summary>Sets the control's caption</summary>
		public string Caption
		{
			// The caption goes to native code as ANSI text. Characters outside the system code
			// page are lost in the conversion.
			set
			{
				IntPtr CaptionPtr = Marshal.StringToHGlobalAnsi(value);
				try
				{
					unsafe
					{
						SDK.xDocument_AcroFormSetFieldProperties(
							FDocument._handle,
							AcroIndex,
							(sbyte*)CaptionPtr
							);
					}
				}
				finally
				{
					// Always runs, so the unmanaged copy is freed even when the native call
					// throws.
					Marshal.FreeHGlobal(CaptionPtr);
				}
			}
		}

		///<summary>Sets the control's flags</summary>
		public ControlFlags Flags
		{
			set
			{
				unsafe
				{
					// The flags are passed as their raw bit value; for example, ReadOnly |
					// Required gives 3.
					SDK.xDocument_AcroFormSetProperties(FDocument._handle, AcroIndex, (UInt32)value);
				}
			}
		}

		///<summary>Adds the action to the event</summary>
		///<param name="action">Action class</param>
		///<param name="EventType">Event type</param>
		public void AddAction(Action action, ControlEventType EventType)
		{
			unsafe
			{
				// The event enum goes to native code as its int value, so Press passes 3.
				SDK.xDocument_AcroFormSetProperties(FDocument._handle, AcroIndex, action._handle, (int)EventType);
			}
		}

		///<summary>Returns the gray color</summary>
		public static Color UseGrayColorOnly()
		{
			// Builds a gray color with Color1 set to 3499.
			Color color1 = new Color();
			color1.Space = ColorSpaceType.Gray;
			color1.Color1 = 3499;
			return color1;
		}

		///<summary>Free unmanaged resources</summary>
		~AcroControl()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
