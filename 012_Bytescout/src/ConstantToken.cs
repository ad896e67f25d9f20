#region ConstantToken
abstract class ConstantToken : BiffRecord 
{
	internal int ByteSize;

	internal ConstantToken(byte[] b, ushort offset) : base(b, offset) {}

	internal ConstantToken(byte b) : base(b) {}
}
#endregion

#region BooleanToken
class BooleanToken : ConstantToken 
{
	internal BooleanToken() : base(241) 
	{
		ByteSize = 1;
	}

	internal BooleanToken(byte b) : base(b) 
	{
		this.data = new byte[] {b};
	}
}
#endregion

#region NumberToken
class NumberToken : ConstantToken 
{
	internal NumberToken() : base(240) 
	{
		ByteSize = 0;
	}

	internal NumberToken(byte b) : base(b) 
	{
		this.data = new byte[] {b};
	}
}
#endregion
