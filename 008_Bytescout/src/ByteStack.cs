/// <summary>
/// LIFO stack of bytes over a non-generic Stack, unboxing each value on Peek and Pop; both throw
/// when the stack is empty.
/// </summary>
class ByteStack
{
	public int Count
	{
		get
		{
			return stack.Count;
		}
	}

	public void Push(byte b)
	{
		stack.Push(b);
	}

	public byte Peek()
	{
		return (byte)stack.Peek();
	}

	public byte Pop()
	{
		return (byte)stack.Pop();
	}

	System.Collections.Stack stack = new System.Collections.Stack();
}
