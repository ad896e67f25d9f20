/*
 * Base for formula tokens that carry a Precedence rank, with boolean and number tokens built from
 * a fixed code or a given single code byte.
 */
#region ConstantToken
abstract class ConstantToken : BiffRecord 
{
	/// <summary>
	/// Set only by derived constructors; otherwise it stays 0.
	/// </summary>
	internal int Precedence;

	internal ConstantToken(byte[] buffer, ushort offset) : base(buffer, offset) {}

	internal ConstantToken(byte code) : base(code) {}
}
#endregion

#region BooleanToken
class BooleanToken : ConstantToken 
{
	internal BooleanToken() : base(241) 
	{
		Precedence = 1;
	}

	internal BooleanToken(byte code) : base(code) 
	{
		this.data = new byte[] {code};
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

	internal NumberToken(byte code) : base(code) 
	{
		this.data = new byte[] {code};
	}
}
#endregion
