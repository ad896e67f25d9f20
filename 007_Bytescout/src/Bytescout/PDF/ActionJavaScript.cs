using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The JavaScript Action
	/// </summary>
	public class ActionJavaScript : Action
	{
		/// <summary>
		/// Creates the JavaScript action
		/// </summary>
		/// <param name="Document">The document class</param>
		/// <param name="AJavaScriptStream">The pdf stream object</param>
		public unsafe ActionJavaScript(Document Document, CosStreamObject AJavaScriptStream)
		{
			// If creation fails, the object is disposed before the exception propagates.
			try
			{
				FDocument = Document;
				// The stream's handle is passed to the native call, so the stream must not be
				// disposed before this line runs.
				action = SDK.xDocument_CreateJavaScriptAction(FDocument._handle, AJavaScriptStream._handle);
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
		~ActionJavaScript()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
