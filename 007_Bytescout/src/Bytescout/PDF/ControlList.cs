using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The Acroform control list class
	/// </summary>
	public class ControlList
	{
		/// <summary>
		/// Every member below reads this document's handle, so the document must still be alive
		/// when they run.
		/// </summary>
		private Document FDocument;

		internal ControlList(Document a)
		{
			FDocument = a;
		}

		/// <summary>
		/// Returns the controls count
		/// </summary>
		public uint Count
		{
			get
			{
				unsafe
				{
					// The count is read from native code on every access and is not cached.
					uint ret = SDK.xDocument_AcroFormGetNumFields(FDocument._handle);
					return ret;
				}
			}
		}

		/// <summary>
		/// Gets the control type by its index
		/// </summary>
		/// <param name="index">The control index</param>
		/// <returns>The control type</returns>
		public ControlType GetTypeByIndex(uint index)
		{
			unsafe
			{
				// The native int is cast straight to the enum. Values outside the enum are not
				// rejected.
				ControlType ct = (ControlType)SDK.xDocument_AcroFormGetType(FDocument._handle, index);
				return ct;
			}
		}

		/// <summary>
		/// Renames the control
		/// </summary>
		/// <param name="OldName">The control name</param>
		/// <param name="NewName">The control new name</param>
		/// <returns>Returns true on Success</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool RenameControl(string OldName, string NewName)
		{
			// Both names are copied to unmanaged memory, and both are freed in finally.
			IntPtr OldNamePtr = Marshal.StringToHGlobalAnsi(OldName);
			IntPtr NewNamePtr = Marshal.StringToHGlobalAnsi(NewName);
			// Stays false if the native call throws before assigning it.
			bool result = false;
			try
			{
				unsafe
				{
					result = SDK.xDocument_AcroFormRenameField(FDocument._handle, (sbyte*)OldNamePtr, (sbyte*)NewNamePtr);
				}
			}
			finally
			{
				// Frees both copies even when the rename throws.
				Marshal.FreeHGlobal(OldNamePtr);
				Marshal.FreeHGlobal(NewNamePtr);
			}
			return result;
		}

		/// <summary>
		/// Gets the control's index by its name
		/// </summary>
		/// <param name="index">The control name</param>
		/// <returns>The control's index</returns>
		public uint GetIndexByName(string index)
		{
			// The parameter holds the name, not an index, despite what it is called.
			IntPtr IDStrPtr = Marshal.StringToHGlobalAnsi(index);
			uint result;
			try
			{
				unsafe
				{
					// The native result is cast to uint. A negative result would turn into a large
					// value, so callers should not assume a failed lookup returns 0.
					result = (uint)SDK.xDocument_AcroFormGetFieldIndex(FDocument._handle, (sbyte*)IDStrPtr, true);
				}
			}
			finally
			{
				// Frees the unmanaged copy on every path.
				Marshal.FreeHGlobal(IDStrPtr);
			}
			return result;
		}

		/// <summary>
		/// Sets the control's value by its index
		/// </summary>
		/// <param name="index">The control's index</param>
		/// <param name="Value">The value of the control</param>
		public void SetValueByIndex(uint index, string Value)
		{
			// The value is sent as ANSI text.
			IntPtr ValuePtr = Marshal.StringToHGlobalAnsi(Value);
			try
			{
				unsafe
				{
					// The index is passed through unchecked; it should be below Count.
					SDK.xDocument_AcroFormFieldValue(FDocument._handle, index, (sbyte*)ValuePtr);
				}
			}
			finally
			{
				// Always frees the copied string.
				Marshal.FreeHGlobal(ValuePtr);
			}
		}

		/// <summary>
		/// Gets the options count for the selected control
		/// </summary>
		/// <param name="index">The control's index</param>
		/// <returns>Returns the control options count</returns>
		public uint GetOptionCountByIndex(uint index)
		{
			unsafe
			{
				// The native call receives the index without any range check here.
				uint ret = SDK.xDocument_AcroFormFieldsNumOptions(FDocument._handle, index);
				return ret;
			}
		}
	}
}
