/*
 * Reads a table laid out as a 48-byte header (a 44-byte geometry block, then a 32-bit count)
 * followed by 22-byte SampleRecord entries.
 */
using System;
using System.Collections.Generic;

class RecordTable
{
	byte[] data;
	UInt32 offset;
	List<SampleRecord> entries;
	internal RecordTable(byte[] data, UInt32 offset)
	{
		this.data = data;
		this.offset = offset;
		// Caps the count at the number of whole entries the buffer holds. For example, a 100-byte
		// buffer at offset 0 gives (100-48)/22 = 2, so a stored count of 5 builds two entries.
		Int64 available = Math.Max(0L, ((Int64)data.Length - this.offset - 48L) / 22L);
		Int64 count = Math.Min((Int64)this.Count, available);
		this.entries = new List<SampleRecord>((int)count);
		for (Int64 i = 0; i < count; ++i)
			this.entries.Add(new SampleRecord(data, (UInt32)(this.offset + 48u + 22 * i)));
	}
	public GeometryRecord Header => new GeometryRecord(this.data, this.offset);
	public UInt32 Count => BitConverter.ToUInt32(this.data, (int)this.offset + 44);
}
