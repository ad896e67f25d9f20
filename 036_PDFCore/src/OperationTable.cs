/*
 * Maps operator names to handlers, most of which pop their operands from an OperandStack, check
 * their types, compute a value and push the result onto the same stack. The static constructor
 * fills the dictionary once, with keys from StringTable, and then copies the keys into Names.
 * Execute is the entry point: it looks up a name and runs that handler. Numbers are NumberOperand
 * values holding a double Value plus an IsInteger flag, which handlers keep, clear or set on their
 * own. If and IfElse hand the chosen Block to ControlFlow.Run with the same stack, so a nested
 * block shares one stack with its caller.
 */
using System;
using System.Collections.Generic;

internal static class OperationTable
{
    /// <summary>
    /// Name-to-handler map, filled only in the static constructor. Every key must be distinct,
    /// because Dictionary.Add throws on a duplicate and the type would then fail to initialize.
    /// </summary>
    private static Dictionary<string, OperationHandler> handlers;

    /// <summary>
    /// Null until the last step of the constructor. After that it is a separate list built from the
    /// keys, so editing it does not change what Execute accepts.
    /// </summary>
    public static List<string> Names;

    static OperationTable()
    {
        handlers = new Dictionary<string, OperationHandler>();
        Names = null;
        // Registration order has no effect on lookup. If two of these StringTable entries gave the
        // same string, this constructor would throw.
        handlers.Add(StringTable.Get("", 61986), Abs);
        handlers.Add(StringTable.Get("", 57665), Add);
        handlers.Add(StringTable.Get("", 59839), Atan);
        handlers.Add(StringTable.Get("", 61177), Ceiling);
        handlers.Add(StringTable.Get("", 58649), Cos);
        handlers.Add(StringTable.Get("", 59512), ConvertToInteger);
        handlers.Add(StringTable.Get("", 61387), ConvertToReal);
        handlers.Add(StringTable.Get("", 59361), Divide);
        handlers.Add(StringTable.Get("", 58176), Exp);
        handlers.Add(StringTable.Get("", 61910), Floor);
        handlers.Add(StringTable.Get("", 62693), IntegerDivide);
        handlers.Add(StringTable.Get("", 63311), Ln);
        handlers.Add(StringTable.Get("", 57805), Log);
        handlers.Add(StringTable.Get("", 59379), Mod);
        handlers.Add(StringTable.Get("", 62676), Multiply);
        handlers.Add(StringTable.Get("", 59502), Negate);
        handlers.Add(StringTable.Get("", 57571), Round);
        handlers.Add(StringTable.Get("", 62114), Sin);
        handlers.Add(StringTable.Get("", 59366), Sqrt);
        handlers.Add(StringTable.Get("", 62497), Subtract);
        handlers.Add(StringTable.Get("", 58960), Truncate);
        handlers.Add(StringTable.Get("", 61091), And);
        handlers.Add(StringTable.Get("", 62216), BitShift);
        handlers.Add(StringTable.Get("", 58240), Equal);
        handlers.Add(StringTable.Get("", 60405), PushFalse);
        handlers.Add(StringTable.Get("", 57996), GreaterOrEqual);
        handlers.Add(StringTable.Get("", 59197), Greater);
        handlers.Add(StringTable.Get("", 62152), LessOrEqual);
        handlers.Add(StringTable.Get("", 59656), Less);
        handlers.Add(StringTable.Get("", 61535), NotEqual);
        handlers.Add(StringTable.Get("", 59455), Not);
        handlers.Add(StringTable.Get("", 58264), Or);
        handlers.Add(StringTable.Get("", 60253), PushTrue);
        handlers.Add(StringTable.Get("", 61391), Xor);
        handlers.Add(StringTable.Get("", 62660), If);
        handlers.Add(StringTable.Get("", 61190), IfElse);
        handlers.Add(StringTable.Get("", 62492), Copy);
        handlers.Add(StringTable.Get("", 62180), Dup);
        handlers.Add(StringTable.Get("", 60487), Exch);
        handlers.Add(StringTable.Get("", 60551), Index);
        handlers.Add(StringTable.Get("", 59462), PopOperand);
        handlers.Add(StringTable.Get("", 63237), Roll);
        // Built after all the Add calls, so it holds every registered name.
        Names = new List<string>(handlers.Keys);
    }

    /// <summary>
    /// Looks up the handler by exact string key. An unregistered name makes the indexer throw
    /// KeyNotFoundException before anything is popped.
    /// </summary>
    public static void Execute(OperandStack a, string b)
    {
        handlers[b](a);
    }

    /// <summary>
    /// Pops the top operand as the right-hand value and the one beneath it as the left, so pushing
    /// 2 and then 3 gives 5. Both operands are popped before the type check, so a call that throws
    /// has still consumed them.
    /// </summary>
    private static void Add(OperandStack a)
    {
        string name = StringTable.Get("", 63397);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 61380), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        var result = new NumberOperand(left.Value + right.Value, false);
        // The result is flagged integer only when both inputs are: integer 2 + integer 3 gives
        // integer 5, but 2 + 0.5 gives real 2.5.
        if (left.IsInteger && right.IsInteger)
        {
            result.IsInteger = true;
        }
        a.Push(result);
    }

    /// <summary>
    /// Operand order matters here. With 5 pushed and then 3, left is 5 and right is 3, giving 2.
    /// The integer flag follows the same both-integer rule as Add.
    /// </summary>
    private static void Subtract(OperandStack a)
    {
        string name = StringTable.Get("", 60227);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60294), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        var result = new NumberOperand(left.Value - right.Value, false);
        if (left.IsInteger && right.IsInteger)
        {
            result.IsInteger = true;
        }
        a.Push(result);
    }

    /// <summary>
    /// Same pattern as Add. Integer 4 times real 2.5 gives real 10, because one input is real even
    /// though the product is whole.
    /// </summary>
    private static void Multiply(OperandStack a)
    {
        string name = StringTable.Get("", 57559);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60583), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        var result = new NumberOperand(left.Value * right.Value, false);
        if (left.IsInteger && right.IsInteger)
        {
            result.IsInteger = true;
        }
        a.Push(result);
    }

    /// <summary>
    /// Always produces a real, even for an exact quotient: integer 6 divided by integer 3 pushes
    /// real 2.
    /// </summary>
    private static void Divide(OperandStack a)
    {
        string name = StringTable.Get("", 57587);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 62377), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        // A zero divisor raises InvalidCountException instead of yielding infinity. Both operands
        // have already been popped by then.
        if (right.Value == 0.0)
        {
            throw new InvalidCountException(string.Format(StringTable.Get("", 61440), name));
        }
        var result = new NumberOperand(left.Value / right.Value, false);
        a.Push(result);
    }

    /// <summary>
    /// Both values are cast to int, which truncates toward zero, and C# integer division also
    /// truncates toward zero. So 7 by 2 gives integer 3, and -7 by 2 gives -3.
    /// </summary>
    private static void IntegerDivide(OperandStack a)
    {
        string name = StringTable.Get("", 63673);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 59855), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        // The divisor must carry the integer flag. A real divisor such as 2.0 is rejected even
        // though its value is whole.
        if (!right.IsInteger)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 59855), name));
        }
        // This runs after the flag test, so only an integer-flagged zero divisor reaches it.
        if (right.Value == 0.0)
        {
            throw new InvalidCountException(string.Format(StringTable.Get("", 59385), name));
        }
        var result = new NumberOperand((int)left.Value / (int)right.Value, true);
        a.Push(result);
    }

    /// <summary>
    /// Uses the C# % operator on the int-cast values, so the result takes the sign of the dividend:
    /// 7 mod 3 gives 1, -7 mod 3 gives -1, and 7 mod -3 gives 1.
    /// </summary>
    private static void Mod(OperandStack a)
    {
        string name = StringTable.Get("", 60422);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 59420), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        if (!right.IsInteger)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 59420), name));
        }
        if (right.Value == 0.0)
        {
            throw new InvalidCountException(string.Format(StringTable.Get("", 60571), name));
        }
        var result = new NumberOperand((int)left.Value % (int)right.Value, true);
        a.Push(result);
    }

    /// <summary>
    /// Keeps the input's integer flag, so integer 4 becomes integer -4 and real 2.5 becomes real
    /// -2.5.
    /// </summary>
    private static void Negate(OperandStack a)
    {
        string name = StringTable.Get("", 60274);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60658), name));
        }
        var number = operand as NumberOperand;
        var result = new NumberOperand(-number.Value, number.IsInteger);
        // -2147483648 is int.MinValue, and its negation, 2147483648, does not fit in an int, so
        // this one result is flagged real instead.
        if (number.Value == -2147483648.0)
        {
            result.IsInteger = false;
        }
        a.Push(result);
    }

    /// <summary>
    /// Keeps the input's flag: integer -7 gives integer 7.
    /// </summary>
    private static void Abs(OperandStack a)
    {
        string name = StringTable.Get("", 63402);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60917), name));
        }
        var number = operand as NumberOperand;
        var result = new NumberOperand(Math.Abs(number.Value), number.IsInteger);
        // Same int.MinValue case as Negate: the absolute value 2147483648 is above int.MaxValue,
        // so the result is flagged real.
        if (number.Value == -2147483648.0)
        {
            result.IsInteger = false;
        }
        a.Push(result);
    }

    /// <summary>
    /// Keeps the input's flag, so real 2.3 becomes real 3, not integer 3. Ceiling of -2.3 is -2.
    /// </summary>
    private static void Ceiling(OperandStack a)
    {
        string name = StringTable.Get("", 59428);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 59057), name));
        }
        var number = operand as NumberOperand;
        var result = new NumberOperand(Math.Ceiling(number.Value), number.IsInteger);
        a.Push(result);
    }

    /// <summary>
    /// Floor of 2.7 is 2 and floor of -2.3 is -3. The input's flag is kept unchanged.
    /// </summary>
    private static void Floor(OperandStack a)
    {
        string name = StringTable.Get("", 61959);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 61672), name));
        }
        var number = operand as NumberOperand;
        var result = new NumberOperand(Math.Floor(number.Value), number.IsInteger);
        a.Push(result);
    }

    private static void Round(OperandStack a)
    {
        string name = StringTable.Get("", 62820);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 61427), name));
        }
        var number = operand as NumberOperand;
        // AwayFromZero moves halves outward: 2.5 gives 3 and -2.5 gives -3. Math.Round's default,
        // banker's rounding, would give 2 for 2.5.
        var result = new NumberOperand(Math.Round(number.Value, MidpointRounding.AwayFromZero), number.IsInteger);
        a.Push(result);
    }

    private static void Truncate(OperandStack a)
    {
        string name = StringTable.Get("", 61967);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60511), name));
        }
        var number = operand as NumberOperand;
        // Drops the fraction toward zero: 3.7 gives 3 and -3.7 gives -3. The flag is kept, unlike
        // ConvertToInteger, which always sets it.
        var result = new NumberOperand(Math.Truncate(number.Value), number.IsInteger);
        a.Push(result);
    }

    private static void Sqrt(OperandStack a)
    {
        string name = StringTable.Get("", 60406);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60010), name));
        }
        var number = operand as NumberOperand;
        // A negative input is rejected here, where Math.Sqrt would return NaN.
        if (number.Value < 0.0)
        {
            throw new InvalidCountException(string.Format(StringTable.Get("", 60401), name));
        }
        // The result is always real, so the square root of integer 4 is real 2.
        var result = new NumberOperand(Math.Sqrt(number.Value), false);
        a.Push(result);
    }

    private static void Sin(OperandStack a)
    {
        string name = StringTable.Get("", 63017);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 59839), name));
        }
        var number = operand as NumberOperand;
        // The input is in degrees and goes through ToRadians first, so 90 gives 1. Because of
        // floating-point rounding, sin 180 comes out as a tiny nonzero value rather than exactly
        // 0.
        var result = new NumberOperand(Math.Sin(ToRadians(number.Value)), false);
        a.Push(result);
    }

    private static void Cos(OperandStack a)
    {
        string name = StringTable.Get("", 63641);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 61198), name));
        }
        var number = operand as NumberOperand;
        // Also takes degrees: cos 0 gives 1 and cos 180 gives -1, both as reals.
        var result = new NumberOperand(Math.Cos(ToRadians(number.Value)), false);
        a.Push(result);
    }

    private static void Atan(OperandStack a)
    {
        string name = StringTable.Get("", 61926);
        // The top operand is the denominator and the one beneath it the numerator, matching the
        // order of Math.Atan2(y, x).
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60723), name));
        }
        var numerator = first as NumberOperand;
        var denominator = second as NumberOperand;
        // Math.Atan2 would quietly return 0 when both values are zero. Here that case raises
        // InvalidCountException instead.
        if (numerator.Value == 0.0 && denominator.Value == 0.0)
        {
            throw new InvalidCountException(string.Format(StringTable.Get("", 59383), name));
        }
        var num = Math.Atan2(numerator.Value, denominator.Value);
        // Maps the angle into [0, 360). Numerator -1 with denominator 0 gives -90 degrees, and %
        // 360 keeps -90, so adding 360 yields 270. Numerator 1 with denominator 1 gives 45
        // unchanged.
        num = ToDegrees(num) % 360.0;
        if (num < 0.0)
        {
            num += 360.0;
        }
        var result = new NumberOperand(num, false);
        a.Push(result);
    }

    private static void Exp(OperandStack a)
    {
        string name = StringTable.Get("", 58597);
        // The top operand is the exponent, and the one beneath it is the base.
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60597), name));
        }
        var baseValue = first as NumberOperand;
        var exponent = second as NumberOperand;
        // Rejects a negative base with a fractional exponent, a case where Math.Pow would give
        // NaN. The fraction test subtracts the int-truncated exponent: -8 with 0.5 throws, while
        // -2 with 3 gives -8.
        if (baseValue.Value < 0.0 && exponent.Value - (int)exponent.Value != 0.0)
        {
            throw new InvalidCountException(string.Format(StringTable.Get("", 61306), name));
        }
        // The result is always real: integer 2 to the power integer 3 gives real 8.
        var result = new NumberOperand(Math.Pow(baseValue.Value, exponent.Value), false);
        a.Push(result);
    }

    private static void Ln(OperandStack a)
    {
        string name = StringTable.Get("", 58722);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60392), name));
        }
        var number = operand as NumberOperand;
        // Math.Log with base Math.E is the natural logarithm. There is no domain test, so 0 gives
        // negative infinity and a negative input gives NaN, and either is pushed as a real.
        var result = new NumberOperand(Math.Log(number.Value, Math.E), false);
        a.Push(result);
    }

    private static void Log(OperandStack a)
    {
        string name = StringTable.Get("", 57380);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 61737), name));
        }
        var number = operand as NumberOperand;
        // Base-10 logarithm: 100 gives real 2. As with Ln, 0 yields negative infinity and a
        // negative input yields NaN.
        var result = new NumberOperand(Math.Log10(number.Value), false);
        a.Push(result);
    }

    private static void ConvertToInteger(OperandStack a)
    {
        string name = StringTable.Get("", 59775);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 58465), name));
        }
        var number = operand as NumberOperand;
        // Truncates toward zero and always sets the integer flag: real 3.7 becomes integer 3, and
        // -3.7 becomes integer -3.
        var result = new NumberOperand(Math.Truncate(number.Value), true);
        a.Push(result);
    }

    private static void ConvertToReal(OperandStack a)
    {
        string name = StringTable.Get("", 59769);
        Operand operand = a.Pop();
        if (operand.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 61606), name));
        }
        var number = operand as NumberOperand;
        // Keeps the value and only clears the flag: integer 5 becomes real 5.
        var result = new NumberOperand(number.Value, false);
        a.Push(result);
    }

    /// <summary>
    /// Never throws on a type mismatch, so it fetches no name for an error message. Numbers compare
    /// by Value whatever their flags, so integer 2 equals real 2.0. Booleans compare directly. Any
    /// other pairing, including a number with a boolean, pushes false.
    /// </summary>
    private static void Equal(OperandStack a)
    {
        Operand second = a.Pop();
        Operand first = a.Pop();
        BooleanOperand result = null;
        if (first.Type == ItemType.Number && second.Type == ItemType.Number)
        {
            var left = first as NumberOperand;
            var right = second as NumberOperand;
            result = new BooleanOperand(left.Value == right.Value);
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            var left = first as BooleanOperand;
            var right = second as BooleanOperand;
            result = new BooleanOperand(left.Value == right.Value);
        }
        else
        {
            result = new BooleanOperand(false);
        }
        a.Push(result);
    }

    /// <summary>
    /// Mirror of Equal: numbers compare by Value and booleans directly, and any mismatched pairing
    /// pushes true.
    /// </summary>
    private static void NotEqual(OperandStack a)
    {
        Operand second = a.Pop();
        Operand first = a.Pop();
        BooleanOperand result = null;
        if (first.Type == ItemType.Number && second.Type == ItemType.Number)
        {
            var left = first as NumberOperand;
            var right = second as NumberOperand;
            result = new BooleanOperand(left.Value != right.Value);
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            var left = first as BooleanOperand;
            var right = second as BooleanOperand;
            result = new BooleanOperand(left.Value != right.Value);
        }
        else
        {
            result = new BooleanOperand(true);
        }
        a.Push(result);
    }

    /// <summary>
    /// Numbers only. With 3 pushed and then 5, this tests 3 &gt; 5 and pushes false.
    /// </summary>
    private static void Greater(OperandStack a)
    {
        string name = StringTable.Get("", 57406);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 57962), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        var result = new BooleanOperand(left.Value > right.Value);
        a.Push(result);
    }

    /// <summary>
    /// Same operand order as Greater: 5 then 5 pushes true.
    /// </summary>
    private static void GreaterOrEqual(OperandStack a)
    {
        string name = StringTable.Get("", 58966);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 63182), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        var result = new BooleanOperand(left.Value >= right.Value);
        a.Push(result);
    }

    /// <summary>
    /// 3 then 5 tests 3 &lt; 5 and pushes true. Integer and real values compare freely.
    /// </summary>
    private static void Less(OperandStack a)
    {
        string name = StringTable.Get("", 61259);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 57614), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        var result = new BooleanOperand(left.Value < right.Value);
        a.Push(result);
    }

    /// <summary>
    /// 5 then 5 pushes true. A boolean operand throws, unlike in Equal.
    /// </summary>
    private static void LessOrEqual(OperandStack a)
    {
        string name = StringTable.Get("", 60674);
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 60565), name));
        }
        var left = first as NumberOperand;
        var right = second as NumberOperand;
        var result = new BooleanOperand(left.Value <= right.Value);
        a.Push(result);
    }

    /// <summary>
    /// Works by operand type. Two integer-flagged numbers give a bitwise result and two booleans
    /// give a logical one. A real, or a number paired with a boolean, throws.
    /// </summary>
    private static void And(OperandStack a)
    {
        string name = StringTable.Get("", 61832);
        Operand second = a.Pop();
        Operand first = a.Pop();
        Operand result = null;
        if (first.Type == ItemType.Number && second.Type == ItemType.Number && ((NumberOperand)first).IsInteger && ((NumberOperand)second).IsInteger)
        {
            var left = first as NumberOperand;
            var right = second as NumberOperand;
            // 12 and 10 gives 8 (binary 1100 & 1010 = 1000).
            result = new NumberOperand((int)left.Value & (int)right.Value, true);
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            var left = first as BooleanOperand;
            var right = second as BooleanOperand;
            // On bools, & evaluates both sides. Both operands have already been popped in any
            // case.
            result = new BooleanOperand(left.Value & right.Value);
        }
        else
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 62744), name));
        }
        a.Push(result);
    }

    private static void Or(OperandStack a)
    {
        string name = StringTable.Get("", 61174);
        Operand second = a.Pop();
        Operand first = a.Pop();
        Operand result = null;
        if (first.Type == ItemType.Number && second.Type == ItemType.Number && ((NumberOperand)first).IsInteger && ((NumberOperand)second).IsInteger)
        {
            var left = first as NumberOperand;
            var right = second as NumberOperand;
            // 12 or 10 gives 14 (1100 | 1010 = 1110). The same type rules as And apply.
            result = new NumberOperand((int)left.Value | (int)right.Value, true);
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            var left = first as BooleanOperand;
            var right = second as BooleanOperand;
            result = new BooleanOperand(left.Value | right.Value);
        }
        else
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 62906), name));
        }
        a.Push(result);
    }

    private static void Xor(OperandStack a)
    {
        string name = StringTable.Get("", 57424);
        Operand second = a.Pop();
        Operand first = a.Pop();
        Operand result = null;
        if (first.Type == ItemType.Number && second.Type == ItemType.Number && ((NumberOperand)first).IsInteger && ((NumberOperand)second).IsInteger)
        {
            var left = first as NumberOperand;
            var right = second as NumberOperand;
            // 12 xor 10 gives 6 (1100 ^ 1010 = 0110). On booleans, true xor true gives false.
            result = new NumberOperand((int)left.Value ^ (int)right.Value, true);
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            var left = first as BooleanOperand;
            var right = second as BooleanOperand;
            result = new BooleanOperand(left.Value ^ right.Value);
        }
        else
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 61012), name));
        }
        a.Push(result);
    }

    private static void Not(OperandStack a)
    {
        string name = StringTable.Get("", 61865);
        Operand operand = a.Pop();
        Operand result = null;
        // The integer branch is tried first. A real falls through to the else branch, where the
        // boolean check rejects it.
        if (operand.Type == ItemType.Number && ((NumberOperand)operand).IsInteger)
        {
            var number = operand as NumberOperand;
            // Two's-complement bitwise NOT: 5 becomes -6 and 0 becomes -1.
            result = new NumberOperand(~(int)number.Value, true);
        }
        else
        {
            if (operand.Type != ItemType.Boolean)
            {
                throw new InvalidOperandException(string.Format(StringTable.Get("", 60670), name));
            }
            var flag = operand as BooleanOperand;
            result = new BooleanOperand(!flag.Value);
        }
        a.Push(result);
    }

    private static void BitShift(OperandStack a)
    {
        string name = StringTable.Get("", 60202);
        // The top operand is the shift count and the one beneath it is the value. Both must be
        // integer-flagged numbers.
        Operand second = a.Pop();
        Operand first = a.Pop();
        if (first.Type != ItemType.Number || !((NumberOperand)first).IsInteger || second.Type != ItemType.Number || !((NumberOperand)second).IsInteger)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 62954), name));
        }
        var value = first as NumberOperand;
        var shift = second as NumberOperand;
        // The value must be strictly positive, so 0 or a negative value raises
        // InvalidCountException.
        if (value.Value <= 0.0)
        {
            throw new InvalidCountException(string.Format(StringTable.Get("", 59766), name));
        }
        // Starts as a copy of the value, so a shift count of zero pushes the value unchanged.
        var result = new NumberOperand(value.Value, true);
        if (shift.Value > 0.0)
        {
            // A positive count shifts left: 1 shifted by 3 gives 8. C# uses only the low five bits
            // of an int shift count, so a count of 33 acts as 1.
            result.Value = (int)value.Value << (int)shift.Value;
        }
        if (shift.Value < 0.0)
        {
            // A negative count shifts right by its magnitude: 16 shifted by -2 gives 4. The value
            // here is always positive, so the vacated bits fill with zeros.
            result.Value = (int)value.Value >> -(int)shift.Value;
        }
        a.Push(result);
    }

    /// <summary>
    /// Takes no operands and cannot fail, so it fetches no name.
    /// </summary>
    private static void PushTrue(OperandStack a)
    {
        a.Push(new BooleanOperand(true));
    }

    private static void PushFalse(OperandStack a)
    {
        a.Push(new BooleanOperand(false));
    }

    /// <summary>
    /// The block is on top and the condition beneath it. Both are popped and type-checked before
    /// anything runs.
    /// </summary>
    private static void If(OperandStack a)
    {
        string name = StringTable.Get("", 59582);
        Operand blockOperand = a.Pop();
        Operand conditionOperand = a.Pop();
        if (conditionOperand.Type != ItemType.Boolean || blockOperand.Type != ItemType.Block)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 58044), name));
        }
        var condition = conditionOperand as BooleanOperand;
        var block = blockOperand as Block;
        if (condition.Value)
        {
            // The block runs on this same stack, so whatever it pushes stays for the caller. A
            // false condition leaves the stack with both operands removed and nothing added.
            ControlFlow.Run(a, block);
        }
    }

    /// <summary>
    /// Expects, from bottom to top, a condition, a then-block and an else-block. All three are
    /// popped and checked before exactly one block runs on the same stack.
    /// </summary>
    private static void IfElse(OperandStack a)
    {
        string name = StringTable.Get("", 61929);
        Operand elseOperand = a.Pop();
        Operand thenOperand = a.Pop();
        Operand conditionOperand = a.Pop();
        if (conditionOperand.Type != ItemType.Boolean || thenOperand.Type != ItemType.Block || elseOperand.Type != ItemType.Block)
        {
            throw new InvalidOperandException(string.Format(StringTable.Get("", 61527), name));
        }
        var condition = conditionOperand as BooleanOperand;
        var thenBlock = thenOperand as Block;
        var elseBlock = elseOperand as Block;
        if (condition.Value)
        {
            ControlFlow.Run(a, thenBlock);
        }
        else
        {
            ControlFlow.Run(a, elseBlock);
        }
    }

    /// <summary>
    /// Discards the top operand without checking its type.
    /// </summary>
    private static void PopOperand(OperandStack a)
    {
        a.Pop();
    }

    /// <summary>
    /// Moves nothing itself. The swap is done entirely by OperandStack.SwapTop on this stack.
    /// </summary>
    private static void Exch(OperandStack a)
    {
        a.SwapTop();
    }

    private static void Dup(OperandStack a)
    {
        a.CloneTop();
    }

    private static void Copy(OperandStack a)
    {
        a.DuplicateTopN();
    }

    private static void Index(OperandStack a)
    {
        a.PickItem();
    }

    private static void Roll(OperandStack a)
    {
        a.RollItems();
    }

    /// <summary>
    /// Multiplies by 180/π, so π/2 radians gives 90 degrees. Atan uses it to return its angle in
    /// degrees.
    /// </summary>
    private static double ToDegrees(double a)
    {
        return a * 57.29577951308232;
    }

    /// <summary>
    /// Multiplies by π/180, so 180 degrees gives π radians. Sin and Cos use it so their inputs are
    /// in degrees.
    /// </summary>
    private static double ToRadians(double a)
    {
        return a * 0.017453292519943295;
    }

    /// <summary>
    /// The signature every registered handler shares: it works on the given stack in place and
    /// returns nothing, since results go back onto that stack.
    /// </summary>
    private delegate void OperationHandler(OperandStack stack);
}
