/*
 * Byte flags over four bits, each bit carrying several alias names that compare equal.
 */
using System;

[Flags]
internal enum OptionFlags : byte
{
	None = 0,
	Option1 = 1,
	Option2 = 2,
	Option4 = 4,
	Option8 = 8,
	Internal = Option1,
	InternalSheets = Option1,
	INTERLV = Option1,
	External = Option2,
	ExternalWorkbook = Option2,
	AddIn = Option4,
	AddInFunctions = Option4,
	Link = Option8,
	Dde = Option8,
	OleOrDdeLink = Option8,
	/// <summary>
	/// Equals zero like None, so a bitwise test can't detect it; compare for equality.
	/// </summary>
	SelfReference = None,
	HeaderData_ = Option1,
	ArrayEntry_ = Option2,
	NameEntry_ = Option4,
}
