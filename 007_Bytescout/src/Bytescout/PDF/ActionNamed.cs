using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The Named Action
	/// </summary>
	public class ActionNamed : Action
	{
		/// <summary>
		/// Creates the Named action
		/// </summary>
		/// <param name="Document">The document class</param>
		/// <param name="ANamedType">The action type</param>
		public unsafe ActionNamed(Document Document, NamedActionType ANamedType)
		{
			// If the native call throws, the object is disposed before rethrowing.
			try
			{
				FDocument = Document;
				// The enum value goes to the native call as its int value, so NextPage passes 0.
				action = SDK.xDocument_CreateNamedAction(FDocument._handle, (int)ANamedType);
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
		~ActionNamed()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
