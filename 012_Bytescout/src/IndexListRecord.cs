/// <summary>
/// Reads a record that holds a first index, a last index and a list of 32-bit indexes. IsEnabled
/// switches the two bounds between 32-bit and 16-bit fields, and moves the list start from data
/// offset 12 to 16.
/// </summary>
internal class IndexListRecord : FlaggedRecord
{
	internal IndexListRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal IndexListRecord(byte[] data) : this(data, 0u)
	{
	}

	public uint FirstIndex
	{
		get
		{
			return this.IsEnabled ? this.ReadUInt32(4) : this.ReadUInt16(4);
		}
	}

	public uint LastIndex
	{
		get
		{
			return this.IsEnabled ? this.ReadUInt32(8) : this.ReadUInt16(6);
		}
	}

	public uint[] Indexes
	{
		get
		{
			ushort size = this.DataSize;
			int start = this.IsEnabled ? 16 : 12;
			// The list is empty when the data ends at or before its start. For example, DataSize
			// 24 with IsEnabled false reads three values, at offsets 12, 16 and 20.
			if (size <= start)
			{
				return new uint[0];
			}
			IntList list = new IntList((size - start) / 4);
			for (int i = start; i < size; i += 4)
			{
				list.Add(this.ReadUInt32(i));
			}
			return list.ToArray();
		}
	}
}
