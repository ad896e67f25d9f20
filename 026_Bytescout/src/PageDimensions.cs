/*
 * Maps PageSize values to fixed width-by-height sizes in points (72 per inch) as System.Drawing
 * SizeF values. A switch returns one size per listed case, and any other value gives SizeF.Empty.
 */
using Bytescout.BarCode;
using System.Drawing;

internal static class PageDimensions
{
	internal static SizeF GetPageSize(PageSize pageSize)
	{
		switch (pageSize)
		{
		case PageSize.LETTER:
			// At 72 points per inch, 612 by 792 is 8.5 by 11 inches.
			return new SizeF(612f, 792f);
		case PageSize.NOTE:
			return new SizeF(540f, 720f);
		case PageSize.LEGAL:
			return new SizeF(612f, 1008f);
		case PageSize.TABLOID:
			return new SizeF(792f, 1224f);
		case PageSize.EXECUTIVE:
			return new SizeF(522f, 756f);
		case PageSize.POSTCARD:
			return new SizeF(283f, 416f);
		// Going down the A series, each height is the previous width and each width is about half
		// the previous height: A4 is 595 by 842, and 842 / 2 = 421 is listed as 420 for A5.
		case PageSize.A0:
			return new SizeF(2384f, 3370f);
		case PageSize.A1:
			return new SizeF(1684f, 2384f);
		case PageSize.A2:
			return new SizeF(1191f, 1684f);
		case PageSize.A3:
			return new SizeF(842f, 1191f);
		case PageSize.A4:
			return new SizeF(595f, 842f);
		case PageSize.A5:
			return new SizeF(420f, 595f);
		case PageSize.A6:
			return new SizeF(297f, 420f);
		case PageSize.A7:
			return new SizeF(210f, 297f);
		case PageSize.A8:
			return new SizeF(148f, 210f);
		case PageSize.A9:
			return new SizeF(105f, 148f);
		case PageSize.A10:
			return new SizeF(73f, 105f);
		// The B series follows the same halving pattern: B4 is 708 by 1000, and B5 is 498 by 708.
		case PageSize.B0:
			return new SizeF(2834f, 4008f);
		case PageSize.B1:
			return new SizeF(2004f, 2834f);
		case PageSize.B2:
			return new SizeF(1417f, 2004f);
		case PageSize.B3:
			return new SizeF(1000f, 1417f);
		case PageSize.B4:
			return new SizeF(708f, 1000f);
		case PageSize.B5:
			return new SizeF(498f, 708f);
		case PageSize.B6:
			return new SizeF(354f, 498f);
		case PageSize.B7:
			return new SizeF(249f, 354f);
		case PageSize.B8:
			return new SizeF(175f, 249f);
		case PageSize.B9:
			return new SizeF(124f, 175f);
		case PageSize.B10:
			return new SizeF(87f, 124f);
		case PageSize.ARCH_E:
			return new SizeF(2592f, 3456f);
		case PageSize.ARCH_D:
			return new SizeF(1728f, 2592f);
		case PageSize.ARCH_C:
			return new SizeF(1296f, 1728f);
		case PageSize.ARCH_B:
			return new SizeF(864f, 1296f);
		case PageSize.ARCH_A:
			return new SizeF(648f, 864f);
		case PageSize.FLSA:
			return new SizeF(612f, 936f);
		case PageSize.FLSE:
			return new SizeF(648f, 936f);
		case PageSize.HALFLETTER:
			return new SizeF(396f, 612f);
		// This case returns the same 792 by 1224 as TABLOID.
		case PageSize._11X17:
			return new SizeF(792f, 1224f);
		// The three ID sizes are landscape, with width greater than height. ID_1 is the only case
		// with a fractional width.
		case PageSize.ID_1:
			return new SizeF(242.65f, 153f);
		case PageSize.ID_2:
			return new SizeF(297f, 210f);
		case PageSize.ID_3:
			return new SizeF(354f, 249f);
		// LEDGER is TABLOID with width and height swapped.
		case PageSize.LEDGER:
			return new SizeF(1224f, 792f);
		case PageSize.CROWN_QUARTO:
			return new SizeF(535f, 697f);
		case PageSize.LARGE_CROWN_QUARTO:
			return new SizeF(569f, 731f);
		case PageSize.DEMY_QUARTO:
			return new SizeF(620f, 782f);
		case PageSize.ROYAL_QUARTO:
			return new SizeF(671f, 884f);
		case PageSize.CROWN_OCTAVO:
			return new SizeF(348f, 527f);
		case PageSize.LARGE_CROWN_OCTAVO:
			return new SizeF(365f, 561f);
		case PageSize.DEMY_OCTAVO:
			return new SizeF(391f, 612f);
		case PageSize.ROYAL_OCTAVO:
			return new SizeF(442f, 663f);
		case PageSize.SMALL_PAPERBACK:
			return new SizeF(314f, 504f);
		case PageSize.PENGUIN_SMALL_PAPERBACK:
			return new SizeF(314f, 513f);
		case PageSize.PENGUIN_LARGE_PAPERBACK:
			// This case returns the same 365 by 561 as LARGE_CROWN_OCTAVO.
			return new SizeF(365f, 561f);
		default:
			// SizeF.Empty is 0 by 0, so an unlisted value, including an integer cast to PageSize,
			// yields a zero size instead of an exception.
			return SizeF.Empty;
		}
	}
}
