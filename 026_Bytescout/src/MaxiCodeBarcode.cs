/*
 * Encodes text into MaxiCode codewords and draws them as offset rows of hexagonal modules around a
 * set of concentric rings. BuildBarRectangles picks the encoder from Options.MaxiCodeMode:
 * EncodeStructuredCarrierMessage for modes 2 and 3, otherwise EncodeMessage. AddErrorCorrection
 * then appends Reed-Solomon check codewords, and each six-bit codeword is mapped to hexagon
 * outlines through the CodewordModules table. The outlines are stored in modulePolygons and later
 * filled by DrawBars, so BuildBarRectangles must run before each DrawBars call. ValidateData runs
 * the same encoding and error-correction path and only reports whether it throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

internal class MaxiCodeBarcode : SymbologyBase2
{
	/// <summary>
	/// Number of codewords in the primary block; AddErrorCorrection protects them with their own 10
	/// check codewords, separate from the secondary data.
	/// </summary>
	private const int PrimaryDataCodewords = 10;
	private const int SecondaryCodewords = 124;
	private const int StandardSecondaryEccCodewords = 40;
	private const int EnhancedSecondaryEccCodewords = 56;

	/// <summary>
	/// Thirteen (row, column) positions that BuildBarRectangles always fills, whatever the data; X
	/// is the row and Y the column.
	/// </summary>
	private static Point[] OrientationModules = new Point[]
	{
		new Point(0, 28),
		new Point(0, 29),
		new Point(9, 10),
		new Point(9, 11),
		new Point(10, 11),
		new Point(15, 7),
		new Point(16, 8),
		new Point(16, 20),
		new Point(17, 20),
		new Point(22, 10),
		new Point(23, 10),
		new Point(22, 17),
		new Point(23, 17)
	};

	/// <summary>
	/// Entry i lists the six (row, column) module positions for codeword i of the error-corrected
	/// buffer, in bit order from most significant to least; BuildBarRectangles indexes it directly
	/// by codeword position, so it needs at least as many entries as AddErrorCorrection produces.
	/// </summary>
	private static Point[][] CodewordModules = new Point[][]
	{
		new Point[]
		{
			new Point(15, 19),
			new Point(17, 19),
			new Point(9, 16),
			new Point(10, 16),
			new Point(11, 17),
			new Point(11, 16)
		},
		new Point[]
		{
			new Point(22, 13),
			new Point(22, 12),
			new Point(23, 13),
			new Point(23, 12),
			new Point(21, 17),
			new Point(22, 16)
		},
		new Point[]
		{
			new Point(9, 13),
			new Point(9, 12),
			new Point(10, 13),
			new Point(10, 12),
			new Point(12, 10),
			new Point(20, 10)
		},
		new Point[]
		{
			new Point(20, 18),
			new Point(12, 19),
			new Point(12, 18),
			new Point(13, 19),
			new Point(13, 18),
			new Point(14, 19)
		},
		new Point[]
		{
			new Point(23, 15),
			new Point(23, 14),
			new Point(18, 19),
			new Point(19, 19),
			new Point(19, 18),
			new Point(20, 19)
		},
		new Point[]
		{
			new Point(15, 8),
			new Point(17, 8),
			new Point(21, 10),
			new Point(23, 11),
			new Point(22, 15),
			new Point(22, 14)
		},
		new Point[]
		{
			new Point(9, 15),
			new Point(9, 14),
			new Point(10, 15),
			new Point(10, 14),
			new Point(10, 10),
			new Point(11, 10)
		},
		new Point[]
		{
			new Point(17, 21),
			new Point(9, 19),
			new Point(9, 18),
			new Point(10, 19),
			new Point(11, 19),
			new Point(11, 18)
		},
		new Point[]
		{
			new Point(15, 6),
			new Point(16, 6),
			new Point(17, 7),
			new Point(17, 6),
			new Point(15, 21),
			new Point(15, 20)
		},
		new Point[]
		{
			new Point(12, 9),
			new Point(12, 8),
			new Point(13, 9),
			new Point(13, 8),
			new Point(14, 9),
			new Point(14, 8)
		},
		new Point[]
		{
			new Point(18, 9),
			new Point(18, 8),
			new Point(19, 9),
			new Point(19, 8),
			new Point(20, 9),
			new Point(20, 8)
		},
		new Point[]
		{
			new Point(21, 19),
			new Point(21, 18),
			new Point(22, 19),
			new Point(22, 18),
			new Point(23, 19),
			new Point(23, 18)
		},
		new Point[]
		{
			new Point(21, 9),
			new Point(21, 8),
			new Point(22, 9),
			new Point(22, 8),
			new Point(23, 9),
			new Point(23, 8)
		},
		new Point[]
		{
			new Point(9, 9),
			new Point(9, 8),
			new Point(10, 9),
			new Point(10, 8),
			new Point(11, 9),
			new Point(11, 8)
		},
		new Point[]
		{
			new Point(12, 21),
			new Point(12, 20),
			new Point(13, 21),
			new Point(13, 20),
			new Point(14, 21),
			new Point(14, 20)
		},
		new Point[]
		{
			new Point(18, 21),
			new Point(18, 20),
			new Point(19, 21),
			new Point(19, 20),
			new Point(20, 21),
			new Point(20, 20)
		},
		new Point[]
		{
			new Point(18, 7),
			new Point(18, 6),
			new Point(19, 7),
			new Point(19, 6),
			new Point(20, 7),
			new Point(20, 6)
		},
		new Point[]
		{
			new Point(12, 7),
			new Point(12, 6),
			new Point(13, 7),
			new Point(13, 6),
			new Point(14, 7),
			new Point(14, 6)
		},
		new Point[]
		{
			new Point(9, 21),
			new Point(9, 20),
			new Point(10, 21),
			new Point(10, 20),
			new Point(11, 21),
			new Point(11, 20)
		},
		new Point[]
		{
			new Point(21, 21),
			new Point(21, 20),
			new Point(22, 21),
			new Point(22, 20),
			new Point(23, 21),
			new Point(23, 20)
		},
		new Point[]
		{
			new Point(0, 1),
			new Point(0, 0),
			new Point(1, 1),
			new Point(1, 0),
			new Point(2, 1),
			new Point(2, 0)
		},
		new Point[]
		{
			new Point(0, 3),
			new Point(0, 2),
			new Point(1, 3),
			new Point(1, 2),
			new Point(2, 3),
			new Point(2, 2)
		},
		new Point[]
		{
			new Point(0, 5),
			new Point(0, 4),
			new Point(1, 5),
			new Point(1, 4),
			new Point(2, 5),
			new Point(2, 4)
		},
		new Point[]
		{
			new Point(0, 7),
			new Point(0, 6),
			new Point(1, 7),
			new Point(1, 6),
			new Point(2, 7),
			new Point(2, 6)
		},
		new Point[]
		{
			new Point(0, 9),
			new Point(0, 8),
			new Point(1, 9),
			new Point(1, 8),
			new Point(2, 9),
			new Point(2, 8)
		},
		new Point[]
		{
			new Point(0, 11),
			new Point(0, 10),
			new Point(1, 11),
			new Point(1, 10),
			new Point(2, 11),
			new Point(2, 10)
		},
		new Point[]
		{
			new Point(0, 13),
			new Point(0, 12),
			new Point(1, 13),
			new Point(1, 12),
			new Point(2, 13),
			new Point(2, 12)
		},
		new Point[]
		{
			new Point(0, 15),
			new Point(0, 14),
			new Point(1, 15),
			new Point(1, 14),
			new Point(2, 15),
			new Point(2, 14)
		},
		new Point[]
		{
			new Point(0, 17),
			new Point(0, 16),
			new Point(1, 17),
			new Point(1, 16),
			new Point(2, 17),
			new Point(2, 16)
		},
		new Point[]
		{
			new Point(0, 19),
			new Point(0, 18),
			new Point(1, 19),
			new Point(1, 18),
			new Point(2, 19),
			new Point(2, 18)
		},
		new Point[]
		{
			new Point(0, 21),
			new Point(0, 20),
			new Point(1, 21),
			new Point(1, 20),
			new Point(2, 21),
			new Point(2, 20)
		},
		new Point[]
		{
			new Point(0, 23),
			new Point(0, 22),
			new Point(1, 23),
			new Point(1, 22),
			new Point(2, 23),
			new Point(2, 22)
		},
		new Point[]
		{
			new Point(0, 25),
			new Point(0, 24),
			new Point(1, 25),
			new Point(1, 24),
			new Point(2, 25),
			new Point(2, 24)
		},
		new Point[]
		{
			new Point(0, 27),
			new Point(0, 26),
			new Point(1, 27),
			new Point(1, 26),
			new Point(2, 27),
			new Point(2, 26)
		},
		new Point[]
		{
			new Point(3, 27),
			new Point(3, 26),
			new Point(4, 27),
			new Point(4, 26),
			new Point(5, 27),
			new Point(5, 26)
		},
		new Point[]
		{
			new Point(3, 25),
			new Point(3, 24),
			new Point(4, 25),
			new Point(4, 24),
			new Point(5, 25),
			new Point(5, 24)
		},
		new Point[]
		{
			new Point(3, 23),
			new Point(3, 22),
			new Point(4, 23),
			new Point(4, 22),
			new Point(5, 23),
			new Point(5, 22)
		},
		new Point[]
		{
			new Point(3, 21),
			new Point(3, 20),
			new Point(4, 21),
			new Point(4, 20),
			new Point(5, 21),
			new Point(5, 20)
		},
		new Point[]
		{
			new Point(3, 19),
			new Point(3, 18),
			new Point(4, 19),
			new Point(4, 18),
			new Point(5, 19),
			new Point(5, 18)
		},
		new Point[]
		{
			new Point(3, 17),
			new Point(3, 16),
			new Point(4, 17),
			new Point(4, 16),
			new Point(5, 17),
			new Point(5, 16)
		},
		new Point[]
		{
			new Point(3, 15),
			new Point(3, 14),
			new Point(4, 15),
			new Point(4, 14),
			new Point(5, 15),
			new Point(5, 14)
		},
		new Point[]
		{
			new Point(3, 13),
			new Point(3, 12),
			new Point(4, 13),
			new Point(4, 12),
			new Point(5, 13),
			new Point(5, 12)
		},
		new Point[]
		{
			new Point(3, 11),
			new Point(3, 10),
			new Point(4, 11),
			new Point(4, 10),
			new Point(5, 11),
			new Point(5, 10)
		},
		new Point[]
		{
			new Point(3, 9),
			new Point(3, 8),
			new Point(4, 9),
			new Point(4, 8),
			new Point(5, 9),
			new Point(5, 8)
		},
		new Point[]
		{
			new Point(3, 7),
			new Point(3, 6),
			new Point(4, 7),
			new Point(4, 6),
			new Point(5, 7),
			new Point(5, 6)
		},
		new Point[]
		{
			new Point(3, 5),
			new Point(3, 4),
			new Point(4, 5),
			new Point(4, 4),
			new Point(5, 5),
			new Point(5, 4)
		},
		new Point[]
		{
			new Point(3, 3),
			new Point(3, 2),
			new Point(4, 3),
			new Point(4, 2),
			new Point(5, 3),
			new Point(5, 2)
		},
		new Point[]
		{
			new Point(3, 1),
			new Point(3, 0),
			new Point(4, 1),
			new Point(4, 0),
			new Point(5, 1),
			new Point(5, 0)
		},
		new Point[]
		{
			new Point(6, 1),
			new Point(6, 0),
			new Point(7, 1),
			new Point(7, 0),
			new Point(8, 1),
			new Point(8, 0)
		},
		new Point[]
		{
			new Point(6, 3),
			new Point(6, 2),
			new Point(7, 3),
			new Point(7, 2),
			new Point(8, 3),
			new Point(8, 2)
		},
		new Point[]
		{
			new Point(6, 5),
			new Point(6, 4),
			new Point(7, 5),
			new Point(7, 4),
			new Point(8, 5),
			new Point(8, 4)
		},
		new Point[]
		{
			new Point(6, 7),
			new Point(6, 6),
			new Point(7, 7),
			new Point(7, 6),
			new Point(8, 7),
			new Point(8, 6)
		},
		new Point[]
		{
			new Point(6, 9),
			new Point(6, 8),
			new Point(7, 9),
			new Point(7, 8),
			new Point(8, 9),
			new Point(8, 8)
		},
		new Point[]
		{
			new Point(6, 11),
			new Point(6, 10),
			new Point(7, 11),
			new Point(7, 10),
			new Point(8, 11),
			new Point(8, 10)
		},
		new Point[]
		{
			new Point(6, 13),
			new Point(6, 12),
			new Point(7, 13),
			new Point(7, 12),
			new Point(8, 13),
			new Point(8, 12)
		},
		new Point[]
		{
			new Point(6, 15),
			new Point(6, 14),
			new Point(7, 15),
			new Point(7, 14),
			new Point(8, 15),
			new Point(8, 14)
		},
		new Point[]
		{
			new Point(6, 17),
			new Point(6, 16),
			new Point(7, 17),
			new Point(7, 16),
			new Point(8, 17),
			new Point(8, 16)
		},
		new Point[]
		{
			new Point(6, 19),
			new Point(6, 18),
			new Point(7, 19),
			new Point(7, 18),
			new Point(8, 19),
			new Point(8, 18)
		},
		new Point[]
		{
			new Point(6, 21),
			new Point(6, 20),
			new Point(7, 21),
			new Point(7, 20),
			new Point(8, 21),
			new Point(8, 20)
		},
		new Point[]
		{
			new Point(6, 23),
			new Point(6, 22),
			new Point(7, 23),
			new Point(7, 22),
			new Point(8, 23),
			new Point(8, 22)
		},
		new Point[]
		{
			new Point(6, 25),
			new Point(6, 24),
			new Point(7, 25),
			new Point(7, 24),
			new Point(8, 25),
			new Point(8, 24)
		},
		new Point[]
		{
			new Point(6, 27),
			new Point(6, 26),
			new Point(7, 27),
			new Point(7, 26),
			new Point(8, 27),
			new Point(8, 26)
		},
		new Point[]
		{
			new Point(9, 27),
			new Point(9, 26),
			new Point(10, 27),
			new Point(10, 26),
			new Point(11, 27),
			new Point(11, 26)
		},
		new Point[]
		{
			new Point(9, 25),
			new Point(9, 24),
			new Point(10, 25),
			new Point(10, 24),
			new Point(11, 25),
			new Point(11, 24)
		},
		new Point[]
		{
			new Point(9, 23),
			new Point(9, 22),
			new Point(10, 23),
			new Point(10, 22),
			new Point(11, 23),
			new Point(11, 22)
		},
		new Point[]
		{
			new Point(9, 7),
			new Point(9, 6),
			new Point(10, 7),
			new Point(10, 6),
			new Point(11, 7),
			new Point(11, 6)
		},
		new Point[]
		{
			new Point(9, 5),
			new Point(9, 4),
			new Point(10, 5),
			new Point(10, 4),
			new Point(11, 5),
			new Point(11, 4)
		},
		new Point[]
		{
			new Point(9, 3),
			new Point(9, 2),
			new Point(10, 3),
			new Point(10, 2),
			new Point(11, 3),
			new Point(11, 2)
		},
		new Point[]
		{
			new Point(9, 1),
			new Point(9, 0),
			new Point(10, 1),
			new Point(10, 0),
			new Point(11, 1),
			new Point(11, 0)
		},
		new Point[]
		{
			new Point(12, 1),
			new Point(12, 0),
			new Point(13, 1),
			new Point(13, 0),
			new Point(14, 1),
			new Point(14, 0)
		},
		new Point[]
		{
			new Point(12, 3),
			new Point(12, 2),
			new Point(13, 3),
			new Point(13, 2),
			new Point(14, 3),
			new Point(14, 2)
		},
		new Point[]
		{
			new Point(12, 5),
			new Point(12, 4),
			new Point(13, 5),
			new Point(13, 4),
			new Point(14, 5),
			new Point(14, 4)
		},
		new Point[]
		{
			new Point(12, 23),
			new Point(12, 22),
			new Point(13, 23),
			new Point(13, 22),
			new Point(14, 23),
			new Point(14, 22)
		},
		new Point[]
		{
			new Point(12, 25),
			new Point(12, 24),
			new Point(13, 25),
			new Point(13, 24),
			new Point(14, 25),
			new Point(14, 24)
		},
		new Point[]
		{
			new Point(12, 27),
			new Point(12, 26),
			new Point(13, 27),
			new Point(13, 26),
			new Point(14, 27),
			new Point(14, 26)
		},
		new Point[]
		{
			new Point(15, 27),
			new Point(15, 26),
			new Point(16, 27),
			new Point(16, 26),
			new Point(17, 27),
			new Point(17, 26)
		},
		new Point[]
		{
			new Point(15, 25),
			new Point(15, 24),
			new Point(16, 25),
			new Point(16, 24),
			new Point(17, 25),
			new Point(17, 24)
		},
		new Point[]
		{
			new Point(15, 23),
			new Point(15, 22),
			new Point(16, 23),
			new Point(16, 22),
			new Point(17, 23),
			new Point(17, 22)
		},
		new Point[]
		{
			new Point(15, 5),
			new Point(15, 4),
			new Point(16, 5),
			new Point(16, 4),
			new Point(17, 5),
			new Point(17, 4)
		},
		new Point[]
		{
			new Point(15, 3),
			new Point(15, 2),
			new Point(16, 3),
			new Point(16, 2),
			new Point(17, 3),
			new Point(17, 2)
		},
		new Point[]
		{
			new Point(15, 1),
			new Point(15, 0),
			new Point(16, 1),
			new Point(16, 0),
			new Point(17, 1),
			new Point(17, 0)
		},
		new Point[]
		{
			new Point(18, 1),
			new Point(18, 0),
			new Point(19, 1),
			new Point(19, 0),
			new Point(20, 1),
			new Point(20, 0)
		},
		new Point[]
		{
			new Point(18, 3),
			new Point(18, 2),
			new Point(19, 3),
			new Point(19, 2),
			new Point(20, 3),
			new Point(20, 2)
		},
		new Point[]
		{
			new Point(18, 5),
			new Point(18, 4),
			new Point(19, 5),
			new Point(19, 4),
			new Point(20, 5),
			new Point(20, 4)
		},
		new Point[]
		{
			new Point(18, 23),
			new Point(18, 22),
			new Point(19, 23),
			new Point(19, 22),
			new Point(20, 23),
			new Point(20, 22)
		},
		new Point[]
		{
			new Point(18, 25),
			new Point(18, 24),
			new Point(19, 25),
			new Point(19, 24),
			new Point(20, 25),
			new Point(20, 24)
		},
		new Point[]
		{
			new Point(18, 27),
			new Point(18, 26),
			new Point(19, 27),
			new Point(19, 26),
			new Point(20, 27),
			new Point(20, 26)
		},
		new Point[]
		{
			new Point(21, 27),
			new Point(21, 26),
			new Point(22, 27),
			new Point(22, 26),
			new Point(23, 27),
			new Point(23, 26)
		},
		new Point[]
		{
			new Point(21, 25),
			new Point(21, 24),
			new Point(22, 25),
			new Point(22, 24),
			new Point(23, 25),
			new Point(23, 24)
		},
		new Point[]
		{
			new Point(21, 23),
			new Point(21, 22),
			new Point(22, 23),
			new Point(22, 22),
			new Point(23, 23),
			new Point(23, 22)
		},
		new Point[]
		{
			new Point(21, 7),
			new Point(21, 6),
			new Point(22, 7),
			new Point(22, 6),
			new Point(23, 7),
			new Point(23, 6)
		},
		new Point[]
		{
			new Point(21, 5),
			new Point(21, 4),
			new Point(22, 5),
			new Point(22, 4),
			new Point(23, 5),
			new Point(23, 4)
		},
		new Point[]
		{
			new Point(21, 3),
			new Point(21, 2),
			new Point(22, 3),
			new Point(22, 2),
			new Point(23, 3),
			new Point(23, 2)
		},
		new Point[]
		{
			new Point(21, 1),
			new Point(21, 0),
			new Point(22, 1),
			new Point(22, 0),
			new Point(23, 1),
			new Point(23, 0)
		},
		new Point[]
		{
			new Point(24, 1),
			new Point(24, 0),
			new Point(25, 1),
			new Point(25, 0),
			new Point(26, 1),
			new Point(26, 0)
		},
		new Point[]
		{
			new Point(24, 3),
			new Point(24, 2),
			new Point(25, 3),
			new Point(25, 2),
			new Point(26, 3),
			new Point(26, 2)
		},
		new Point[]
		{
			new Point(24, 5),
			new Point(24, 4),
			new Point(25, 5),
			new Point(25, 4),
			new Point(26, 5),
			new Point(26, 4)
		},
		new Point[]
		{
			new Point(24, 7),
			new Point(24, 6),
			new Point(25, 7),
			new Point(25, 6),
			new Point(26, 7),
			new Point(26, 6)
		},
		new Point[]
		{
			new Point(24, 9),
			new Point(24, 8),
			new Point(25, 9),
			new Point(25, 8),
			new Point(26, 9),
			new Point(26, 8)
		},
		new Point[]
		{
			new Point(24, 11),
			new Point(24, 10),
			new Point(25, 11),
			new Point(25, 10),
			new Point(26, 11),
			new Point(26, 10)
		},
		new Point[]
		{
			new Point(24, 13),
			new Point(24, 12),
			new Point(25, 13),
			new Point(25, 12),
			new Point(26, 13),
			new Point(26, 12)
		},
		new Point[]
		{
			new Point(24, 15),
			new Point(24, 14),
			new Point(25, 15),
			new Point(25, 14),
			new Point(26, 15),
			new Point(26, 14)
		},
		new Point[]
		{
			new Point(24, 17),
			new Point(24, 16),
			new Point(25, 17),
			new Point(25, 16),
			new Point(26, 17),
			new Point(26, 16)
		},
		new Point[]
		{
			new Point(24, 19),
			new Point(24, 18),
			new Point(25, 19),
			new Point(25, 18),
			new Point(26, 19),
			new Point(26, 18)
		},
		new Point[]
		{
			new Point(24, 21),
			new Point(24, 20),
			new Point(25, 21),
			new Point(25, 20),
			new Point(26, 21),
			new Point(26, 20)
		},
		new Point[]
		{
			new Point(24, 23),
			new Point(24, 22),
			new Point(25, 23),
			new Point(25, 22),
			new Point(26, 23),
			new Point(26, 22)
		},
		new Point[]
		{
			new Point(24, 25),
			new Point(24, 24),
			new Point(25, 25),
			new Point(25, 24),
			new Point(26, 25),
			new Point(26, 24)
		},
		new Point[]
		{
			new Point(24, 27),
			new Point(24, 26),
			new Point(25, 27),
			new Point(25, 26),
			new Point(26, 27),
			new Point(26, 26)
		},
		new Point[]
		{
			new Point(27, 27),
			new Point(27, 26),
			new Point(28, 27),
			new Point(28, 26),
			new Point(29, 27),
			new Point(29, 26)
		},
		new Point[]
		{
			new Point(27, 25),
			new Point(27, 24),
			new Point(28, 25),
			new Point(28, 24),
			new Point(29, 25),
			new Point(29, 24)
		},
		new Point[]
		{
			new Point(27, 23),
			new Point(27, 22),
			new Point(28, 23),
			new Point(28, 22),
			new Point(29, 23),
			new Point(29, 22)
		},
		new Point[]
		{
			new Point(27, 21),
			new Point(27, 20),
			new Point(28, 21),
			new Point(28, 20),
			new Point(29, 21),
			new Point(29, 20)
		},
		new Point[]
		{
			new Point(27, 19),
			new Point(27, 18),
			new Point(28, 19),
			new Point(28, 18),
			new Point(29, 19),
			new Point(29, 18)
		},
		new Point[]
		{
			new Point(27, 17),
			new Point(27, 16),
			new Point(28, 17),
			new Point(28, 16),
			new Point(29, 17),
			new Point(29, 16)
		},
		new Point[]
		{
			new Point(27, 15),
			new Point(27, 14),
			new Point(28, 15),
			new Point(28, 14),
			new Point(29, 15),
			new Point(29, 14)
		},
		new Point[]
		{
			new Point(27, 13),
			new Point(27, 12),
			new Point(28, 13),
			new Point(28, 12),
			new Point(29, 13),
			new Point(29, 12)
		},
		new Point[]
		{
			new Point(27, 11),
			new Point(27, 10),
			new Point(28, 11),
			new Point(28, 10),
			new Point(29, 11),
			new Point(29, 10)
		},
		new Point[]
		{
			new Point(27, 9),
			new Point(27, 8),
			new Point(28, 9),
			new Point(28, 8),
			new Point(29, 9),
			new Point(29, 8)
		},
		new Point[]
		{
			new Point(27, 7),
			new Point(27, 6),
			new Point(28, 7),
			new Point(28, 6),
			new Point(29, 7),
			new Point(29, 6)
		},
		new Point[]
		{
			new Point(27, 5),
			new Point(27, 4),
			new Point(28, 5),
			new Point(28, 4),
			new Point(29, 5),
			new Point(29, 4)
		},
		new Point[]
		{
			new Point(27, 3),
			new Point(27, 2),
			new Point(28, 3),
			new Point(28, 2),
			new Point(29, 3),
			new Point(29, 2)
		},
		new Point[]
		{
			new Point(27, 1),
			new Point(27, 0),
			new Point(28, 1),
			new Point(28, 0),
			new Point(29, 1),
			new Point(29, 0)
		},
		new Point[]
		{
			new Point(30, 1),
			new Point(30, 0),
			new Point(31, 1),
			new Point(31, 0),
			new Point(32, 1),
			new Point(32, 0)
		},
		new Point[]
		{
			new Point(30, 3),
			new Point(30, 2),
			new Point(31, 3),
			new Point(31, 2),
			new Point(32, 3),
			new Point(32, 2)
		},
		new Point[]
		{
			new Point(30, 5),
			new Point(30, 4),
			new Point(31, 5),
			new Point(31, 4),
			new Point(32, 5),
			new Point(32, 4)
		},
		new Point[]
		{
			new Point(30, 7),
			new Point(30, 6),
			new Point(31, 7),
			new Point(31, 6),
			new Point(32, 7),
			new Point(32, 6)
		},
		new Point[]
		{
			new Point(30, 9),
			new Point(30, 8),
			new Point(31, 9),
			new Point(31, 8),
			new Point(32, 9),
			new Point(32, 8)
		},
		new Point[]
		{
			new Point(30, 11),
			new Point(30, 10),
			new Point(31, 11),
			new Point(31, 10),
			new Point(32, 11),
			new Point(32, 10)
		},
		new Point[]
		{
			new Point(30, 13),
			new Point(30, 12),
			new Point(31, 13),
			new Point(31, 12),
			new Point(32, 13),
			new Point(32, 12)
		},
		new Point[]
		{
			new Point(30, 15),
			new Point(30, 14),
			new Point(31, 15),
			new Point(31, 14),
			new Point(32, 15),
			new Point(32, 14)
		},
		new Point[]
		{
			new Point(30, 17),
			new Point(30, 16),
			new Point(31, 17),
			new Point(31, 16),
			new Point(32, 17),
			new Point(32, 16)
		},
		new Point[]
		{
			new Point(30, 19),
			new Point(30, 18),
			new Point(31, 19),
			new Point(31, 18),
			new Point(32, 19),
			new Point(32, 18)
		},
		new Point[]
		{
			new Point(30, 21),
			new Point(30, 20),
			new Point(31, 21),
			new Point(31, 20),
			new Point(32, 21),
			new Point(32, 20)
		},
		new Point[]
		{
			new Point(30, 23),
			new Point(30, 22),
			new Point(31, 23),
			new Point(31, 22),
			new Point(32, 23),
			new Point(32, 22)
		},
		new Point[]
		{
			new Point(30, 25),
			new Point(30, 24),
			new Point(31, 25),
			new Point(31, 24),
			new Point(32, 25),
			new Point(32, 24)
		},
		new Point[]
		{
			new Point(30, 27),
			new Point(30, 26),
			new Point(31, 27),
			new Point(31, 26),
			new Point(32, 27),
			new Point(32, 26)
		},
		new Point[]
		{
			new Point(1, 28),
			new Point(2, 29),
			new Point(2, 28),
			new Point(3, 28),
			new Point(4, 29),
			new Point(4, 28)
		},
		new Point[]
		{
			new Point(5, 28),
			new Point(6, 29),
			new Point(6, 28),
			new Point(7, 28),
			new Point(8, 29),
			new Point(8, 28)
		},
		new Point[]
		{
			new Point(9, 28),
			new Point(10, 29),
			new Point(10, 28),
			new Point(11, 28),
			new Point(12, 29),
			new Point(12, 28)
		},
		new Point[]
		{
			new Point(13, 28),
			new Point(14, 29),
			new Point(14, 28),
			new Point(15, 28),
			new Point(16, 29),
			new Point(16, 28)
		},
		new Point[]
		{
			new Point(17, 28),
			new Point(18, 29),
			new Point(18, 28),
			new Point(19, 28),
			new Point(20, 29),
			new Point(20, 28)
		},
		new Point[]
		{
			new Point(21, 28),
			new Point(22, 29),
			new Point(22, 28),
			new Point(23, 28),
			new Point(24, 29),
			new Point(24, 28)
		},
		new Point[]
		{
			new Point(25, 28),
			new Point(26, 29),
			new Point(26, 28),
			new Point(27, 28),
			new Point(28, 29),
			new Point(28, 28)
		},
		new Point[]
		{
			new Point(29, 28),
			new Point(30, 29),
			new Point(30, 28),
			new Point(31, 28),
			new Point(32, 29),
			new Point(32, 28)
		}
	};

	/// <summary>
	/// Character tables searched by GetSymbolCharacter; a character's index in its table becomes
	/// its codeword value in that set.
	/// </summary>
	private static char[] CharsSetA = new char[]
	{
	};

	private static char[] CharsSetB = new char[0];

	private static char[] CharsSetC = new char[0];

	private static char[] CharsSetD = new char[0];

	private static char[] CharsSetE = new char[0];

	/// <summary>
	/// Emitted by EncodeMessage before the five codewords that pack a run of nine digits.
	/// </summary>
	private static byte NumericShiftCodeword = 31;

	/// <summary>
	/// Used when the encoder is in set B and the current and following character belong to set A;
	/// two set-A codewords follow.
	/// </summary>
	private static byte TwoShiftACodeword = 56;

	/// <summary>
	/// Used like TwoShiftACodeword but for three consecutive set-A characters.
	/// </summary>
	private static byte ThreeShiftACodeword = 57;

	/// <summary>
	/// Switches the current set to A from any set other than B; the encoder stays in A afterwards.
	/// </summary>
	private static byte LatchACodeword = 58;

	/// <summary>
	/// Shifts a single following character between sets A and B without changing the current set.
	/// </summary>
	private static byte ShiftABCodeword = 59;

	/// <summary>
	/// Latches between sets A and B, changing the set used for all following characters.
	/// </summary>
	private static byte LatchABCodeword = 63;

	/// <summary>
	/// Emitted once to shift one set-C character, or twice in a row to make set C the current set.
	/// </summary>
	private static byte ShiftCCodeword = 60;

	private static byte ShiftDCodeword = 61;

	private static byte ShiftECodeword = 62;

	/// <summary>
	/// Appended by EncodeMessage until the codeword list reaches the capacity of the chosen mode.
	/// </summary>
	private static byte PadCodeword = 33;

	/// <summary>
	/// Point arrays, one hexagon each, built by BuildBarRectangles and consumed by DrawBars.
	/// </summary>
	private ArrayList modulePolygons;

	/// <summary>
	/// Both resolutions and both symbol dimensions start at 300 and are recomputed on every
	/// BuildBarRectangles call; DrawEllipseRing sizes the rings from symbolWidth and symbolHeight.
	/// </summary>
	private int resolutionX = 300;

	private int symbolWidth = 300;

	private int resolutionY = 300;

	private int symbolHeight = 300;

	public MaxiCodeBarcode() : base(TrueSymbologyType.MaxiCode)
	{
	}
	public MaxiCodeBarcode(BarcodeSymbology symbology) : base(symbology, TrueSymbologyType.MaxiCode)
	{
	}

	/// <summary>
	/// Returns true for null or empty text; otherwise it encodes and adds error correction, and any
	/// exception on that path turns into false.
	/// </summary>
	public override bool ValidateData(string text, bool verify)
	{
		if (string.IsNullOrEmpty(text))
		{
			return true;
		}
		try
		{
			byte[] codewords = null;
			// Modes outside 2 to 6 leave codewords null, so AddErrorCorrection throws on it and
			// the method returns false.
			switch (Options.MaxiCodeMode)
			{
			case 2:
			case 3:
				codewords = EncodeStructuredCarrierMessage(text);
				break;
			case 4:
			case 5:
			case 6:
				codewords = EncodeMessage(text);
				break;
			}
			// Run only so that a wrong codeword count raises an exception; the returned buffer is
			// discarded.
			AddErrorCorrection(codewords);
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return ResourceStrings.akef("", 60145);
	}

	/// <summary>
	/// Returns the encoded data only when text alignment is requested, and an empty string
	/// otherwise.
	/// </summary>
	public override string GetEncodedText(bool fNeedTextAlign)
	{
		if (fNeedTextAlign)
		{
			return EncodedData;
		}
		return "";
	}

	/// <summary>
	/// Returns an empty pattern for every character; modules are built in BuildBarRectangles
	/// instead.
	/// </summary>
	protected override string GetCharPattern(char c)
	{
		return "";
	}

	/// <summary>
	/// Linear scan returning the index of the first match, or -1 when the character is absent; the
	/// index is an sbyte so it fits the SymbolCharacter constructor without conversion.
	/// </summary>
	private sbyte FindCharIndex(char c, char[] aArray)
	{
		for (sbyte b = 0; b < aArray.Length; b += 1)
		{
			if (c == aArray[b])
			{
				return b;
			}
		}
		return -1;
	}

	/// <summary>
	/// Looks a character up across the five sets and returns its codeword with the set it was found
	/// in.
	/// </summary>
	private SymbolCharacter GetSymbolCharacter(char a, CharacterSet codingSet)
	{
		// A NUL character maps straight to codeword 0 in set E, before any table lookup.
		if (a == '\0')
		{
			return new SymbolCharacter(0, CharacterSet.SetE);
		}
		sbyte b;
		// When set B is current, B is searched before A, so a character in both sets needs no
		// shift; otherwise A is searched first.
		if (codingSet == CharacterSet.SetB)
		{
			b = FindCharIndex(a, CharsSetB);
			if (b > -1)
			{
				return new SymbolCharacter(b, CharacterSet.SetB);
			}
			b = FindCharIndex(a, CharsSetA);
			if (b > -1)
			{
				return new SymbolCharacter(b, CharacterSet.SetA);
			}
		}
		else
		{
			b = FindCharIndex(a, CharsSetA);
			if (b > -1)
			{
				return new SymbolCharacter(b, CharacterSet.SetA);
			}
			b = FindCharIndex(a, CharsSetB);
			if (b > -1)
			{
				return new SymbolCharacter(b, CharacterSet.SetB);
			}
		}
		// Sets C, D and E are searched in that fixed order after A and B.
		b = FindCharIndex(a, CharsSetC);
		if (b > -1)
		{
			return new SymbolCharacter(b, CharacterSet.SetC);
		}
		b = FindCharIndex(a, CharsSetD);
		if (b > -1)
		{
			return new SymbolCharacter(b, CharacterSet.SetD);
		}
		b = FindCharIndex(a, CharsSetE);
		if (b > -1)
		{
			return new SymbolCharacter(b, CharacterSet.SetE);
		}
		// Not found yields value -1 tagged as set A; the SymbolCharacter constructor casts it to a
		// byte, which in the default unchecked context gives 255.
		return new SymbolCharacter(-1, CharacterSet.SetA);
	}

	/// <summary>
	/// Converts text into data codewords, compressing nine-digit runs and inserting shift or latch
	/// codewords between character sets, then pads to the mode's capacity: 78 for mode 5, 84 for
	/// modes 2 and 3, and 94 otherwise.
	/// </summary>
	private byte[] EncodeMessage(string text)
	{
		// Text is turned into bytes with the configured encoding and read back as ASCII, so any
		// byte above 127 comes back as '?' under the default ASCII decoder.
		byte[] bytes = Options.Encoding.GetBytes(text);
		string message = Encoding.ASCII.GetString(bytes, 0, bytes.Length);
		ByteCollection codewords = new ByteCollection();
		// Modes 2 and 3 carry their mode in the primary block built by
		// EncodeStructuredCarrierMessage, so only the other modes start with a mode codeword.
		if (Options.MaxiCodeMode != 2 && Options.MaxiCodeMode != 3)
		{
			codewords.Add(Options.MaxiCodeMode);
		}
		// Set A is the starting set, and the four lookahead slots begin as codeword 0 in that set.
		CharacterSet currentSet = CharacterSet.SetA;
		SymbolCharacter current = new SymbolCharacter(0, currentSet);
		SymbolCharacter next = new SymbolCharacter(0, currentSet);
		SymbolCharacter second = new SymbolCharacter(0, currentSet);
		SymbolCharacter third = new SymbolCharacter(0, currentSet);
		// The index may jump ahead inside the loop when several characters are consumed together,
		// as with digit runs and multi-character shifts.
		for (int i = 0; i < message.Length; i++)
		{
			// Requires at least ten characters from i onward, so a run of nine digits is packed
			// only when at least one more character follows it.
			if (char.IsDigit(message[i]) && i + 9 < message.Length)
			{
				bool nineDigits = true;
				for (int j = 1; j < 9; j++)
				{
					if (!char.IsDigit(message[i + j]))
					{
						nineDigits = false;
						break;
					}
				}
				if (nineDigits)
				{
					// Nine digits parse to at most 999999999, which is below 2^30, so the binary
					// string never exceeds 30 characters; for example 123456789 is left-padded to
					// 30 characters and split into five 6-bit codewords.
					string digitBits = Convert.ToString(int.Parse(message.Substring(i, 9)), 2);
					while (digitBits.Length < 30)
					{
						digitBits = digitBits.Insert(0, ResourceStrings.akef("", 62544));
					}
					codewords.Add(NumericShiftCodeword);
					for (int j = 0; j < 30; j += 6)
					{
						codewords.Add(Convert.ToByte(digitBits.Substring(j, 6), 2));
					}
					// Together with the loop's own increment this skips all nine packed digits.
					i += 8;
					continue;
				}
			}
			// Lookahead slots are refreshed only while they are in range; near the end they keep
			// earlier values, which is why the branches below also check i + 1, i + 2 or i + 3
			// against the length.
			current = GetSymbolCharacter(message[i], currentSet);
			if (i + 1 < message.Length)
			{
				next = GetSymbolCharacter(message[i + 1], currentSet);
				if (i + 2 < message.Length)
				{
					second = GetSymbolCharacter(message[i + 2], currentSet);
					if (i + 3 < message.Length)
					{
						third = GetSymbolCharacter(message[i + 3], currentSet);
					}
				}
			}
			// A character already in the current set is written as its bare codeword.
			if (currentSet == current.CharacterSet)
			{
				codewords.Add(current.Codeword);
			}
			else
			{
				switch (current.CharacterSet)
				{
				case CharacterSet.SetA:
					if (currentSet == CharacterSet.SetB)
					{
						// From set B a latch is chosen only for four set-A characters in a row;
						// shorter runs use the three-shift, two-shift or single shift, and the
						// index skips the extra characters they consume.
						if (next.CharacterSet == CharacterSet.SetA && second.CharacterSet == CharacterSet.SetA && third.CharacterSet == CharacterSet.SetA && i + 3 < message.Length)
						{
							codewords.Add(LatchABCodeword);
							codewords.Add(current.Codeword);
							currentSet = CharacterSet.SetA;
						}
						else if (next.CharacterSet == CharacterSet.SetA && second.CharacterSet == CharacterSet.SetA && i + 2 < message.Length)
						{
							codewords.Add(ThreeShiftACodeword);
							codewords.Add(current.Codeword);
							codewords.Add(next.Codeword);
							codewords.Add(second.Codeword);
							i += 2;
						}
						else if (next.CharacterSet == CharacterSet.SetA && i + 1 < message.Length)
						{
							codewords.Add(TwoShiftACodeword);
							codewords.Add(current.Codeword);
							codewords.Add(next.Codeword);
							i++;
						}
						else
						{
							codewords.Add(ShiftABCodeword);
							codewords.Add(current.Codeword);
						}
					}
					else
					{
						codewords.Add(LatchACodeword);
						codewords.Add(current.Codeword);
						currentSet = CharacterSet.SetA;
					}
					break;
				// From set A a latch is used when the next character is also in set B; a lone
				// set-B character gets a single shift. From any other set, a latch is always used.
				case CharacterSet.SetB:
					if (currentSet == CharacterSet.SetA)
					{
						if (next.CharacterSet == CharacterSet.SetB && i + 1 < message.Length)
						{
							codewords.Add(LatchABCodeword);
							codewords.Add(current.Codeword);
							currentSet = CharacterSet.SetB;
						}
						else
						{
							codewords.Add(ShiftABCodeword);
							codewords.Add(current.Codeword);
						}
					}
					else
					{
						codewords.Add(LatchABCodeword);
						codewords.Add(current.Codeword);
						currentSet = CharacterSet.SetB;
					}
					break;
				// Sets C, D and E follow one rule: two set-C characters in a row produce a doubled
				// shift codeword and make C current, while a single one gets one shift; D and E
				// repeat this with their own shift codewords.
				case CharacterSet.SetC:
					if (next.CharacterSet == CharacterSet.SetC && i + 1 < message.Length)
					{
						codewords.Add(ShiftCCodeword);
						codewords.Add(ShiftCCodeword);
						codewords.Add(current.Codeword);
						currentSet = CharacterSet.SetC;
					}
					else
					{
						codewords.Add(ShiftCCodeword);
						codewords.Add(current.Codeword);
					}
					break;
				case CharacterSet.SetD:
					if (next.CharacterSet == CharacterSet.SetD && i + 1 < message.Length)
					{
						codewords.Add(ShiftDCodeword);
						codewords.Add(ShiftDCodeword);
						codewords.Add(current.Codeword);
						currentSet = CharacterSet.SetD;
					}
					else
					{
						codewords.Add(ShiftDCodeword);
						codewords.Add(current.Codeword);
					}
					break;
				case CharacterSet.SetE:
					if (next.CharacterSet == CharacterSet.SetE && i + 1 < message.Length)
					{
						codewords.Add(ShiftECodeword);
						codewords.Add(ShiftECodeword);
						codewords.Add(current.Codeword);
						currentSet = CharacterSet.SetE;
					}
					else
					{
						codewords.Add(ShiftECodeword);
						codewords.Add(current.Codeword);
					}
					break;
				}
			}
		}
		// Too many codewords throws; fewer are padded, so AddErrorCorrection always receives the
		// exact count it checks for.
		if (Options.MaxiCodeMode == 5)
		{
			if (codewords.Count > 78)
			{
				throw new BarcodeException(ResourceStrings.akef("", 59971));
			}
			while (codewords.Count < 78)
			{
				codewords.Add(PadCodeword);
			}
		}
		else if (Options.MaxiCodeMode == 2 || Options.MaxiCodeMode == 3)
		{
			if (codewords.Count > 84)
			{
				throw new BarcodeException(ResourceStrings.akef("", 59971));
			}
			while (codewords.Count < 84)
			{
				codewords.Add(PadCodeword);
			}
		}
		else
		{
			if (codewords.Count > 94)
			{
				throw new BarcodeException(ResourceStrings.akef("", 59971));
			}
			while (codewords.Count < 94)
			{
				codewords.Add(PadCodeword);
			}
		}
		return codewords.ToByteArray();
	}

	/// <summary>
	/// Splits the text at group-separator characters into postal code, country code and service
	/// class, packs them into the 10 primary codewords, and appends EncodeMessage's 84 codewords
	/// from the remaining text, giving 94 in total.
	/// </summary>
	private byte[] EncodeStructuredCarrierMessage(string text)
	{
		byte[] result;
		try
		{
			StringBuilder stringBuilder = new StringBuilder();
			string header = ResourceStrings.akef("", 58572);
			bool hasHeader = false;
			int position = 0;
			// Text shorter than seven characters makes Substring throw, which the catch below
			// turns into a BarcodeException; a matching header moves the parse start past the
			// first nine characters.
			if (header == text.Substring(0, 7))
			{
				hasHeader = true;
				position = 9;
			}
			// A missing separator gives -1 and makes the following Substring throw, which also
			// ends in the catch below.
			int separator = text.IndexOf('\u001D', position);
			string postalCode = text.Substring(position, separator - position);
			position = separator + 1;
			separator = text.IndexOf('\u001D', position);
			// Country and service values must fit in 10 bits, so anything above 1023 throws;
			// shorter bit strings are left-padded to exactly 10 characters.
			string countryBits = Convert.ToString(int.Parse(text.Substring(position, separator - position)), 2);
			if (countryBits.Length > 10)
			{
				throw new BarcodeException(ResourceStrings.akef("", 57971));
			}
			while (countryBits.Length < 10)
			{
				countryBits = countryBits.Insert(0, ResourceStrings.akef("", 58266));
			}
			position = separator + 1;
			separator = text.IndexOf('\u001D', position);
			string serviceBits = Convert.ToString(int.Parse(text.Substring(position, separator - position)), 2);
			if (serviceBits.Length > 10)
			{
				throw new BarcodeException(ResourceStrings.akef("", 57971));
			}
			while (serviceBits.Length < 10)
			{
				serviceBits = serviceBits.Insert(0, ResourceStrings.akef("", 58266));
			}
			// With a header the mode is chosen from the postal code: 2 when it is all digits and 3
			// otherwise; without one, mode 2 rejects a non-digit postal code.
			if (hasHeader)
			{
				Options.maxiCodeMode = 2;
				for (int i = 0; i < postalCode.Length; i++)
				{
					if (!char.IsDigit(postalCode[i]))
					{
						Options.maxiCodeMode = 3;
						break;
					}
				}
			}
			else if (Options.MaxiCodeMode == 2)
			{
				for (int j = 0; j < postalCode.Length; j++)
				{
					if (!char.IsDigit(postalCode[j]))
					{
						throw new BarcodeException(ResourceStrings.akef("", 57971));
					}
				}
			}
			// Mode 2 packs the numeric postal code into 30 bits and its length into 6 bits;
			// Insert(0, ...) puts the two lowest postal bits in front of the prefix already
			// appended, and later groups take 6-bit slices working toward the most significant
			// bits.
			if (Options.MaxiCodeMode == 2)
			{
				stringBuilder.Append(ResourceStrings.akef("", 61167));
				string lengthBits = Convert.ToString(postalCode.Length, 2);
				while (lengthBits.Length < 6)
				{
					lengthBits = lengthBits.Insert(0, ResourceStrings.akef("", 58266));
				}
				string postalBits = Convert.ToString(int.Parse(postalCode), 2);
				while (postalBits.Length < 30)
				{
					postalBits = postalBits.Insert(0, ResourceStrings.akef("", 58266));
				}
				stringBuilder.Insert(0, postalBits.Substring(28, 2));
				stringBuilder.Append(postalBits.Substring(22, 6));
				stringBuilder.Append(postalBits.Substring(16, 6));
				stringBuilder.Append(postalBits.Substring(10, 6));
				stringBuilder.Append(postalBits.Substring(4, 6));
				stringBuilder.Append(lengthBits.Substring(4, 2));
				stringBuilder.Append(postalBits.Substring(0, 4));
				stringBuilder.Append(countryBits.Substring(8, 2));
				stringBuilder.Append(lengthBits.Substring(0, 4));
			}
			else
			{
				// Mode 3 cuts or left-pads the postal code to exactly six characters and packs
				// each character into six bits, giving 36 postal bits that are spread across the
				// groups like the mode 2 bits.
				stringBuilder.Append(ResourceStrings.akef("", 58990));
				if (postalCode.Length > 6)
				{
					postalCode = postalCode.Substring(0, 6);
				}
				while (postalCode.Length < 6)
				{
					postalCode = postalCode.Insert(0, ResourceStrings.akef("", 58266));
				}
				string postalBits = string.Empty;
				for (int k = 0; k < postalCode.Length; k++)
				{
					SymbolCharacter symbol = new SymbolCharacter(postalCode[k], CharacterSet.SetA);
					if (symbol.CharacterSet == CharacterSet.SetA)
					{
						string symbolBits = Convert.ToString(symbol.Codeword, 2);
						while (symbolBits.Length < 6)
						{
							symbolBits = symbolBits.Insert(0, ResourceStrings.akef("", 58266));
						}
						postalBits += symbolBits;
					}
				}
				// Insert(0, ...) again puts the last two postal bits ahead of the prefix appended
				// above.
				stringBuilder.Insert(0, postalBits.Substring(34, 2));
				stringBuilder.Append(postalBits.Substring(28, 6));
				stringBuilder.Append(postalBits.Substring(22, 6));
				stringBuilder.Append(postalBits.Substring(16, 6));
				stringBuilder.Append(postalBits.Substring(10, 6));
				stringBuilder.Append(postalBits.Substring(4, 6));
				stringBuilder.Append(countryBits.Substring(8, 2));
				stringBuilder.Append(postalBits.Substring(0, 4));
			}
			// Both modes end with the remaining country and service bits, split across group
			// boundaries as shown.
			stringBuilder.Append(countryBits.Substring(2, 6));
			stringBuilder.Append(serviceBits.Substring(6, 4));
			stringBuilder.Append(countryBits.Substring(0, 2));
			stringBuilder.Append(serviceBits.Substring(0, 6));
			string primaryBits = stringBuilder.ToString();
			// Each primary codeword takes the next six characters of the bit string, so at least
			// 60 characters are consumed in total.
			byte[] primaryCodewords = new byte[PrimaryDataCodewords];
			for (int l = 0; l < primaryCodewords.Length; l++)
			{
				primaryCodewords[l] = Convert.ToByte(primaryBits.Substring(l * 6, 6), 2);
			}
			string remainder;
			// With a header, its nine characters go back in front of the text after the service
			// field, so they are encoded in the secondary data.
			if (hasHeader)
			{
				remainder = text.Substring(0, 9) + text.Substring(separator + 1);
			}
			else
			{
				remainder = text.Substring(separator + 1);
			}
			// In modes 2 and 3 EncodeMessage adds no mode codeword and pads to 84, which with the
			// 10 primary codewords gives the 94 AddErrorCorrection requires.
			byte[] bytes = EncodeMessage(remainder);
			ByteCollection codewords = new ByteCollection();
			codewords.AddRange(primaryCodewords);
			codewords.AddRange(bytes);
			result = codewords.ToByteArray();
		}
		catch (Exception)
		{
			// Every failure on this path, whether a parse error, a missing separator or an
			// out-of-range field, comes out as this one exception.
			throw new BarcodeException(ResourceStrings.akef("", 62483));
		}
		return result;
	}

	/// <summary>
	/// Produces the final codeword sequence: 10 primary data codewords, 10 primary check codewords,
	/// the secondary data, and then interleaved check codewords for the even-indexed and
	/// odd-indexed secondary codewords. For 94 input codewords that is 10 + 10 + 84 + 2 × 20 = 144;
	/// for mode 5's 78 it is 10 + 10 + 68 + 2 × 28 = 144.
	/// </summary>
	private byte[] AddErrorCorrection(byte[] codewordOutputBuffer)
	{
		// A null buffer fails here on Length, which ValidateData relies on to reject unsupported
		// modes.
		if (Options.MaxiCodeMode == 5)
		{
			if (codewordOutputBuffer.Length != 78)
			{
				throw new BarcodeException(ResourceStrings.akef("", 63152));
			}
		}
		else if (codewordOutputBuffer.Length != 94)
		{
			throw new BarcodeException(ResourceStrings.akef("", 63152));
		}
		// The primary block is copied both to the output and to a separate array used to compute
		// its check codewords.
		ByteCollection codewords = new ByteCollection();
		byte[] primaryData = new byte[PrimaryDataCodewords];
		for (int i = 0; i < PrimaryDataCodewords; i++)
		{
			codewords.Add(codewordOutputBuffer[i]);
			primaryData[i] = codewordOutputBuffer[i];
		}
		// One encoder instance computes the primary check codewords and both secondary sets.
		ReedSolomonEncoder encoder = new ReedSolomonEncoder(67);
		int[] primaryEcc = encoder.ComputeRemainder(primaryData, 10);
		// Remainders are appended from the last element to the first.
		for (int j = primaryEcc.Length - 1; j >= 0; j--)
		{
			codewords.Add((byte)primaryEcc[j]);
		}
		// Secondary codewords go to the output unchanged and are also split by their index in the
		// whole buffer: index 10 goes to the even list and 11 to the odd list, and so on.
		ByteCollection oddCodewords = new ByteCollection();
		ByteCollection evenCodewords = new ByteCollection();
		for (int k = PrimaryDataCodewords; k < codewordOutputBuffer.Length; k++)
		{
			codewords.Add(codewordOutputBuffer[k]);
			if (k % 2 == 0)
			{
				evenCodewords.Add(codewordOutputBuffer[k]);
			}
			else
			{
				oddCodewords.Add(codewordOutputBuffer[k]);
			}
		}
		// Mode 5 gets 28 check codewords per half, and every other mode gets 20.
		int secondaryEccCount;
		if (Options.MaxiCodeMode == 5)
		{
			secondaryEccCount = 28;
		}
		else
		{
			secondaryEccCount = 20;
		}
		int[] oddEcc = encoder.ComputeRemainder(oddCodewords.ToByteArray(), secondaryEccCount);
		int[] evenEcc = encoder.ComputeRemainder(evenCodewords.ToByteArray(), secondaryEccCount);
		// Both halves share one loop length, and for each pair the even-half codeword is placed
		// before the odd-half one.
		for (int l = oddEcc.Length - 1; l >= 0; l--)
		{
			codewords.Add((byte)evenEcc[l]);
			codewords.Add((byte)oddEcc[l]);
		}
		return codewords.ToByteArray();
	}

	/// <summary>
	/// Encodes EncodedData, works out module and row sizes from a custom width or the device DPI,
	/// and stores one hexagon per set bit plus the fixed orientation modules in modulePolygons;
	/// returns the symbol size.
	/// </summary>
	protected override Size BuildBarRectangles(Graphics g, Font font)
	{
		if (Options.MaxiCodeMode > 6)
		{
			throw new BarcodeException(ResourceStrings.akef("", 60230));
		}
		// Any mode up to 6 other than 2 or 3 goes through EncodeMessage; AddErrorCorrection then
		// rejects any count other than 78 or 94.
		byte[] codewordOutputBuffer;
		if (Options.MaxiCodeMode == 2 || Options.MaxiCodeMode == 3)
		{
			codewordOutputBuffer = EncodeStructuredCarrierMessage(EncodedData);
		}
		else
		{
			codewordOutputBuffer = EncodeMessage(EncodedData);
		}
		byte[] codewordBuffer = AddErrorCorrection(codewordOutputBuffer);
		// With a custom width, NarrowBarWidth sets the resolution; otherwise the DPI sets
		// NarrowBarWidth. For example, at 300 DPI NarrowBarWidth = round(300 / 29) = 10 and
		// symbolWidth = 290.
		if (Options.MaxiCodeEnableCustomWidth)
		{
			resolutionX = NarrowBarWidth * 29;
			resolutionY = resolutionX;
		}
		else
		{
			resolutionX = (int)Math.Round((double)g.DpiX);
			resolutionY = (int)Math.Round((double)g.DpiY);
			NarrowBarWidth = (int)Math.Round(resolutionX / 29.0);
		}
		int moduleWidth = NarrowBarWidth;
		symbolWidth = moduleWidth * 29;
		// At 300 DPI vertically: moduleHeight = round(11.945) = 12 and roundedRowPitch =
		// round(8.959) = 9.
		int moduleHeight = (int)Math.Round(resolutionY * 0.039817259944112122);
		int roundedRowPitch = (int)Math.Round(resolutionY * 0.029862944958084092);
		double rowPitch;
		// Below 150 DPI the unrounded pitch is kept; otherwise the integer pitch is used.
		if (resolutionY < 150)
		{
			rowPitch = resolutionY * 0.029862944958084092;
		}
		else
		{
			rowPitch = roundedRowPitch;
		}
		// With a pitch of 9, symbolHeight = round(299.9999997) = 300, and rowPitch is recomputed
		// from that rounded height so that rows fit it exactly.
		symbolHeight = (int)Math.Round(rowPitch * 33.3333333);
		rowPitch = symbolHeight / 33.3333333;
		modulePolygons = new ArrayList();
		// Codeword i is drawn at CodewordModules[i], so the 144 codewords from AddErrorCorrection
		// use entries 0 to 143.
		for (int i = 0; i < codewordBuffer.Length; i++)
		{
			// Each codeword is left-padded to at least six binary characters, and only '1'
			// characters produce a hexagon.
			StringBuilder stringBuilder = new StringBuilder(Convert.ToString(codewordBuffer[i], 2));
			while (stringBuilder.Length < 6)
			{
				stringBuilder.Insert(0, ResourceStrings.akef("", 59310));
			}
			// Character j of the bit string, counted from the most significant bit, goes to
			// position j of this codeword's entry.
			Point[] modulePositions = CodewordModules[i];
			for (int j = 0; j < stringBuilder.Length; j++)
			{
				if (stringBuilder[j] == '1')
				{
					// The table's Y (column) gives the horizontal offset and its X (row) the
					// vertical one; odd rows shift right by half a module so rows interlock.
					int y = moduleWidth * modulePositions[j].Y;
					int x = (int)Math.Round(rowPitch * modulePositions[j].X);
					if (modulePositions[j].X % 2 != 0)
					{
						y += (int)Math.Round(moduleWidth * 0.5);
					}
					// The horizontal offset is passed as CreateModulePoints' X and the vertical
					// offset as its Y.
					modulePolygons.Add(CreateModulePoints(y, x, moduleWidth, moduleHeight));
				}
			}
		}
		// Orientation modules are placed by the same row and column rules, but always added, with
		// no data bit checked.
		for (int k = 0; k < OrientationModules.Length; k++)
		{
			int y2 = moduleWidth * OrientationModules[k].Y;
			int x2 = (int)Math.Round(rowPitch * OrientationModules[k].X);
			if (OrientationModules[k].X % 2 != 0)
			{
				y2 += (int)Math.Round(moduleWidth * 0.5);
			}
			modulePolygons.Add(CreateModulePoints(y2, x2, moduleWidth, moduleHeight));
		}
		// The returned width is 30 module widths, one more than symbolWidth, and the height is the
		// rounded symbolHeight.
		return new Size
		{
			Width = moduleWidth * 30,
			Height = symbolHeight
		};
	}

	/// <summary>
	/// Fills and outlines every stored hexagon, then draws the rings in ForeColor on top.
	/// </summary>
	protected override void DrawBars(Graphics g, Brush drawBrush, Point drawingLocation)
	{
		// The brush is cast to SolidBrush to get its colour for the 1-pixel outline, so any other
		// brush type raises InvalidCastException.
		Pen drawingPen = new Pen(((SolidBrush)drawBrush).Color, 1f);
		for (int i = 0; i < modulePolygons.Count; i++)
		{
			FillAndOutlinePolygon((Point[])modulePolygons[i], g, drawBrush, drawingPen, drawingLocation);
		}
		DrawBullseye(g, ForeColor, drawingLocation);
	}

	/// <summary>
	/// Shifts the polygon's points by drawLoc and then fills and outlines it.
	/// </summary>
	protected void FillAndOutlinePolygon(Point[] hexes, Graphics graphics, Brush fillBrush, Pen borderPen, Point drawLoc)
	{
		// Points are structs in the array held by modulePolygons, so the shift is written into the
		// stored polygon; a later draw adds drawLoc again unless BuildBarRectangles has rebuilt
		// the list.
		for (int i = 0; i < hexes.Length; i++)
		{
			hexes[i].X = hexes[i].X + drawLoc.X;
		}
		for (int j = 0; j < hexes.Length; j++)
		{
			hexes[j].Y = hexes[j].Y + drawLoc.Y;
		}
		graphics.FillPolygon(fillBrush, hexes);
		graphics.DrawPolygon(borderPen, hexes);
	}

	/// <summary>
	/// Draws three rings with fixed factors, all centred on the symbol, from innermost to
	/// outermost.
	/// </summary>
	protected void DrawBullseye(Graphics graphics, Color drawColor, Point drawLoc)
	{
		DrawEllipseRing(graphics, drawColor, drawLoc, 3.29, 3.98, 3.61);
		DrawEllipseRing(graphics, drawColor, drawLoc, 5.04, 6.85, 5.81);
		DrawEllipseRing(graphics, drawColor, drawLoc, 10.81, 25.0, 15.09);
	}

	/// <summary>
	/// Draws one ring centred in the symbol area, sized from symbolWidth and symbolHeight as left
	/// by the last BuildBarRectangles call.
	/// </summary>
	protected void DrawEllipseRing(Graphics graphics, Color drawColor, Point drawLoc, double xFactor, double yFactor, double aFactor)
	{
		Pen pen = new Pen(drawColor);
		// The pen width is half the difference between two diameters. With symbolWidth 290 and the
		// first ring: 290 × (1 / 3.29 − 1 / 3.98) × 0.5 ≈ 7.64, which rounds to 8.
		float penWidth = (float)Math.Round(symbolWidth * (1.0 / xFactor - 1.0 / yFactor) * 0.5);
		pen.Width = penWidth;
		bool widthIsOdd = symbolWidth % 2 != 0;
		bool heightIsOdd = symbolHeight % 2 != 0;
		// The diameter is symbolWidth / aFactor; with 290 and 3.61 that gives round(80.33) = 80.
		int width = (int)Math.Round(symbolWidth / aFactor);
		int height = width;
		// A diameter whose parity differs from the symbol dimension's is reduced by one, so
		// (dimension − diameter) is even and the ring centres on a whole pixel; 290 and 80 are
		// both even, so the diameter stays 80 and left = 105.
		if ((widthIsOdd && width % 2 == 0) || (!widthIsOdd && width % 2 != 0))
		{
			width--;
		}
		// Height is checked against symbolHeight the same way; with 300 and 80, top = 110.
		int left = (int)(((double)symbolWidth - (double)width) * 0.5);
		if ((heightIsOdd && height % 2 == 0) || (!heightIsOdd && height % 2 != 0))
		{
			height--;
		}
		int top = (int)(((double)symbolHeight - (double)height) * 0.5);
		graphics.DrawEllipse(pen, left + drawLoc.X, top + drawLoc.Y, width, height);
	}

	/// <summary>
	/// Builds a hexagon outline with its top-left at (X, Y); yFactor is its width and xFactor its
	/// height, as BuildBarRectangles passes them.
	/// </summary>
	protected Point[] CreateModulePoints(int X, int Y, int yFactor, int xFactor)
	{
		double halfWidth = yFactor * 0.5;
		int quarterHeight = (int)Math.Round(xFactor * 0.25);
		int threeQuarterHeight = (int)Math.Round(xFactor * 0.75);
		Point[] points;
		// An even width gets an eight-point outline with a two-pixel flat tip at top and bottom,
		// and an odd width gets six points with a single-pixel tip.
		if (yFactor % 2 == 0)
		{
			points = new Point[8];
		}
		else
		{
			points = new Point[6];
		}
		// The sides run from a quarter to three quarters of the height. Width 10 and height 12
		// give (X,Y+3), (X+4,Y), (X+5,Y), (X+9,Y+3), (X+9,Y+8), (X+5,Y+11), (X+4,Y+11), (X,Y+8).
		points[0] = new Point(X, Y + quarterHeight);
		if (points.Length == 6)
		{
			points[1] = new Point(X + (int)halfWidth, Y);
			points[2] = new Point(X + yFactor - 1, Y + quarterHeight);
			points[3] = new Point(X + yFactor - 1, Y + threeQuarterHeight);
			points[4] = new Point(X + (int)halfWidth, Y + xFactor);
			points[5] = new Point(X, Y + threeQuarterHeight);
		}
		else
		{
			// For even widths the tip columns are floor(half − 1) and ceil(half), and the bottom
			// edge and lower side points sit one pixel higher than in the six-point case.
			points[1] = new Point(X + (int)Math.Floor(halfWidth - 1.0), Y);
			points[2] = new Point(X + (int)Math.Ceiling(halfWidth), Y);
			points[3] = new Point(X + yFactor - 1, Y + quarterHeight);
			points[4] = new Point(X + yFactor - 1, Y + threeQuarterHeight - 1);
			points[5] = new Point(X + (int)Math.Ceiling(halfWidth), Y + xFactor - 1);
			points[6] = new Point(X + (int)Math.Floor(halfWidth - 1.0), Y + xFactor - 1);
			points[7] = new Point(X, Y + threeQuarterHeight - 1);
		}
		return points;
	}

	/// <summary>
	/// Pairs a codeword value with the character set it was found in; GetSymbolCharacter returns it
	/// and EncodeMessage compares it against the current set.
	/// </summary>
	private struct SymbolCharacter
	{
		public SymbolCharacter(int iValue, MaxiCodeBarcode.CharacterSet iCodingSet)
		{
			// The value is cast to a byte, so -1 becomes 255 and a char argument keeps only its
			// low eight bits.
			this.codeword = (byte)iValue;
			this.characterSet = iCodingSet;
		}

		public byte Codeword
		{
			get
			{
				return this.codeword;
			}
			set
			{
				this.codeword = value;
			}
		}

		public MaxiCodeBarcode.CharacterSet CharacterSet
		{
			get
			{
				return this.characterSet;
			}
			set
			{
				this.characterSet = value;
			}
		}

		private byte codeword;

		private MaxiCodeBarcode.CharacterSet characterSet;
	}

	/// <summary>
	/// Declaration order follows the search order used by GetSymbolCharacter after A and B.
	/// </summary>
	private enum CharacterSet
	{
		SetA,
		SetB,
		SetC,
		SetD,
		SetE
	}
}
