using System;

/// <summary>
/// The printer settings of a sheet (a DEVMODE block, from the BIFF PLS record or the XLSX
/// printer settings part); the orientation is kept in its dmOrientation field.
/// </summary>
internal class PrinterSettingsBlob
{
	private const int OrientationOffset = 76;

	private byte[] data;
	private bool isValid;

	public PrinterSettingsBlob() : this(new byte[0], false)
	{
	}

	public PrinterSettingsBlob(byte[] data, bool isValid)
	{
		this.data = data ?? new byte[0];
		this.isValid = isValid;
	}

	/// <summary>The settings bytes.</summary>
	public byte[] Data
	{
		get { return data; }
	}

	/// <summary>Orientation: 1 portrait, 2 landscape.</summary>
	public short Orientation
	{
		get
		{
			return data.Length >= OrientationOffset + 2 ? BitConverter.ToInt16(data, OrientationOffset) : (short)0;
		}
		set
		{
			if (data.Length >= OrientationOffset + 2)
				BitConverter.GetBytes(value).CopyTo(data, OrientationOffset);
		}
	}
}
