using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// PushButton control class
	/// </summary>
	public class PushButtonControl : AcroControl
	{
		/// <summary>
		/// Sets the bevel size
		/// </summary>
		public Double SetBevelSize
		{
			set
			{
				unsafe
				{
					// The double argument selects which native overload is called.
					SDK.xDocument_AcroFormSetProperties(FDocument._handle, AcroIndex, value);
				}
			}
		}

		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~PushButtonControl()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
