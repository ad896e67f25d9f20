using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// Radio and Checkbox controls class
	/// </summary>
	public abstract class AcroRadioAndCheckboxControl : AcroControl
	{
		/// <summary>
		/// The constructor is internal, so code outside this assembly cannot derive from this
		/// class.
		/// </summary>
		internal AcroRadioAndCheckboxControl()
		{ }

		/// <summary>
		/// Sets the button's style
		/// </summary>
		/// <param name="Sign">The check mark style</param>
		/// <param name="Style">The border style</param>
		public void SetCheckboxStyle(CheckBoxMarkStyleType Sign, CheckBoxStyleType Style)
		{
			unsafe
			{
				// Both enums go to native code as ints, so Check with RectangleBox passes 0x38 and
				// 0.
				SDK.xDocument_AcroFormSetProperties(FDocument._handle, AcroIndex, (Int32)Sign, (Int32)Style);
			}
		}

		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~AcroRadioAndCheckboxControl()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
