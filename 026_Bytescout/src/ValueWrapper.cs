internal partial class ValueWrapper : Element, IWrapper
{
    public ValueWrapper(Builder a)
    {
        inner = a.lhk();
    }

    public ValueWrapper(Literal a)
    {
        inner = a;
    }

    public ValueWrapper(Expression a)
    {
        inner = a;
    }

    /// <summary>
    /// Also true when a Literal came in through the Expression constructor.
    /// </summary>
    public bool IsLiteral => inner is Literal;

    public Expression Inner => inner;

    /// <summary>
    /// Returns the held expression itself, adding no wrapping.
    /// </summary>
    public override Expression __n5af0acca57065538ce20fc86()
    {
        return inner;
    }
}
