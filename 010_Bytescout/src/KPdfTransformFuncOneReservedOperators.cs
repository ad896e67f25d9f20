/// <summary>
/// Exception types for parsing and evaluating expressions, all deriving from ExpressionException so
/// callers can catch one base type. Each subclass only passes a message to the base constructor,
/// and DefaultExpressionException always uses the fixed text "Invalid evaluation result."
/// </summary>
internal class ExpressionException : System.Exception
{
    public ExpressionException(string ex)
        : base(ex)
    {
    }
}
internal class DefaultExpressionException : ExpressionException
{
    public DefaultExpressionException() : base("Invalid evaluation result.")
    { }
}
internal class RangeException2 : ExpressionException
{
    public RangeException2(string details) : base(details)
    { }
}
internal class EvaluationException : ExpressionException
{
    public EvaluationException(string ex)
        : base(ex)
    {
    }
}
internal class SyntaxException : ExpressionException
{
    public SyntaxException(string str)
        : base(str)
    {
    }
}
internal class CloneUnsupportedException : ExpressionException
{
    public CloneUnsupportedException(string ex)
        : base(ex)
    { }
}
internal class TokenException : ExpressionException
{
    public TokenException(string ex)
        : base(ex)
    { }
}
