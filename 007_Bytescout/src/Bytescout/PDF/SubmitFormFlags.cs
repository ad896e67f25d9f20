/*
 * Single-bit submit options that combine with bitwise OR; values run from 1 (Exclude) to 256
 * (PDF).
 */
using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The Acroform submit flags
	/// </summary>
	[Flags]
	[Serializable]
	public enum SubmitFormFlags
	{
		PDF = 1 << 8,
		IncludeAnnotations = 1 << 7,
		XML = 1 << 5,
		SubmitCoordinates = 1 << 4,
		GetMethod = 1 << 3,
		ExportFormat = 1 << 2,
		IncludeNoValueFields = 1 << 1,
		Exclude = 1 << 0
	}
}
