using System;
using System.Collections.Generic;
using System.Globalization;
using PostscriptInterpretator;
using PostscriptInterpretator.Exceptions;
using PostscriptInterpretator.PostscriptObjects;

namespace PDFCore.PostscriptInterpretator
{
    /// <summary>
    /// Runs a PDF type 4 (PostScript calculator) function: the inputs, clipped to the domain, are
    /// pushed, the procedure runs on an OperandStack, and the results are clipped to the range.
    /// </summary>
    internal class Interpretator
    {
        private double[] domain;
        private double[] range;
        private List<object> program;

        public void SetDomain(double[] domain)
        {
            this.domain = domain;
        }

        public void SetRange(double[] range)
        {
            this.range = range;
        }

        /// <summary>
        /// Parses the procedure text "{ ... }" into tokens, with nested procedures as lists.
        /// </summary>
        public void SetFunction(string function)
        {
            int position = function.IndexOf('{');
            if (position < 0)
                throw new TypeCheckException("A PostScript function must be enclosed in braces.");
            position++;
            program = ParseProcedure(function, ref position);
        }

        private static List<object> ParseProcedure(string s, ref int position)
        {
            List<object> procedure = new List<object>();
            while (position < s.Length)
            {
                char c = s[position];
                if (char.IsWhiteSpace(c)) { position++; continue; }
                if (c == '{')
                {
                    position++;
                    procedure.Add(ParseProcedure(s, ref position));
                    continue;
                }
                if (c == '}')
                {
                    position++;
                    return procedure;
                }
                int start = position;
                while (position < s.Length && !char.IsWhiteSpace(s[position]) && s[position] != '{' && s[position] != '}')
                    position++;
                procedure.Add(s.Substring(start, position - start));
            }
            return procedure;
        }

        public double[] Calculate(double[] arguments)
        {
            OperandStack stack = new OperandStack();
            for (int i = 0; i < arguments.Length; i++)
            {
                double value = arguments[i];
                if (domain != null && domain.Length >= 2 * i + 2)
                    value = Math.Min(Math.Max(value, domain[2 * i]), domain[2 * i + 1]);
                stack.Push(new PSNumeric(value, false));
            }
            Execute(program, stack);
            int count = range != null ? range.Length / 2 : stack.Length;
            double[] result = new double[count];
            for (int i = count - 1; i >= 0; i--)
            {
                double value = PopNumber(stack, "result");
                if (range != null)
                    value = Math.Min(Math.Max(value, range[2 * i]), range[2 * i + 1]);
                result[i] = value;
            }
            return result;
        }

        private static void Execute(List<object> procedure, OperandStack stack)
        {
            for (int i = 0; i < procedure.Count; i++)
            {
                object token = procedure[i];
                if (token is List<object>)
                {
                    List<object> body = (List<object>)token;
                    string next = i + 1 < procedure.Count ? procedure[i + 1] as string : null;
                    if (next == "if")
                    {
                        if (PopBoolean(stack, "if"))
                            Execute(body, stack);
                        i++;
                    }
                    else if (next == null && i + 2 < procedure.Count && procedure[i + 1] is List<object> && (procedure[i + 2] as string) == "ifelse")
                    {
                        Execute(PopBoolean(stack, "ifelse") ? body : (List<object>)procedure[i + 1], stack);
                        i += 2;
                    }
                    continue;
                }
                Operator((string)token, stack);
            }
        }

        private static void Operator(string op, OperandStack stack)
        {
            double a, b;
            switch (op)
            {
                case "true": stack.Push(new PSBoolean(true)); return;
                case "false": stack.Push(new PSBoolean(false)); return;
                case "pop": stack.Pop(); return;
                case "dup": stack.Dup(); return;
                case "exch": stack.Exch(); return;
                case "copy": stack.Copy(); return;
                case "index": stack.Index(); return;
                case "roll": stack.Roll(); return;
                case "add": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSNumeric(a + b, false)); return;
                case "sub": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSNumeric(a - b, false)); return;
                case "mul": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSNumeric(a * b, false)); return;
                case "div":
                    b = PopNumber(stack, op); a = PopNumber(stack, op);
                    if (b == 0) throw new RangeCheckException("div: division by zero.");
                    stack.Push(new PSNumeric(a / b, false)); return;
                case "idiv":
                    b = PopNumber(stack, op); a = PopNumber(stack, op);
                    if ((int)b == 0) throw new RangeCheckException("idiv: division by zero.");
                    stack.Push(new PSNumeric((int)a / (int)b, true)); return;
                case "mod":
                    b = PopNumber(stack, op); a = PopNumber(stack, op);
                    if ((int)b == 0) throw new RangeCheckException("mod: division by zero.");
                    stack.Push(new PSNumeric((int)a % (int)b, true)); return;
                case "neg": stack.Push(new PSNumeric(-PopNumber(stack, op), false)); return;
                case "abs": stack.Push(new PSNumeric(Math.Abs(PopNumber(stack, op)), false)); return;
                case "ceiling": stack.Push(new PSNumeric(Math.Ceiling(PopNumber(stack, op)), false)); return;
                case "floor": stack.Push(new PSNumeric(Math.Floor(PopNumber(stack, op)), false)); return;
                case "round": stack.Push(new PSNumeric(Math.Floor(PopNumber(stack, op) + 0.5), false)); return;
                case "truncate": stack.Push(new PSNumeric(Math.Truncate(PopNumber(stack, op)), false)); return;
                case "sqrt": stack.Push(new PSNumeric(Math.Sqrt(PopNumber(stack, op)), false)); return;
                case "sin": stack.Push(new PSNumeric(Math.Sin(PopNumber(stack, op) * Math.PI / 180), false)); return;
                case "cos": stack.Push(new PSNumeric(Math.Cos(PopNumber(stack, op) * Math.PI / 180), false)); return;
                case "atan":
                    b = PopNumber(stack, op); a = PopNumber(stack, op);
                    double angle = Math.Atan2(a, b) * 180 / Math.PI;
                    stack.Push(new PSNumeric(angle < 0 ? angle + 360 : angle, false)); return;
                case "exp": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSNumeric(Math.Pow(a, b), false)); return;
                case "ln": stack.Push(new PSNumeric(Math.Log(PopNumber(stack, op)), false)); return;
                case "log": stack.Push(new PSNumeric(Math.Log10(PopNumber(stack, op)), false)); return;
                case "cvi": stack.Push(new PSNumeric(Math.Truncate(PopNumber(stack, op)), true)); return;
                case "cvr": stack.Push(new PSNumeric(PopNumber(stack, op), false)); return;
                case "eq": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSBoolean(a == b)); return;
                case "ne": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSBoolean(a != b)); return;
                case "gt": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSBoolean(a > b)); return;
                case "ge": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSBoolean(a >= b)); return;
                case "lt": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSBoolean(a < b)); return;
                case "le": b = PopNumber(stack, op); a = PopNumber(stack, op); stack.Push(new PSBoolean(a <= b)); return;
                case "and": case "or": case "xor":
                    {
                        PSObject y = stack.Pop(), x = stack.Pop();
                        if (x is PSBoolean && y is PSBoolean)
                        {
                            bool p = ((PSBoolean)x).Value, q = ((PSBoolean)y).Value;
                            stack.Push(new PSBoolean(op == "and" ? p & q : op == "or" ? p | q : p ^ q));
                        }
                        else
                        {
                            int p = (int)((PSNumeric)x).Value, q = (int)((PSNumeric)y).Value;
                            stack.Push(new PSNumeric(op == "and" ? p & q : op == "or" ? p | q : p ^ q, true));
                        }
                        return;
                    }
                case "not":
                    {
                        PSObject x = stack.Pop();
                        if (x is PSBoolean)
                            stack.Push(new PSBoolean(!((PSBoolean)x).Value));
                        else
                            stack.Push(new PSNumeric(~(int)((PSNumeric)x).Value, true));
                        return;
                    }
                case "bitshift":
                    {
                        int shift = (int)PopNumber(stack, op), value = (int)PopNumber(stack, op);
                        stack.Push(new PSNumeric(shift >= 0 ? value << shift : value >> -shift, true));
                        return;
                    }
            }
            double number;
            if (!double.TryParse(op, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                throw new TypeCheckException("Unknown operator " + op + ".");
            stack.Push(new PSNumeric(number, op.IndexOf('.') < 0 && op.IndexOf('e') < 0 && op.IndexOf('E') < 0));
        }

        private static double PopNumber(OperandStack stack, string op)
        {
            PSNumeric n = stack.Pop() as PSNumeric;
            if (n == null)
                throw new TypeCheckException(string.Format("Operator {0}: operands has illegal types.", op));
            return n.Value;
        }

        private static bool PopBoolean(OperandStack stack, string op)
        {
            PSBoolean b = stack.Pop() as PSBoolean;
            if (b == null)
                throw new TypeCheckException(string.Format("Operator {0}: operands has illegal types.", op));
            return b.Value;
        }
    }
}
