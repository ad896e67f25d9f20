/*
 * Builds records in a growable byte list: record bodies are appended, WriteRecordHeader prepends a
 * fixed 20-byte record at offset 0, and ToByteArray returns the bytes. Numbers go through
 * BitConverter, so they use the platform's byte order.
 */
using System;

internal class RecordWriter
    {
        protected ByteList data;
    #region Class constructor
        public RecordWriter() => data = new ByteList();
    #endregion
        #region Properties
            internal int Position { get { return data.Capacity; } set { data.Capacity = value; } }
        #endregion
        #region Methods
            protected void WriteAtStart(byte[] a) => data.InsertRange(0, a);
            internal  void WriteBytes(byte[] a) => data.AddRange(a);
            internal  void WriteAt(byte[] a, int b)
            {
                // The offset must be above zero and the write must end before the last byte: with
                // 10 bytes, writing 4 bytes at offset 6 fails because 10 is not below 10.
                if (!(b > 0 && b + a.Length < data.Count))
                {
                    throw new IndexOutOfRangeException(StringTable3.GetString("", 63467));
                }

                for (int d = 0; d < a.Length; d++)
                {
                    data[b + d] = a[d];
                }
            }
            internal  void WriteRecordHeader(BofType a)
            {
                var size = 16;
                // After the 2-byte id and 2-byte length comes a 16-byte body: a ushort, the
                // BofType value, two more ushorts, then ints at offsets 12 and 16.
                byte[] record = new byte[size + 4];
                byte[] recordId = BitConverter.GetBytes((ushort)2057);
                recordId.CopyTo(record, 0);
                BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
                BitConverter.GetBytes((ushort)1536).CopyTo(record, 4);
                BitConverter.GetBytes((ushort)a).CopyTo(record, 6);
                BitConverter.GetBytes((ushort)8326).CopyTo(record, 8);
                BitConverter.GetBytes((ushort)1997).CopyTo(record, 10);
                BitConverter.GetBytes(49353).CopyTo(record, 12);
                BitConverter.GetBytes(774).CopyTo(record, 16);
                // Prepending shifts every byte already written by 20, so any offset noted before
                // this call must be moved by 20 before it is used with WriteAt.
                WriteAtStart(record);
            }
            internal  void WriteEmptyHeader()
            {
                // Appends a 4-byte record with id 10 and a zero length field, so it carries no
                // body.
                byte[] record = new byte[4];
                byte[] recordId = BitConverter.GetBytes((ushort)10);
                recordId.CopyTo(record, 0);
                BitConverter.GetBytes((ushort)0).CopyTo(record, 2);
                WriteBytes(record);
            }
        #endregion
        #region Public Properties
            public int Length { get { return data.Count; } }
        #endregion
        #region Public Methods
            public byte[] ToByteArray() { return data.ToArray(); }
            public  void Reset() { data.Clear(); }
        #endregion
    }
