/*
 * Wraps a record holding a cell's kind, sub-kind, lock bit and a length-prefixed payload.
 * BuildCellData creates one with zeroed middle fields.
 */
using System;
using Bytescout.Spreadsheet;

internal class CellRecord : RecordBase
{
	internal CellRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal CellRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public byte Kind => ReadByte(0);

	public byte SubKind => ReadByte(1);

	public bool IsLocked => (ReadUInt16(2) & 1) == 1;

	public ushort Value => ReadUInt16(4);

	public byte[] Payload
	{
		get
		{
			ushort num = ReadUInt16(6);
			// The stored length must equal the body length minus 8, otherwise
			// SpreadsheetException. For a 13-byte body, the length must be 5, and 7 bytes are
			// returned, including the 2-byte length prefix itself.
			if (num != BodyLength - 8)
			{
				throw new SpreadsheetException();
			}
			return ReadBytes(6, num + 2);
		}
	}

	public static byte[] BuildCellData(byte kind, byte subKind, byte[] payload)
	{
		// The body is 6 bytes plus the payload. The length is cast to ushort, so a payload over
		// 65529 bytes wraps the header length. A null payload throws on .Length.
		int num = 6 + payload.Length;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4177).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		array[4] = kind;
		array[5] = subKind;
		BitConverter.GetBytes((ushort)0).CopyTo(array, 6);
		BitConverter.GetBytes((ushort)0).CopyTo(array, 8);
		Array.Copy(payload, 0, array, 10, payload.Length);
		return array;
	}
}
