/*
 * Builds two fixed-layout byte records for a given row value in a ByteList, using BitConverter and
 * so the machine's byte order. Each method first writes its body, starting with 21 and 18. It then
 * inserts the body's byte count as a ushort at the front, and the value 93 ahead of that. The
 * picture variant also writes two extra three-ushort groups and sets two flag bits from the
 * shape's Locked and Print settings.
 */
using System;
using Bytescout.Spreadsheet.MSODrawing;

/// <summary>
///		DESCR:	Support functions for object record wrapping
/// </summary>
internal class ObjectRecords
{
	/// <summary>
	///		DESCR:	Build object record for specified object id
	/// </summary>
	internal static byte[] CreateObjectRecord(ushort row) {
		ByteList stream = new ByteList();

		stream.AddRange(BitConverter.GetBytes((ushort)21));
		{
			stream.AddRange(BitConverter.GetBytes((ushort)18));
			{
				stream.AddRange(BitConverter.GetBytes((ushort)5));
				{
					stream.AddRange(BitConverter.GetBytes(row));

					stream.AddRange(BitConverter.GetBytes((ushort)0x6011));

					stream.AddRange(BitConverter.GetBytes((uint)0));
					stream.AddRange(BitConverter.GetBytes((uint)0));
					stream.AddRange(BitConverter.GetBytes((uint)0));

					stream.AddRange(BitConverter.GetBytes((ushort)0));
					stream.AddRange(BitConverter.GetBytes((ushort)0));

				}
				
				// This counts every byte written so far, including the leading 21 and 18:
				// 2+2+2+2+2+12+4 = 26. With 93 added in front, the record is 30 bytes long.
				stream.InsertRange(0, BitConverter.GetBytes((ushort)stream.Count));
			}

			stream.InsertRange(0, BitConverter.GetBytes((ushort)93));
		}
		
		return stream.ToArray();

	}

	/// <summary>
	///		DESCR:	Build picture object record for specified object id and shape
	/// </summary>
	internal static byte[] CreatePictureRecord(ushort row, PictureShape shape) {
		ByteList stream = new ByteList();

		stream.AddRange(BitConverter.GetBytes((ushort)21));
		{
			stream.AddRange(BitConverter.GetBytes((ushort)18));
			{
				stream.AddRange(BitConverter.GetBytes((ushort)8));
				{
					stream.AddRange(BitConverter.GetBytes(row));

					// Bit 0 follows Locked and bit 4 follows Print, while the other bits stay as
					// in 0x6011. For example, Locked false with Print true gives 0x6010.
					ushort flags = 0x6011;
					if (shape.Locked)
						flags |= 0x0001;
					else
						flags &= 0xFFFE;
					if (shape.Print)
						flags |= 0x0010;
					else
						flags &= 0xFFEF;
					stream.AddRange(BitConverter.GetBytes(flags));

					stream.AddRange(BitConverter.GetBytes((uint)0));
					stream.AddRange(BitConverter.GetBytes((uint)0));
					stream.AddRange(BitConverter.GetBytes((uint)0));

					stream.AddRange(BitConverter.GetBytes((ushort)7));
					stream.AddRange(BitConverter.GetBytes((ushort)2));
					stream.AddRange(BitConverter.GetBytes((ushort)0xFFFF));

					stream.AddRange(BitConverter.GetBytes((ushort)8));
					stream.AddRange(BitConverter.GetBytes((ushort)2));
					stream.AddRange(BitConverter.GetBytes((ushort)1));

					stream.AddRange(BitConverter.GetBytes((ushort)0));
					stream.AddRange(BitConverter.GetBytes((ushort)0));

				}

				// Here the count is 38, making 42 bytes in all.
				stream.InsertRange(0, BitConverter.GetBytes((ushort)stream.Count));
			}

			stream.InsertRange(0, BitConverter.GetBytes((ushort)93));
		}

		return stream.ToArray();

	}

}
