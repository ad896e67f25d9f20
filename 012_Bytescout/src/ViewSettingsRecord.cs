/// <summary>
/// Reads row, column and window-flag words at data offsets 0, 2 and 4. BuildViewSettingsBytes
/// returns a fixed 10-byte record: a header with type 4135 and length 6, then the words 1, 0 and 0.
/// It takes no input, so each call returns identical bytes.
/// </summary>
internal class ViewSettingsRecord : BiffRecord2
{
	internal ViewSettingsRecord( byte[] buffer ) : this( buffer, 0 ) {}
	internal ViewSettingsRecord( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	public ushort Row
	{
		get
		{
			return this.ReadUInt16( 0 );
		}
	}


	public ushort Column
	{
		get
		{
			return this.ReadUInt16( 2 );
		}
	}


	public ushort WindowFlags
	{
		get
		{
			return this.ReadUInt16( 4 );
		}
	}


	public static byte[] BuildViewSettingsBytes()
	{
		const int length = 6;

		byte[] n = new byte[length + 4];

		System.BitConverter.GetBytes((ushort)4135).CopyTo(n, 0); // rt
		System.BitConverter.GetBytes((ushort)length).CopyTo(n, 2);  // cb
		System.BitConverter.GetBytes((ushort)1).CopyTo(n, 4);
		System.BitConverter.GetBytes((ushort)0).CopyTo(n, 6);
		System.BitConverter.GetBytes((ushort)0).CopyTo(n, 8);

		return n;
	}
}
