#region ConstantToken
abstract class ConstantToken : BiffRecord 
{
	internal int Precedence;

	internal ConstantToken(byte[] b, ushort offset) : base(b, offset) {}

	internal ConstantToken(byte b) : base(b) {}
}
#endregion

#region BooleanToken
class BooleanToken : ConstantToken 
{
	internal BooleanToken() : base(241) 
	{
		Precedence = 1;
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
		Precedence = 0;
	}

	internal NumberToken(byte b) : base(b) 
	{
		this.data = new byte[] {b};
	}
}
#endregion
