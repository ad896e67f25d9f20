/*
 * Keeps a last-in, first-out stack of byte values; Peek and Pop unbox each stored item back to
 * byte.
 */
using System.Collections;

internal class ArgCounter
{
	Stack stack = new Stack();
	
	public ArgCounter()
	{
	}

    public int Count
	{
		get
		{
            return stack.Count;
        }
    }

	public void Push(byte value)
	{
        stack.Push(value);
    }

	public byte Peek()
	{
        return (byte)stack.Peek();
    }

	public byte Pop()
	{
        return (byte)stack.Pop();
    }
}
