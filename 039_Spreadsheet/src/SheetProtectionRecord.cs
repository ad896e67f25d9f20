/*
 * Reads a version at 12 and a uint at 15, and reads the protection flags stored at 19 only when
 * the version is 2 and that uint has all bits set.
 */
using System;
using Bytescout.Spreadsheet.Constants;

internal class SheetProtectionRecord : RecordBase
{
	private RecordHeader header;

	internal SheetProtectionRecord(byte[] data) : this(data, 0U)
	{
	}

	internal SheetProtectionRecord(byte[] data, uint offset) : base(data, offset)
	{
		int headerOffset = (int)offset;
		this.header = new RecordHeader(data, headerOffset);
	}

	public ushort Version
	{
		get
		{
			return ReadUInt16(12);
		}
	}

	public uint PasswordHash
	{
		get
		{
			return ReadUInt32(15);
		}
	}

	public EnhancedSheetProtection SheetProtection
	{
		get
		{
			ushort version = this.Version;
			if (version == 2 && this.PasswordHash == 4294967295u)
			{
				return (EnhancedSheetProtection)ReadUInt16(19);
			}
			// In every other case the default value with no flags set is returned.
			return default(EnhancedSheetProtection);
		}
	}
}
