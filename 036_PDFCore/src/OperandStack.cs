/*
 * Holds operands for a stack-based interpreter in a list whose index 0 is the top, and implements
 * push, pop and the stack-manipulation operators on it. Each manipulation method that takes
 * arguments pops them from the top as integers first, then copies or rearranges the remaining
 * items in place. Errors surface as exceptions, and items already popped are not put back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal class OperandStack
{
	/// <summary>
	/// Index 0 is the top of the stack, so pushes and pops insert and remove at the front of the
	/// list.
	/// </summary>
	private List<Operand> _list = new List<Operand>();
	/// <summary>
	/// Maximum depth, checked after growing operations; Capacity can change it at any time with no
	/// check against the current Length.
	/// </summary>
	private int _limit = 100;

	public OperandStack()
	{
	}

	public int Capacity
	{
		get { return _limit; }
		set { _limit = value; }
	}

	public int Length
	{
		get { return _list.Count; }
	}

	public void Push(Operand item)
	{
		_list.Insert(0, item);
		// The item is inserted before the check, so when StackFullException is thrown the stack
		// still holds it and exceeds Capacity by one.
		if (Length > Capacity)
		{
			throw new StackFullException();
		}
	}

	public void DuplicateTopN()
	{
		string errMsg = "Insufficient array elements on stack!";

		if (_list.Count == 0)
			throw new StackUnderflowException(string.Format("The stack requested by {0} op is empty.", errMsg));

		Operand top = Pop();

		if (top.Type != ItemType.Numeric)
		{
			throw new InvalidOperandException(string.Format("Invalid count of stack items to move in {0} op.", errMsg));
		}

		NumberOperand numTop = top as NumberOperand;
		if (!numTop.IsInteger || numTop.Value < 0)
		{
			throw new InvalidOperandException(string.Format("Invalid count of stack items to move in {0} op.", errMsg));
		}

		int count = (int)numTop.Value;
		if (count == 0)
		{
			return;
		}

		if (_list.Count < count)
		{
			throw new StackUnderflowException(string.Format("The stack requested by {0} op is empty.", errMsg));
		}
		// Length here no longer includes the count operand popped above.
		if (Length + count > Capacity)
		{
			throw new StackFullException();
		}

		// Copies the top count items as the same references, not clones, and inserts them above
		// the originals in the same order; e.g. top-first [a,b,c] with count 2 gives [a,b,a,b,c].
		Operand[] moveTarget = new Operand[count];
		_list.CopyTo(0, moveTarget, 0, count);
		_list.InsertRange(0, moveTarget);
	}

	public void CloneTop()
	{

		if (_list.Count == 0)
			throw new StackUnderflowException("Insufficient stack items for DUP op.");

		// Unlike DuplicateTopN this pushes a clone of the top item; as in Push, the capacity check
		// runs after insertion.
		_list.Insert(0, _list[0].Clone());

		if (Length > Capacity)
		{
			throw new StackFullException();
		}
	}

	public void SwapTop()
	{
		if (_list.Count < 2)
			throw new StackUnderflowException("Insufficient stack items for REV op.");

		// Reversing the first two list entries swaps the top two stack items.
		this._list.Reverse(0, 2);
	}

	public void PickItem()
	{
		string errMsg = "Insufficient stack items for COPY op.";

		if (_list.Count == 0)
			throw new StackUnderflowException(string.Format("The stack requested by {0} op is empty.", errMsg));

		Operand top = Pop();

		if (top.Type != ItemType.Numeric)
			throw new InvalidOperandException(string.Format("Bad value in stack for {0}.", errMsg));

		NumberOperand olderTop = top as NumberOperand;
		if (!olderTop.IsInteger || olderTop.Value < 0)
			throw new InvalidOperandException(string.Format("Bad value in stack for {0}.", errMsg));

		// The index counts from the new top after the pop: top-first [2,x,y,z] pops 2 and pushes a
		// clone of z, giving [z,x,y,z]; index 0 duplicates x.
		int index = (int)olderTop.Value;

		if (!(_list.Count >= index + 1))
		{
			throw new StackUnderflowException(string.Format("The stack requested by {0} op is empty.", errMsg));
		}

		this._list.Insert(0, this._list[index].Clone());
	}

	public Operand Pop()
	{
		if (_list.Count == 0)
			throw new StackUnderflowException("Stack is empty.");

		Operand item = _list[0];
		_list.RemoveAt(0);

		return item;
	}

	public void RollItems()
	{
		string errMsg = "Insufficient stack items for ROT op.";

		if (_list.Count < 2)
			throw new StackUnderflowException(string.Format("Insufficient stack items for {0} op.", errMsg));

		// The top is the shift amount and the item beneath it is the number of items to roll.
		Operand top = Pop();
		Operand olderTop = Pop();

		if (top.Type != ItemType.Numeric || olderTop.Type != ItemType.Numeric)
		{
			throw new InvalidOperandException(string.Format("Bad value in stack for {0}.", errMsg));
		}

		NumberOperand intOlderTop = olderTop as NumberOperand;
		NumberOperand intTop = top as NumberOperand;

		if (!intOlderTop.IsInteger || !intTop.IsInteger)
		{
			throw new InvalidOperandException(string.Format("Bad value in stack for {0}.", errMsg));
		}

		// Zero for either argument returns after both have been popped, leaving the rest
		// unchanged.
		if (intTop.Value == 0 || intOlderTop.Value == 0)
			return;

		if (intOlderTop.Value < 0)
		{
			throw new InvalidCountException(string.Format("Negative parameter in stack for {0}.", errMsg));
		}

		if (_list.Count < intOlderTop.Value)
		{
			throw new StackUnderflowException(string.Format("Insufficient stack items for {0} op.", errMsg));
		}

		int n = (int)intOlderTop.Value;

		// Each positive step moves the top item down to depth n-1, and each negative step brings
		// the item at depth n-1 to the top; e.g. n=3 with shift 1 turns top-first [a,b,c,d] into
		// [b,c,a,d].
		for (int i = 0; i < Math.Abs((int)intTop.Value); i++)
		{
			if (intTop.Value > 0)
			{
				Operand item = _list[0];
				_list.RemoveAt(0);
				_list.Insert(n - 1, item);
			}
			else
			{
				Operand item = _list[n - 1];
				_list.RemoveAt(n - 1);
				_list.Insert(0, item);
			}
		}
	}
}
