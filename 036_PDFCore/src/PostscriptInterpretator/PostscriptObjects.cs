using System;

namespace PostscriptInterpretator.PostscriptObjects
{
    internal enum PSObjectType
    {
        Numeric,
        Boolean
    }

    /// <summary>
    /// An object on the operand stack of the PostScript calculator (type 4 functions).
    /// </summary>
    internal abstract class PSObject
    {
        public abstract PSObjectType Type { get; }

        public abstract PSObject Clone();
    }

    internal class PSNumeric : PSObject
    {
        public PSNumeric(double value, bool isInteger)
        {
            Value = value;
            IsInteger = isInteger;
        }

        public double Value { get; private set; }

        public bool IsInteger { get; private set; }

        public override PSObjectType Type
        {
            get { return PSObjectType.Numeric; }
        }

        public override PSObject Clone()
        {
            return new PSNumeric(Value, IsInteger);
        }
    }

    internal class PSBoolean : PSObject
    {
        public PSBoolean(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }

        public override PSObjectType Type
        {
            get { return PSObjectType.Boolean; }
        }

        public override PSObject Clone()
        {
            return new PSBoolean(Value);
        }
    }
}

namespace PostscriptInterpretator.Exceptions
{
    internal class PSException : Exception
    {
        public PSException(string message) : base(message) { }
    }

    internal class StackUnderflowException : PSException
    {
        public StackUnderflowException(string message) : base(message) { }
    }

    internal class TypeCheckException : PSException
    {
        public TypeCheckException(string message) : base(message) { }
    }

    internal class RangeCheckException : PSException
    {
        public RangeCheckException(string message) : base(message) { }
    }

    internal class PSStackOverflowException : PSException
    {
        public PSStackOverflowException() : base("Operand stack overflow.") { }
    }
}
