using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The Go-To action
	/// </summary>
	public class ActionGoTo : Action
	{
		/// <summary>
		/// Creates the Go-To action
		/// </summary>
		/// <param name="Document">The document class</param>
		/// <param name="Destination">The destination</param>
		public unsafe ActionGoTo(Document Document, Destination Destination)
		{
			// If the native call throws, the half-built object is disposed before the exception is
			// rethrown.
			try
			{
				action = SDK.xDocument_CreateGoToAction(Document._handle, Destination.Handle);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Finalizer for the Go-To action.
		/// </summary>
		~ActionGoTo()
		{
			Dispose(false);
		}
	}
}
