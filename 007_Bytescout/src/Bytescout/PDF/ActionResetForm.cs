using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The Reset Action
	/// </summary>
	public class ActionResetForm : Action
	{
		/// <summary>
		/// Creates the Reset action
		/// </summary>
		/// <param name="Document">The document class</param>
		/// <param name="Exclude">The action creation mode</param>
		public unsafe ActionResetForm(Document Document, [MarshalAs(UnmanagedType.U1)]bool Exclude)
		{
			// If creation fails, the partly built action is disposed before the exception is
			// rethrown.
			try
			{
				FDocument = Document;
				// Exclude sets the creation mode and is marshalled as a one-byte bool.
				action = SDK.xDocument_CreateResetFormAction(FDocument._handle, Exclude);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ActionResetForm()
		{
			// Runs from the finalizer, so it passes false.
			Dispose(false);
		}
	}
}
