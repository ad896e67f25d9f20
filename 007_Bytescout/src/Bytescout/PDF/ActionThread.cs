using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The Thread action
	/// </summary>
	public class ActionThread : Action
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ActionThread()
		{
			// Finalizer path; only unmanaged state is released.
			Dispose(false);
		}
	}
}
