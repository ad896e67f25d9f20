namespace Bytescout.PDF
{
	/// <summary>
	/// RadioButton control class
	/// </summary>
	public class RadioButtonControl : AcroRadioAndCheckboxControl
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~RadioButtonControl()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
