using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The GoToRemote action
	/// </summary>
	public class ActionGoToRemote : Action
	{
		/// <summary>Frees unmanaged resources</summary>
		~ActionGoToRemote()
		{
			// Finalizer path; passes false so managed state is left alone.
			Dispose(false);
		}
	}
}
