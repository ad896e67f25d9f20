using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The Url Action
	/// </summary>
	public class ActionURL : Action
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ActionURL()
		{
			// Runs from the finalizer, so it passes false.
			Dispose(false);
		}
	}
}
