using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The Launch Action
	/// </summary>
	public class ActionLaunch : Action
	{
		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ActionLaunch()
		{
			// Called only by the garbage collector, hence false.
			Dispose(false);
		}
	}
}
