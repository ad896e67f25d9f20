using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The SubmitForm Action
	/// </summary>
	public class ActionSubmitForm : Action
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ActionSubmitForm()
		{
			// Finalizer path; only unmanaged state is released.
			Dispose(false);
		}
	}
}
