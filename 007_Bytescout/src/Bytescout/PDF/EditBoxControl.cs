using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// EditBox control class
	/// </summary>
	public class EditBoxControl : AcroControl
	{
		/// <summary>
		/// Sets maximum text length
		/// </summary>
		public uint MaxLength
		{
			set
			{
				unsafe
				{
					// The value is passed as a uint; this call overload is chosen by that type.
					SDK.xDocument_AcroFormSetFieldProperties(FDocument._handle, AcroIndex, value);
				}
			}
		}

		/// <summary>
		/// Sets the text alignment
		/// </summary>
		public ControlTextAlignmentType Alignment
		{
			set
			{
				unsafe
				{
					// The enum goes to native code as its int value, so LeftTop passes 0 and
					// RightBottom passes 8.
					SDK.xDocument_AcroFormSetProperties(FDocument._handle, AcroIndex, (Int32)value);
				}
			}
		}

		/// <summary>
		/// free unmanaged resources
		/// </summary>
		~EditBoxControl()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
