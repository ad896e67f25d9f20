/// <summary>
/// Reads a name record: the low 12 bits of the ushort at 0 give SheetIndex and its top bit gives
/// case sensitivity, bytes 2 and 3 give Scope and Kind, and the inherited IsEnabled flag picks
/// which decoder reads Name from body offset 2.
/// </summary>
internal class NameRecord : ShowFlagRecord
{
	internal NameRecord(byte[] data) : this(data, 0U)
	{
	}

	internal NameRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public uint SheetIndex
	{
		get
		{
			return (uint)ReadUInt16(0) & 4095u;
		}
	}

	public bool IsCaseSensitive
	{
		get
		{
			return (ReadUInt16(0) & 32768) == 32768;
		}
	}

	public byte Scope
	{
		get
		{
			return ReadByte(2);
		}
	}

	public byte Kind
	{
		get
		{
			return ReadByte(3);
		}
	}

	public string Name
	{
		get
		{
			if (IsEnabled)
			{
				return StringCodec.ReadOptionalString(recordData, BodyOffset + 2);
			}
			return StringCodec.ReadByteString(recordData, BodyOffset + 2);
		}
	}
}
