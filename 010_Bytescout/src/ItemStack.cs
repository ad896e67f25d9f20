/// <summary>
/// A bounded stack of Token values kept in a list whose index 0 is the top, offering push and pop
/// plus operations that rearrange or copy entries near the top. Operations that take an operand pop
/// it first and check that it is a non-negative integer number token, raising
/// CloneUnsupportedException if not. They then check that enough items remain, raising
/// EvaluationException if not. Growing past Capacity raises DefaultExpressionException.
/// </summary>
internal class ItemStack
{
	private System.Collections.Generic.List<Token> items = new System.Collections.Generic.List<Token>();

	/// <summary>
	/// Default limit of 100 entries; the setter accepts any value without checking it.
	/// </summary>
	private int capacity = 100;

	public int Capacity
	{
		get
		{
			return capacity;
		}
		set
		{
			capacity = value;
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	public ItemStack()
	{
	}

	public void Push(Token item)
	{
		// Index 0 is the top, so every operation works from the front of the list.
		items.Insert(0, item);
		if (Count > Capacity)
		{
			throw new DefaultExpressionException();
		}
	}

	public void DuplicateTop()
	{
		string operatorName = StringDecryptor.DecryptString("", 63614);
		if (items.Count == 0)
		{
			throw new EvaluationException(string.Format(StringDecryptor.DecryptString("", 57805), operatorName));
		}
		// The count operand is consumed before the depth check below, so that check counts only
		// the items beneath it.
		Token top = Pop();
		if (top.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 57987), operatorName));
		}
		NumberLiteral number = top as NumberLiteral;
		if (!number.IsInteger || number.Number < 0d)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 57987), operatorName));
		}
		int count = (int)number.Number;
		if (count == 0)
		{
			return;
		}
		if (items.Count < count)
		{
			throw new EvaluationException(string.Format(StringDecryptor.DecryptString("", 57805), operatorName));
		}
		if (Count + count > Capacity)
		{
			throw new DefaultExpressionException();
		}
		// Copies references to the same Token objects rather than clones, and keeps their order:
		// for top-first [2, a, b, c] the result is [a, b, a, b, c].
		Token[] copies = new Token[count];
		items.CopyTo(0, copies, 0, count);
		items.InsertRange(0, copies);
	}

	public void Duplicate()
	{
		if (items.Count == 0)
		{
			throw new EvaluationException(StringDecryptor.DecryptString("", 60238));
		}
		items.Insert(0, items[0].Clone());
		if (Count > Capacity)
		{
			throw new DefaultExpressionException();
		}
	}

	public void SwapTop()
	{
		if (items.Count < 2)
		{
			throw new EvaluationException(StringDecryptor.DecryptString("", 60356));
		}
		// Reversing the first two entries swaps the top pair.
		items.Reverse(0, 2);
	}

	public void CopyAt()
	{
		string operatorName = StringDecryptor.DecryptString("", 59174);
		if (items.Count == 0)
		{
			throw new EvaluationException(string.Format(StringDecryptor.DecryptString("", 58265), operatorName));
		}
		Token top = Pop();
		if (top.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 59983), operatorName));
		}
		NumberLiteral number = top as NumberLiteral;
		if (!number.IsInteger || number.Number < 0d)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 59983), operatorName));
		}
		int index = (int)number.Number;
		// Index 0 is the item just below the popped operand: for top-first [1, a, b] the operand
		// is popped and b is cloned onto the top, giving [b, a, b].
		if (items.Count < index + 1)
		{
			throw new EvaluationException(string.Format(StringDecryptor.DecryptString("", 58265), operatorName));
		}
		items.Insert(0, items[index].Clone());
	}

	public Token Pop()
	{
		if (items.Count == 0)
		{
			throw new EvaluationException(StringDecryptor.DecryptString("", 61577));
		}
		Token result = items[0];
		items.RemoveAt(0);
		return result;
	}

	public void Rotate()
	{
		string operatorName = StringDecryptor.DecryptString("", 58701);
		if (items.Count < 2)
		{
			throw new EvaluationException(string.Format(StringDecryptor.DecryptString("", 63220), operatorName));
		}
		// The top token is the shift amount, and the one beneath it is the number of entries to
		// rotate.
		Token shiftToken = Pop();
		Token countToken = Pop();
		if (shiftToken.Type != Direction2.Number || countToken.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 63355), operatorName));
		}
		NumberLiteral countNumber = countToken as NumberLiteral;
		NumberLiteral shiftNumber = shiftToken as NumberLiteral;
		if (!countNumber.IsInteger || !shiftNumber.IsInteger)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 63355), operatorName));
		}
		// A zero shift or count returns before the negative-count check, so a count of zero is
		// never rejected.
		if (shiftNumber.Number == 0d || countNumber.Number == 0d)
		{
			return;
		}
		if (countNumber.Number < 0d)
		{
			throw new RangeException2(string.Format(StringDecryptor.DecryptString("", 60936), operatorName));
		}
		if (items.Count < countNumber.Number)
		{
			throw new EvaluationException(string.Format(StringDecryptor.DecryptString("", 63220), operatorName));
		}
		int count = (int)countNumber.Number;
		int steps = System.Math.Abs((int)shiftNumber.Number);
		// Each step rotates the top count entries by one place. A positive shift moves the top
		// entry down to position count-1: top-first [a, b, c, d] with count 3 and shift 1 becomes
		// [b, c, a, d]. A negative shift moves that entry back up to the top.
		for (int i = 0; i < steps; i++)
		{
			Token moved;
			if (shiftNumber.Number > 0d)
			{
				moved = items[0];
				items.RemoveAt(0);
				items.Insert(count - 1, moved);
			}
			else
			{
				moved = items[count - 1];
				items.RemoveAt(count - 1);
				items.Insert(0, moved);
			}
		}
	}
}
