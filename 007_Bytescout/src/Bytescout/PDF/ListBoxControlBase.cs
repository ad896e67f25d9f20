using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// Base control for ListBox and ComboBox controls
	/// </summary>
	public abstract class ListBoxControlBase : AcroControl
	{
		/// <summary>
		/// The constructor is internal, so only this assembly can create subclasses.
		/// </summary>
		internal ListBoxControlBase()
		{
		}

		/// <summary>
		/// Adds the item to the control's items list
		/// </summary>
		/// <param name="Item">The item's text</param>
		public void AddItem(string Item)
		{
			// The item is copied as ANSI text into unmanaged memory, which the finally block
			// frees.
			IntPtr ItemPtr = Marshal.StringToHGlobalAnsi(Item);
			try
			{
				unsafe
				{
					// Each call adds one item; calling it again with the same text is not checked
					// here.
					SDK.xDocument_AcroFormSetProperties(FDocument._handle, AcroIndex, (sbyte*)ItemPtr);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(ItemPtr);
			}
		}

		/// <summary>
		/// Free unmanaged resources
		/// </summary>
		~ListBoxControlBase()
		{
			// Finalizer path; passes false.
			Dispose(false);
		}
	}
}
