/*
 * Converts colors and gradient positions into four-byte property values. A palette color becomes
 * [index, 0, 0, 8], and any other color becomes [R, G, B, 0].
 */
using System;
using System.Drawing;
using Bytescout.Spreadsheet.Constants;


internal class ColorConverter
{
	public static byte[] ToColorBytes(Color color)
	{
		byte[] res = new byte[4];
 
		int comparable = XLSPallette.ToExcelIndex(color);

		if (comparable > -1)
		{
			res[0] = (byte)comparable;
			res[3] = 8;
		}
		else
		{
			res[0] = color.R; 
			res[1] = color.G; 
			res[2] = color.B; 
		}

		return res;
	}

	/// <summary>
	/// Example: 0.25 gives [240, 1, 127, 16] and 0.75 gives [240, 2, 127, 16]. Values outside 0 to
	/// 1 throw.
	/// </summary>
	public static byte[] ToGradientBytes(double posFactor)
	{
		if (posFactor < 0 || posFactor > 1)
		{ 
			throw new ArgumentOutOfRangeException("Precision but be between 0.0 and 1.0.");
		}

		byte[] res = new byte[4];

		res[3] = 0x10;
		res[0] = 240;

		if (posFactor > 0.50)
		{			   
			res[1] = 0x02;
			res[2] = (byte)(255.0 * (1.0 - posFactor) * 2);
			return res;
		}

		res[1] = 0x01;
		res[2] = (byte)(255.0 * posFactor * 2);

		return res;
	}


}
