/// <summary>
/// Exposes a chart record's data as four 32-bit words at offsets 0, 4, 8 and 12, a byte at 17 and a
/// 16-bit count at 18. BuildChartInfoBytes returns a fixed 24-byte record: a 4-byte header with
/// type 4117 and length 20, the words 3610, 1779, 356 and 233, the bytes 3 and 1, then the 16-bit
/// word 31. It takes no input, so every call returns identical bytes.
/// </summary>
internal class ChartInfoRecord : BiffRecord2
{
	internal ChartInfoRecord( byte[] buffer ) : this( buffer, 0 ) {}
	internal ChartInfoRecord( byte[] buffer, uint offset ) : base( buffer, offset ) {}

    public uint FirstDword
    {
        get
        {
            return this.ReadUInt32(0);
        }
    }

    public uint SecondDword
    {
        get
        {
            return this.ReadUInt32(4);
        }
    }

    public uint ThirdDword
    {
        get
        {
            return this.ReadUInt32(8);
        }
    }

    public uint FourthDword
    {
        get
        {
            return this.ReadUInt32(12);
        }
    }


    public byte SubType
    {
        get
        {
            return this.ReadByte(17);
        }
    }


    public ushort ExtraCount
    {
        get
        {
            return this.ReadUInt16(18);
        }
    }


    public static byte[] BuildChartInfoBytes()
    {
        const int length = sizeof(uint) * 5;

        byte[] n = new byte[length + 4];

        System.BitConverter.GetBytes((ushort)4117).CopyTo(n, 0); // rt
        System.BitConverter.GetBytes((ushort)length).CopyTo(n, 2);  // cb

        System.BitConverter.GetBytes((uint)3610).CopyTo(n, 4);
        System.BitConverter.GetBytes((uint)1779).CopyTo(n, 8);
        System.BitConverter.GetBytes((uint)356).CopyTo(n, 12);
        System.BitConverter.GetBytes((uint)233).CopyTo(n, 16);
        n[20] = 3;
        n[21] = 1;
        System.BitConverter.GetBytes((ushort)31).CopyTo(n, 22);

        return n;
    }
}
