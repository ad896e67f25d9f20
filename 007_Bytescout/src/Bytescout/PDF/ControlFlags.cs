using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The AcroForm control flags
	/// </summary>
	[Flags]
	[Serializable]
	public enum ControlFlags
	{
		//Text control
		/// <summary>DoNotScroll</summary>
		DoNotScroll = 1 << 8,
		/// <summary>DoNotSpellCheck</summary>
		DoNotSpellCheck = 1 << 7,

		//ListBox
		/// <summary>MultiSelect</summary>
		MultiSelect = 1 << 6,

		//ComboBox
		/// <summary>Edit</summary>
		Edit = 1 << 5,

		/// <summary>MultiLine</summary>
		MultiLine = 1 << 3,

		/// <summary>NoExport</summary>
		NoExport = 1 << 2,
		/// <summary>ReadOnly</summary>
		ReadOnly = 1 << 1,
		/// <summary>Required</summary>
		Required = 1 << 0,
		/// <summary>Default</summary>
		Default = 0,
		/// <summary>Password</summary>
		Password = 1 << 4
	}
}
