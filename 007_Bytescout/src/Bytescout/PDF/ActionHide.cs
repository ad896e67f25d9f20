using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The Hide Action
	/// </summary>
	public class ActionHide : Action
	{
		/// <summary>
		/// Creates the Hide action
		/// </summary>
		/// <param name="Document">The document class</param>
		/// <param name="AIsHide">Show/hide the annotations</param>
		public unsafe ActionHide(Document Document, [MarshalAs(UnmanagedType.U1)]bool AIsHide)
		{
			// If creation fails, the partly built action is disposed and the exception is
			// rethrown.
			try
			{
				// The document is stored before the native call that uses its handle.
				FDocument = Document;
				action = SDK.xDocument_CreateHideAction(FDocument._handle, AIsHide);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Adds a reference to an annotation to hide, by name.
		/// </summary>
		public void AddAnnotationToHide(string AnnotationName)
		{
			// The name is copied to unmanaged ANSI memory, which the finally block always frees.
			IntPtr TagPtr = Marshal.StringToHGlobalAnsi(AnnotationName);
			try
			{
				unsafe
				{
					// The length passed is the count of UTF-16 chars in the managed string, which
					// is not always the ANSI byte count.
					SDK.xAction_AddReferenceToAnnotation(
						action, (sbyte*)TagPtr, AnnotationName.Length);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(TagPtr);
			}
		}

		/// <summary>
		/// Adds an annotation to hide, by its object handle.
		/// </summary>
		public void AddAnnotationToHide(Annotation annotation)
		{
			unsafe
			{
				SDK.xAction_AddCosAnnotationTotHide(action, annotation._handle);
			}
		}

		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ActionHide()
		{
			Dispose(false);
		}
	}
}
