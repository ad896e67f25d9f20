using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// Flags for PDF annotations
	/// </summary>
	[Flags]
	[Serializable]
	public enum AnnotationFlag
	{
		/// <summary>canot toggle</summary>
		ToggleNoView = 1 << 8,
		/// <summary>Listbox</summary>
		ListBox = 1 << 7,
		/// <summary>Read-Only</summary>
		ReadOnly = 1 << 6,
		/// <summary>no view</summary>
		NoView = 1 << 5,
		/// <summary>no rotate</summary>
		NoRotate = 1 << 4,
		/// <summary>no zoom</summary>
		NoZoom = 1 << 3,
		/// <summary>print flag</summary>
		Print = 1 << 2,
		/// <summary>hidden flag</summary>
		Hidden = 1 << 1,
		/// <summary>invisible flag</summary>
		Invisible = 1 << 0
	}
}
