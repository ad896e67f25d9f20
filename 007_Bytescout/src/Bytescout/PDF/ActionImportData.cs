using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The ImportData action
	/// </summary>
	public class ActionImportData : Action
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ActionImportData()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
