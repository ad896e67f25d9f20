using System;
using System.IO;
using System.Drawing;
using Bytescout.Spreadsheet;

/// <summary>
/// Изображение фона области построения графика.
/// </summary>
internal class PictureRecord : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal PictureRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal PictureRecord(byte[] data, uint offset) : base(data, offset)
    {
        // Copies this record, header included, into its own array starting at 0, so later Append
        // calls can grow Data without touching the shared source buffer.
        byte[] tmp = new byte[DataSize + 4];

        Array.Copy(Data, Offset - 4, tmp, 0, DataSize + 4);

        Data = tmp;
        // After the copy the payload begins right after the 4-byte header.
        Offset = 4;
    }

    #endregion

    #region Функциональность

    /// <summary>
    /// Объединяет данные записей. 
    /// </summary>
    /// <param name="obj">Запись, данные которой будут присоединены</param>
    public void Append(PlaceholderRecord obj)
    {
        byte[] data = new byte[obj.DataSize];

        // Skips the placeholder's 4-byte header so only its payload is joined on, and the combined
        // data keeps a single header.
        Array.Copy(obj.Bytes, obj.RecordStart + 4, data, 0, obj.DataSize);

        ByteWriter file = new ByteWriter();

        file.AddRange(Data);
        file.AddRange(data);

        Data = file.ToArray();
    }

    #endregion
    #region Свойства

    /// <summary> Тип изображения. </summary>
    public short Format { get { return ReadInt16(0); } }
    /// <summary> Длина изображения в байтах. </summary>
    public int DataSize2 { get { return ReadInt32(4); } }
    /// <summary> Тело изображения. </summary>
    public byte[] Data2 { get { return ReadBytes(8, ImageLength); } }

    /// <summary> Длина изображения в байтах, не выходящая за пределы данных записи. </summary>
    private int ImageLength
    {
        get
        {
            int length = DataSize2;
            // Checks the declared length against the bytes that follow offset 8. The comparison
            // uses long so the subtraction cannot overflow; negative lengths and lengths that run
            // past the end throw.
            if (length < 0 || length > (long)Data.Length - Offset - 8)
            {
                throw new FormatException("Invalid picture data length.");
            }
            return length;
        }
    }

    /// <summary> Заголовок BMP-изображения. </summary>
    private byte[] BmpHeader
    {
        get
        {
            byte[] header = new byte[14];

            BitConverter.GetBytes((ushort)19778).CopyTo(header, 0);
            // The file-size field is the image length plus this 14-byte header; for a 1000-byte
            // image it holds 1014.
            BitConverter.GetBytes(DataSize2 + 14).CopyTo(header, 2);
            // The pixel-data offset field is set to 26.
            BitConverter.GetBytes(26).CopyTo(header, 10);

            return header;
        }
    }

    /// <summary> Получает битмап, имитируя тем самым выгрузку изображения на диск </summary>
    public Image Image
    {
        get
        {
            // Any format other than 9 is passed straight to Bitmap; format 9 needs a file header
            // in front of it first.
            if (Format != 9)
            {
                MemoryStream stream = new MemoryStream(Data2);
                return new Bitmap(stream);
            }

            int length = ImageLength;
            byte[] bitmap = new byte[length + 14];

            Buffer.BlockCopy(BmpHeader, 0, bitmap, 0, 14);
            Buffer.BlockCopy(Data2, 0, bitmap, 14, length);

            MemoryStream bitmapStream = new MemoryStream(bitmap);
            return new Bitmap(bitmapStream);
        }
    }
    #endregion
}
