using System;
using System.Globalization;

namespace Bytescout.PDF
{
	/// <summary>
	/// The paper format of a new page; PaperSizes (010's PageGeometry.cs) gives its size in points. The
	/// 19 formats of its switch, numbered from 1 as V3's ErrorCode placeholder enum (Value1..Value19)
	/// in the switch's order.
	/// </summary>
	public enum PaperFormat
	{
		A0 = 1,
		A1 = 2,
		A2 = 3,
		A3 = 4,
		A4 = 5,
		A5 = 6,
		A6 = 7,
		B4 = 8,
		JISB4 = 9,
		B5 = 10,
		JISB5 = 11,
		Executive = 12,
		Folio = 13,
		Statement = 14,
		Ledger = 15,
		Legal = 16,
		Letter = 17,
		Monarch = 18,
		Tabloid = 19,
	}
}

/// <summary>
/// The missing piece of 010's partial PageGeometry (PaperSizes): a length with an optional unit
/// suffix (the keys of unitFactors) in points.
/// </summary>
static partial class PaperSizes
{
	private static float ParseLength(string value)
	{
		foreach (var unit in unitFactors)
			if (unit.Key.Length > 0 && value.EndsWith(unit.Key, StringComparison.OrdinalIgnoreCase))
				return float.Parse(value.Substring(0, value.Length - unit.Key.Length).Trim(), CultureInfo.InvariantCulture) * unit.Value;
		return float.Parse(value, CultureInfo.InvariantCulture);
	}
}
