namespace Bytescout.PDF
{
	/// <summary>
	/// ComboBox control class
	/// </summary>
	public class ComboBoxControl : ListBoxControlBase
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ComboBoxControl()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
