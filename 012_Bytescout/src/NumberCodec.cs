using System;

/// <summary>
/// Reads and writes the 16.16 fixed-point numbers of drawing and chart records.
/// </summary>
internal static class NumberCodec
{
	internal static double GetDouble(byte[] data, int offset)
	{
		return BitConverter.ToInt32(data, offset) / 65536.0;
	}

	internal static double byy(byte[] data, int offset)
	{
		return GetDouble(data, offset);
	}

	internal static void SetDouble(byte[] data, int offset, double value)
	{
		BitConverter.GetBytes((int)Math.Round(value * 65536.0)).CopyTo(data, offset);
	}

	/// <summary>Writes a 16.16 fixed value.</summary>
	internal static void byz(byte[] data, int offset, double value)
	{
		SetDouble(data, offset, value);
	}
}
