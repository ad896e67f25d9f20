/*
 * Returns the record bytes after the first two, with IsEnabled, wrapped in a PrinterSettingsBlob.
 */
using System.Runtime.CompilerServices;

internal class TextRecord2 : FlaggedRecord
{
	internal TextRecord2(byte[] data) : this(data, 0u)
	{
	}

	internal TextRecord2(byte[] data, uint offset) : base(data, offset)
	{
	}

	public PrinterSettingsBlob Text
	{
		get
		{
			return new PrinterSettingsBlob(this.ReadBytes(2, this.DataSize - 2), this.IsEnabled);
		}
	}
}
