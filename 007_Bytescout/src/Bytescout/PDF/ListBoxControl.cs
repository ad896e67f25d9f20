namespace Bytescout.PDF
{
	/// <summary>
	/// ListBox control class
	/// </summary>
	public class ListBoxControl : ListBoxControlBase
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ListBoxControl()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
