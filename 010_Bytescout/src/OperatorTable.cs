/*
 * Implements the operators of a stack-based calculator language as a name-to-handler table, where
 * each handler pops its operands from an ItemStack, checks their types, and pushes a result. The
 * static constructor fills the table and takes a snapshot of its keys, and Execute is the single
 * entry point that looks a name up and runs its handler. Numeric results carry an IsInteger flag
 * that each handler sets from its inputs and the operation, so later integer-only operators can
 * accept or reject them. Type mismatches raise CloneUnsupportedException and out-of-domain values
 * raise RangeException2, with operands already popped.
 */
using System;
using System.Collections.Generic;

static class OperatorTable
{
	/// <summary>
	/// Every handler has this shape: it reads its inputs from the stack it is given and leaves its
	/// outputs on that same stack, so operators compose only through the stack.
	/// </summary>
	private delegate void Operation(ItemStack stack);

	/// <summary>
	/// Keys are the strings StringDecryptor.DecryptString returns for each numeric argument in the
	/// static constructor, so a caller's name must match those strings exactly.
	/// </summary>
	private static Dictionary<string, Operation> operations;

	/// <summary>
	/// Filled once from the table's keys by the constructor; the List constructor copies the keys,
	/// so editing this list does not add or remove operators from the table.
	/// </summary>
	public static List<string> OperatorNames;

	/// <summary>
	/// Dictionary.Add throws on a repeated key, so two entries yielding the same string would make
	/// the type initializer fail and every later use of this class would throw.
	/// </summary>
	static OperatorTable()
	{
		operations = new Dictionary<string, Operation>();
		operations.Add(StringDecryptor.DecryptString("", 59570), new Operation(Abs));
		operations.Add(StringDecryptor.DecryptString("", 62383), new Operation(Add));
		operations.Add(StringDecryptor.DecryptString("", 58670), new Operation(Atan));
		operations.Add(StringDecryptor.DecryptString("", 63134), new Operation(Ceiling));
		operations.Add(StringDecryptor.DecryptString("", 60991), new Operation(Cos));
		operations.Add(StringDecryptor.DecryptString("", 57843), new Operation(ToInteger));
		operations.Add(StringDecryptor.DecryptString("", 62197), new Operation(ToReal));
		operations.Add(StringDecryptor.DecryptString("", 58838), new Operation(Div));
		operations.Add(StringDecryptor.DecryptString("", 63408), new Operation(Exp));
		operations.Add(StringDecryptor.DecryptString("", 61275), new Operation(Floor));
		operations.Add(StringDecryptor.DecryptString("", 58109), new Operation(IntegerDivide));
		operations.Add(StringDecryptor.DecryptString("", 58145), new Operation(Ln));
		operations.Add(StringDecryptor.DecryptString("", 58932), new Operation(Log));
		operations.Add(StringDecryptor.DecryptString("", 57583), new Operation(Mod));
		operations.Add(StringDecryptor.DecryptString("", 62325), new Operation(Mul));
		operations.Add(StringDecryptor.DecryptString("", 62868), new Operation(Negate));
		operations.Add(StringDecryptor.DecryptString("", 57688), new Operation(Round));
		operations.Add(StringDecryptor.DecryptString("", 61537), new Operation(Sin));
		operations.Add(StringDecryptor.DecryptString("", 62820), new Operation(Sqrt));
		operations.Add(StringDecryptor.DecryptString("", 59866), new Operation(Sub));
		operations.Add(StringDecryptor.DecryptString("", 57536), new Operation(Truncate));
		operations.Add(StringDecryptor.DecryptString("", 59028), new Operation(And));
		operations.Add(StringDecryptor.DecryptString("", 60401), new Operation(BitShift));
		operations.Add(StringDecryptor.DecryptString("", 62765), new Operation(Equal));
		operations.Add(StringDecryptor.DecryptString("", 61461), new Operation(PushFalse));
		operations.Add(StringDecryptor.DecryptString("", 57698), new Operation(GreaterOrEqual));
		operations.Add(StringDecryptor.DecryptString("", 59797), new Operation(Greater));
		operations.Add(StringDecryptor.DecryptString("", 60835), new Operation(LessOrEqual));
		operations.Add(StringDecryptor.DecryptString("", 63572), new Operation(Less));
		operations.Add(StringDecryptor.DecryptString("", 60386), new Operation(NotEqual));
		operations.Add(StringDecryptor.DecryptString("", 58030), new Operation(Not));
		operations.Add(StringDecryptor.DecryptString("", 60898), new Operation(Or));
		operations.Add(StringDecryptor.DecryptString("", 57763), new Operation(PushTrue));
		operations.Add(StringDecryptor.DecryptString("", 59609), new Operation(Xor));
		operations.Add(StringDecryptor.DecryptString("", 63409), new Operation(If));
		operations.Add(StringDecryptor.DecryptString("", 59153), new Operation(IfElse));
		operations.Add(StringDecryptor.DecryptString("", 62486), new Operation(Dup));
		operations.Add(StringDecryptor.DecryptString("", 60729), new Operation(Copy));
		operations.Add(StringDecryptor.DecryptString("", 58279), new Operation(Exchange));
		operations.Add(StringDecryptor.DecryptString("", 58702), new Operation(Index));
		operations.Add(StringDecryptor.DecryptString("", 59471), new Operation(Pop));
		operations.Add(StringDecryptor.DecryptString("", 59765), new Operation(Roll));
		// Taken after all Add calls so the list holds every registered operator.
		OperatorNames = new List<string>(operations.Keys);
	}

	/// <summary>
	/// Runs the operator registered under name against the given stack.
	/// </summary>
	public static void Execute(ItemStack stack, string name)
	{
		// The indexer throws KeyNotFoundException for a name that was never registered and
		// ArgumentNullException for a null name, so callers should check OperatorNames first if
		// input is untrusted.
		operations[name](stack);
	}

	/// <summary>
	/// Binary handlers pop the right operand first, because it was pushed last; for example pushing
	/// 7 then 2 and running Sub gives 7 - 2 = 5, not -5.
	/// </summary>
	private static void Add(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 58999);
		Token second = stack.Pop();
		Token first = stack.Pop();
		// The check runs after both pops, so on failure the two operands are already gone from the
		// stack.
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 58044), name));
		}
		// The casts rely on a token whose Type is Number being a NumberLiteral; any other class
		// would leave these null here.
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		NumberLiteral result = new NumberLiteral(left.Number + right.Number, false);
		// The sum is integer only when both inputs are, so 2 + 3 stays integer while 2.5 + 1 is
		// flagged as real.
		if (left.IsInteger && right.IsInteger)
		{
			result.IsInteger = true;
		}
		stack.Push(result);
	}

	/// <summary>
	/// Same operand order and integer rule as Add: 10 then 4 gives 6, flagged integer.
	/// </summary>
	private static void Sub(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 58898);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 57951), name));
		}
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		NumberLiteral result = new NumberLiteral(left.Number - right.Number, false);
		if (left.IsInteger && right.IsInteger)
		{
			result.IsInteger = true;
		}
		stack.Push(result);
	}

	/// <summary>
	/// Same operand order and integer rule as Add: 3 then 4 gives 12, flagged integer.
	/// </summary>
	private static void Mul(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 57716);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 61953), name));
		}
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		NumberLiteral result = new NumberLiteral(left.Number * right.Number, false);
		if (left.IsInteger && right.IsInteger)
		{
			result.IsInteger = true;
		}
		stack.Push(result);
	}

	/// <summary>
	/// Always produces a real result, even when the division is exact: 6 then 2 gives 3 flagged as
	/// real.
	/// </summary>
	private static void Div(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 59868);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 62110), name));
		}
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		// A zero divisor is rejected here before dividing, so infinities never reach the stack
		// from this handler.
		if (right.Number == 0.0)
		{
			throw new RangeException2(string.Format(StringDecryptor.DecryptString("", 60897), name));
		}
		NumberLiteral result = new NumberLiteral(left.Number / right.Number, false);
		stack.Push(result);
	}

	/// <summary>
	/// Both operands are cast to int and divided, so the quotient truncates toward zero: -7 then 2
	/// gives -3, and 7.9 then 2 gives 3.
	/// </summary>
	private static void IntegerDivide(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 61613);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 59312), name));
		}
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		if (!right.IsInteger && !right.IsInteger)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 59312), name));
		}
		// Zero is tested on the double value, so a divisor such as 0.5 passes this check but
		// becomes 0 after the int cast below.
		if (right.Number == 0.0)
		{
			throw new RangeException2(string.Format(StringDecryptor.DecryptString("", 62190), name));
		}
		NumberLiteral result = new NumberLiteral((int)left.Number / (int)right.Number, true);
		stack.Push(result);
	}

	/// <summary>
	/// Uses the C# remainder on int-cast operands, whose sign follows the dividend: -7 then 2 gives
	/// -1, and 7 then -2 gives 1.
	/// </summary>
	private static void Mod(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 60778);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 57642), name));
		}
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		if (!right.IsInteger && !right.IsInteger)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 57642), name));
		}
		if (right.Number == 0.0)
		{
			throw new RangeException2(string.Format(StringDecryptor.DecryptString("", 58939), name));
		}
		NumberLiteral result = new NumberLiteral((int)left.Number % (int)right.Number, true);
		stack.Push(result);
	}

	/// <summary>
	/// Flips the sign while keeping the integer flag of the input.
	/// </summary>
	private static void Negate(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 57473);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 59805), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		NumberLiteral result = new NumberLiteral(-value.Number, value.IsInteger);
		// The negation of -2147483648 is 2147483648, one past int.MaxValue, so the result is
		// marked real to keep integer-only operators from casting it to int.
		if (value.Number == -2147483647.0 - 1.0)
		{
			result.IsInteger = false;
		}
		stack.Push(result);
	}

	/// <summary>
	/// Keeps the input's integer flag, like Negate.
	/// </summary>
	private static void Abs(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 59434);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 62531), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		NumberLiteral result = new NumberLiteral(Math.Abs(value.Number), value.IsInteger);
		// The absolute value of int.MinValue does not fit in an int, so that single input loses
		// the integer flag.
		if (value.Number == -2147483647.0 - 1.0)
		{
			result.IsInteger = false;
		}
		stack.Push(result);
	}

	/// <summary>
	/// Rounds up toward positive infinity and keeps the input flag, so 2.1 gives 3 still flagged as
	/// real; ToInteger is the operator that sets the flag.
	/// </summary>
	private static void Ceiling(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 62578);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 57656), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		NumberLiteral result = new NumberLiteral(Math.Ceiling(value.Number), value.IsInteger);
		stack.Push(result);
	}

	/// <summary>
	/// Rounds down toward negative infinity: -2.1 gives -3, keeping the input flag.
	/// </summary>
	private static void Floor(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 58153);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 62864), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		NumberLiteral result = new NumberLiteral(Math.Floor(value.Number), value.IsInteger);
		stack.Push(result);
	}

	private static void Round(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 61259);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 62935), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		// AwayFromZero sends halves outward, so 2.5 gives 3 and -2.5 gives -3, unlike the default
		// banker's rounding that would give 2 and -2.
		NumberLiteral result = new NumberLiteral(Math.Round(value.Number, MidpointRounding.AwayFromZero), value.IsInteger);
		stack.Push(result);
	}

	/// <summary>
	/// Drops the fraction toward zero: -2.7 gives -2, keeping the input flag.
	/// </summary>
	private static void Truncate(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 62172);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 59578), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		NumberLiteral result = new NumberLiteral(Math.Truncate(value.Number), value.IsInteger);
		stack.Push(result);
	}

	private static void Sqrt(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 62153);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 63510), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		// Negative inputs are rejected so Math.Sqrt never returns NaN here.
		if (value.Number < 0.0)
		{
			throw new RangeException2(string.Format(StringDecryptor.DecryptString("", 60738), name));
		}
		// Always real, even for perfect squares: 4 gives 2 flagged as real.
		NumberLiteral result = new NumberLiteral(Math.Sqrt(value.Number), false);
		stack.Push(result);
	}

	private static void Sin(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 60655);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 60700), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		// The operand is taken in degrees and converted before Math.Sin, so 90 gives 1; results
		// are floating point, so 180 gives a tiny nonzero value rather than exactly 0.
		NumberLiteral result = new NumberLiteral(Math.Sin(ToRadians(value.Number)), false);
		stack.Push(result);
	}

	private static void Cos(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 60206);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 58578), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		// Also degrees: 0 gives 1, while 90 gives about 6.1e-17 rather than exactly 0.
		NumberLiteral result = new NumberLiteral(Math.Cos(ToRadians(value.Number)), false);
		stack.Push(result);
	}

	/// <summary>
	/// The first-pushed operand is the numerator and the last-pushed the denominator, and the
	/// result is an angle in degrees in the range 0 up to but not including 360.
	/// </summary>
	private static void Atan(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 61198);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 58499), name));
		}
		NumberLiteral numerator = first as NumberLiteral;
		NumberLiteral denominator = second as NumberLiteral;
		// Atan2 has no defined direction when both inputs are zero, so that pair alone is
		// rejected.
		if (numerator.Number == 0.0 && denominator.Number == 0.0)
		{
			throw new RangeException2(string.Format(StringDecryptor.DecryptString("", 59627), name));
		}
		double angle = Math.Atan2(numerator.Number, denominator.Number);
		// Atan2 returns -180 to 180 degrees after conversion; the remainder keeps negatives
		// negative, so they are shifted up below: numerator -1 with denominator 0 gives -90, then
		// 270, while 1 with -1 gives 135 unchanged.
		angle = ToDegrees(angle) % 360.0;
		if (angle < 0.0)
		{
			angle += 360.0;
		}
		NumberLiteral result = new NumberLiteral(angle, false);
		stack.Push(result);
	}

	/// <summary>
	/// Raises the first-pushed operand to the power of the last-pushed: 2 then 10 gives 1024,
	/// always flagged real.
	/// </summary>
	private static void Exp(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 60606);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 60341), name));
		}
		NumberLiteral baseValue = first as NumberLiteral;
		NumberLiteral exponent = second as NumberLiteral;
		// A negative base is allowed only with a whole exponent, tested by subtracting the
		// int-truncated exponent: -8 with 3 gives -512, while -8 with 0.5 is rejected because
		// Math.Pow would return NaN.
		if (baseValue.Number < 0.0 && exponent.Number - (double)(int)exponent.Number != 0.0)
		{
			throw new RangeException2(string.Format(StringDecryptor.DecryptString("", 58576), name));
		}
		NumberLiteral result = new NumberLiteral(Math.Pow(baseValue.Number, exponent.Number), false);
		stack.Push(result);
	}

	private static void Ln(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 58321);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 58402), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		// Natural logarithm with no range check: Math.Log returns NaN for negative inputs and
		// negative infinity for zero, and those values are pushed as they are.
		NumberLiteral result = new NumberLiteral(Math.Log(value.Number, Math.E), false);
		stack.Push(result);
	}

	private static void Log(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 59025);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 60685), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		// Base-10 logarithm with the same behaviour as Ln at zero and below: 1000 gives 3, flagged
		// real.
		NumberLiteral result = new NumberLiteral(Math.Log10(value.Number), false);
		stack.Push(result);
	}

	private static void ToInteger(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 63036);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 60237), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		// Truncates toward zero and marks the result integer: 3.7 gives 3 and -3.7 gives -3; the
		// value is not range-checked against int.
		NumberLiteral result = new NumberLiteral(Math.Truncate(value.Number), true);
		stack.Push(result);
	}

	private static void ToReal(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 61133);
		Token operand = stack.Pop();
		if (operand.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 59129), name));
		}
		NumberLiteral value = operand as NumberLiteral;
		// Keeps the value and clears the integer flag, so 5 stays 5 but is then refused by the
		// integer-only operators.
		NumberLiteral result = new NumberLiteral(value.Number, false);
		stack.Push(result);
	}

	/// <summary>
	/// Never throws on types: two numbers compare by value, ignoring the integer flag, so 2 and 2.0
	/// are equal; two booleans compare by value; any other pairing gives false.
	/// </summary>
	private static void Equal(ItemStack stack)
	{
		Token second = stack.Pop();
		Token first = stack.Pop();
		BoolLiteral result;
		if (first.Type == Direction2.Number && second.Type == Direction2.Number)
		{
			NumberLiteral left = first as NumberLiteral;
			NumberLiteral right = second as NumberLiteral;
			result = new BoolLiteral(left.Number == right.Number);
		}
		else if (first.Type == Direction2.Boolean && second.Type == Direction2.Boolean)
		{
			BoolLiteral left = first as BoolLiteral;
			BoolLiteral right = second as BoolLiteral;
			result = new BoolLiteral(left.Value == right.Value);
		}
		else
		{
			// Mixed or non-number, non-boolean operands, for example a number and a boolean, are
			// treated as unequal instead of raising an error.
			result = new BoolLiteral(false);
		}
		stack.Push(result);
	}

	/// <summary>
	/// Mirror of Equal: the same type pairs compare by value and every other pairing gives true.
	/// </summary>
	private static void NotEqual(ItemStack stack)
	{
		Token second = stack.Pop();
		Token first = stack.Pop();
		BoolLiteral result;
		if (first.Type == Direction2.Number && second.Type == Direction2.Number)
		{
			NumberLiteral left = first as NumberLiteral;
			NumberLiteral right = second as NumberLiteral;
			result = new BoolLiteral(left.Number != right.Number);
		}
		else if (first.Type == Direction2.Boolean && second.Type == Direction2.Boolean)
		{
			BoolLiteral left = first as BoolLiteral;
			BoolLiteral right = second as BoolLiteral;
			result = new BoolLiteral(left.Value != right.Value);
		}
		else
		{
			result = new BoolLiteral(true);
		}
		stack.Push(result);
	}

	/// <summary>
	/// Numbers only, with the usual operand order: 5 then 3 gives true because 5 &gt; 3.
	/// </summary>
	private static void Greater(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 59612);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 59032), name));
		}
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		BoolLiteral result = new BoolLiteral(left.Number > right.Number);
		stack.Push(result);
	}

	/// <summary>
	/// Numbers only; equal values give true, so 3 then 3 gives true.
	/// </summary>
	private static void GreaterOrEqual(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 61720);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 63012), name));
		}
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		BoolLiteral result = new BoolLiteral(left.Number >= right.Number);
		stack.Push(result);
	}

	/// <summary>
	/// Numbers only: 2 then 3 gives true because 2 &lt; 3.
	/// </summary>
	private static void Less(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 58206);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 60943), name));
		}
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		BoolLiteral result = new BoolLiteral(left.Number < right.Number);
		stack.Push(result);
	}

	/// <summary>
	/// Numbers only; 3 then 3 gives true.
	/// </summary>
	private static void LessOrEqual(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 63547);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || second.Type != Direction2.Number)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 59155), name));
		}
		NumberLiteral left = first as NumberLiteral;
		NumberLiteral right = second as NumberLiteral;
		BoolLiteral result = new BoolLiteral(left.Number <= right.Number);
		stack.Push(result);
	}

	/// <summary>
	/// Works bitwise on two integer-flagged numbers and logically on two booleans; any other
	/// pairing, including a real such as 2.0 flagged real, throws.
	/// </summary>
	private static void And(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 60001);
		Token second = stack.Pop();
		Token first = stack.Pop();
		Token result = null;
		if (first.Type == Direction2.Number && second.Type == Direction2.Number && (first as NumberLiteral).IsInteger && (second as NumberLiteral).IsInteger)
		{
			NumberLiteral left = first as NumberLiteral;
			NumberLiteral right = second as NumberLiteral;
			// Integer path: 12 and 10 give 8.
			result = new NumberLiteral((int)left.Number & (int)right.Number, true);
		}
		else if (first.Type == Direction2.Boolean && second.Type == Direction2.Boolean)
		{
			BoolLiteral left = first as BoolLiteral;
			BoolLiteral right = second as BoolLiteral;
			// Uses the short-circuit operator, but both operands are already evaluated values, so
			// the result is plain logical AND.
			result = new BoolLiteral(left.Value && right.Value);
		}
		else
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 58759), name));
		}
		stack.Push(result);
	}

	/// <summary>
	/// Same type rules as And: 12 and 10 give 14 on the integer path.
	/// </summary>
	private static void Or(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 58529);
		Token second = stack.Pop();
		Token first = stack.Pop();
		Token result = null;
		if (first.Type == Direction2.Number && second.Type == Direction2.Number && (first as NumberLiteral).IsInteger && (second as NumberLiteral).IsInteger)
		{
			NumberLiteral left = first as NumberLiteral;
			NumberLiteral right = second as NumberLiteral;
			result = new NumberLiteral((int)left.Number | (int)right.Number, true);
		}
		else if (first.Type == Direction2.Boolean && second.Type == Direction2.Boolean)
		{
			BoolLiteral left = first as BoolLiteral;
			BoolLiteral right = second as BoolLiteral;
			result = new BoolLiteral(left.Value || right.Value);
		}
		else
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 58888), name));
		}
		stack.Push(result);
	}

	/// <summary>
	/// Same type rules as And: 12 and 10 give 6; for booleans the result is true only when exactly
	/// one is true.
	/// </summary>
	private static void Xor(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 58154);
		Token second = stack.Pop();
		Token first = stack.Pop();
		Token result = null;
		if (first.Type == Direction2.Number && second.Type == Direction2.Number && (first as NumberLiteral).IsInteger && (second as NumberLiteral).IsInteger)
		{
			NumberLiteral left = first as NumberLiteral;
			NumberLiteral right = second as NumberLiteral;
			result = new NumberLiteral((int)left.Number ^ (int)right.Number, true);
		}
		else if (first.Type == Direction2.Boolean && second.Type == Direction2.Boolean)
		{
			BoolLiteral left = first as BoolLiteral;
			BoolLiteral right = second as BoolLiteral;
			result = new BoolLiteral(left.Value ^ right.Value);
		}
		else
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 62339), name));
		}
		stack.Push(result);
	}

	/// <summary>
	/// Bitwise complement for an integer-flagged number, logical negation for a boolean, error for
	/// anything else.
	/// </summary>
	private static void Not(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 60296);
		Token operand = stack.Pop();
		Token result = null;
		if (operand.Type == Direction2.Number && (operand as NumberLiteral).IsInteger)
		{
			NumberLiteral value = operand as NumberLiteral;
			// Two's complement: 5 gives -6 and 0 gives -1.
			result = new NumberLiteral(~(int)value.Number, true);
		}
		else if (operand.Type == Direction2.Boolean)
		{
			BoolLiteral value = operand as BoolLiteral;
			result = new BoolLiteral(!value.Value);
		}
		else
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 63530), name));
		}
		stack.Push(result);
	}

	/// <summary>
	/// Shifts the first-pushed integer by the last-pushed integer: a positive count shifts left, a
	/// negative count shifts right by its magnitude, and zero leaves the value as is.
	/// </summary>
	private static void BitShift(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 60142);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Number || !(first as NumberLiteral).IsInteger || second.Type != Direction2.Number || !(second as NumberLiteral).IsInteger)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 58440), name));
		}
		NumberLiteral value = first as NumberLiteral;
		NumberLiteral shift = second as NumberLiteral;
		// The value must be positive; zero and negative integers are rejected before any shifting.
		if (value.Number <= 0.0)
		{
			throw new RangeException2(string.Format(StringDecryptor.DecryptString("", 61162), name));
		}
		// Starts as a copy of the input so that a shift count of 0 pushes the value unchanged.
		NumberLiteral result = new NumberLiteral(value.Number, true);
		if (shift.Number > 0.0)
		{
			// Left shift: 1 by 3 gives 8; C# uses only the low five bits of an int shift count, so
			// 1 by 33 gives 2.
			result.Number = (int)value.Number << (int)shift.Number;
		}
		if (shift.Number < 0.0)
		{
			// The count is negated to make it positive: 8 by -2 gives 2, an arithmetic shift on
			// the int.
			result.Number = (int)value.Number >> -(int)shift.Number;
		}
		stack.Push(result);
	}

	/// <summary>
	/// Takes no operands; pushes the boolean constant.
	/// </summary>
	private static void PushTrue(ItemStack stack)
	{
		stack.Push(new BoolLiteral(true));
	}

	private static void PushFalse(ItemStack stack)
	{
		stack.Push(new BoolLiteral(false));
	}

	/// <summary>
	/// Expects the condition below the group: the group is popped first, then the boolean.
	/// </summary>
	private static void If(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 61890);
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Boolean || second.Type != Direction2.Group)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 60341), name));
		}
		BoolLiteral condition = first as BoolLiteral;
		GroupToken body = second as GroupToken;
		// When the condition is false both popped items are simply dropped and nothing is pushed.
		if (!condition.Value)
		{
			return;
		}
		// Passes the stack and the chosen group to ExpressionFlattener.FlattenInto; the condition
		// and group are already off the stack.
		ExpressionFlattener.FlattenInto(stack, body);
	}

	/// <summary>
	/// Stack order from bottom to top is condition, then-group, else-group, so three pops take them
	/// in reverse.
	/// </summary>
	private static void IfElse(ItemStack stack)
	{
		string name = StringDecryptor.DecryptString("", 59873);
		// Popped first because it is the else branch, pushed last.
		Token third = stack.Pop();
		Token second = stack.Pop();
		Token first = stack.Pop();
		if (first.Type != Direction2.Boolean || second.Type != Direction2.Group || third.Type != Direction2.Group)
		{
			throw new CloneUnsupportedException(string.Format(StringDecryptor.DecryptString("", 57492), name));
		}
		BoolLiteral condition = first as BoolLiteral;
		GroupToken thenBody = second as GroupToken;
		GroupToken elseBody = third as GroupToken;
		// Exactly one of the two groups is passed on; the other is discarded.
		if (condition.Value)
		{
			ExpressionFlattener.FlattenInto(stack, thenBody);
		}
		else
		{
			ExpressionFlattener.FlattenInto(stack, elseBody);
		}
	}

	/// <summary>
	/// The stack-shuffling handlers below do no type checks and delegate straight to ItemStack
	/// members, so their stack-size rules are those of ItemStack.
	/// </summary>
	private static void Pop(ItemStack stack)
	{
		// The removed item is discarded.
		stack.Pop();
	}

	private static void Exchange(ItemStack stack)
	{
		stack.SwapTop();
	}

	private static void Copy(ItemStack stack)
	{
		stack.Duplicate();
	}

	private static void Dup(ItemStack stack)
	{
		stack.DuplicateTop();
	}

	private static void Index(ItemStack stack)
	{
		stack.CopyAt();
	}

	private static void Roll(ItemStack stack)
	{
		stack.Rotate();
	}

	/// <summary>
	/// Inverse of ToRadians; used by Atan to turn the Atan2 result into degrees, for example π/2
	/// gives 90.
	/// </summary>
	private static double ToDegrees(double radians)
	{
		return radians * (180.0 / Math.PI);
	}

	/// <summary>
	/// Converts the degree operands of Sin and Cos, for example 180 gives π.
	/// </summary>
	private static double ToRadians(double degrees)
	{
		return degrees * (Math.PI / 180.0);
	}
}
