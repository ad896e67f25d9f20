namespace Bytescout.PDF
{
	/// <summary>
	/// Sinature box control class
	/// </summary>
	public class SignatureBoxControl : AcroControl
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~SignatureBoxControl()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
