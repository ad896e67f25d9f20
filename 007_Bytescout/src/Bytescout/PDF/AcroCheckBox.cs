namespace Bytescout.PDF
{
	/// <summary>
	/// Chechbox control class
	/// </summary>
	public class AcroCheckBox : AcroRadioAndCheckboxControl
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~AcroCheckBox()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
