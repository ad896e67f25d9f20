using System;

using Bytescout.Spreadsheet.MSODrawing;

/// <summary>
/// Used to create OBJ records for Excel files.
/// </summary>
internal class BiffRecordBuilder
{
	#region Static public methods

	internal static byte[] BuildDefaultRecord(ushort idObject)
	{
		ByteWriter bklList = new ByteWriter();

		bklList.AddRange(BitConverter.GetBytes((ushort)0x15));		//чтение номера записи
		bklList.AddRange(BitConverter.GetBytes((ushort)18));		//предыдущая статья длиной 18 байт
		bklList.AddRange(BitConverter.GetBytes((ushort)5));			//OBJ
		bklList.AddRange(BitConverter.GetBytes(idObject));	//порядковый номер объекта
		bklList.AddRange(BitConverter.GetBytes((ushort)0x6011));	//Графический объект
		bklList.AddRange(BitConverter.GetBytes((uint)0));			//Unused(Не используется)
		bklList.AddRange(BitConverter.GetBytes((uint)0));			//Unused(Не используется)
		bklList.AddRange(BitConverter.GetBytes((uint)0));			//Unused(Не используется)
		bklList.AddRange(BitConverter.GetBytes((ushort)0));			//ft
		bklList.AddRange(BitConverter.GetBytes((ushort)0));			//длина записи без учета ft

		//размер записи и номер записи OBJ
		bklList.InsertRange(0, BitConverter.GetBytes((ushort)bklList.Length));
		bklList.InsertRange(0, BitConverter.GetBytes((ushort)93));

		return bklList.ToArray();
	}

	internal static byte[] BuildPictureRecord(ushort idObject, PictureShape picture)
	{
		ByteWriter bklList = new ByteWriter();

		bklList.AddRange(BitConverter.GetBytes((ushort)21));	//чтение номера записи
		bklList.AddRange(BitConverter.GetBytes((ushort)18));	//предыдущая статья длиной 18 байт
		bklList.AddRange(BitConverter.GetBytes((ushort)8));		//OBJ
		bklList.AddRange(BitConverter.GetBytes(idObject));		//порядковый номер объекта
		uint magic = 0x6011;
		UInt16 option = (UInt16)magic;//формат объекта(DrawingObject) в данном случае этот формат по умолчанию
		option = picture.Locked ? (UInt16)(option | 0x0001) : (UInt16)(option & 0xFFFE);
		option = picture.Print?	(UInt16)(option | 0x0010) : (UInt16)(option & 0xFFEF);

		bklList.AddRange(BitConverter.GetBytes(option)); 
		//Unused----(не используется)
		bklList.AddRange(BitConverter.GetBytes((uint)0));
		bklList.AddRange(BitConverter.GetBytes((uint)0));
		bklList.AddRange(BitConverter.GetBytes((uint)0));
		//-----------
		bklList.AddRange(BitConverter.GetBytes((ushort)7));		//ft
		bklList.AddRange(BitConverter.GetBytes((ushort)2));		//Id
		bklList.AddRange(BitConverter.GetBytes((ushort)0xFFFF));	//мэджик..
		bklList.AddRange(BitConverter.GetBytes((ushort)8));		//ft
		bklList.AddRange(BitConverter.GetBytes((ushort)2));		//Id
		//Тип объекта(1-рисунок)
		bklList.AddRange(BitConverter.GetBytes((ushort)1));
		bklList.AddRange(BitConverter.GetBytes((ushort)0));		//ft
		bklList.AddRange(BitConverter.GetBytes((ushort)0));		//длина записи без учета ft
		//Data не содержит байт

		//размер записи и номер записи OBJ
		bklList.InsertRange(0, BitConverter.GetBytes((ushort)bklList.Length));
		bklList.InsertRange(0, BitConverter.GetBytes((ushort)93));

		return bklList.ToArray();
	}
	#endregion
}
