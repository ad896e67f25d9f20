/*
 * Defines the token types of a parsed expression. Each subclass sets the protected kind in its
 * constructor; Type exposes it read-only, and ExpressionFlattener switches on it. Number and
 * boolean literals carry a value that Clone copies, while Clone on operator names and blocks
 * throws CloneUnsupportedException.
 */
using System.Collections.Generic;

internal class BoolLiteral : Token
{
    private bool value;

    public bool Value
    {
        get
        {
            return value;
        }
        set
        {
            this.value = value;
        }
    }

    public BoolLiteral(bool val)
    {
        kind = Direction2.Boolean;
        value = val;
    }

    public override Token Clone()
    {
        return new BoolLiteral(value);
    }
}
internal class NumberLiteral : Token
{
    private double number;
    /// <summary>
    /// Parse sets this to true for text that parses as an int; the value itself is stored as a
    /// double either way.
    /// </summary>
    private bool isInteger;
    public double Number
    {
        get
        {
            return number;
        }
        set
        {
            number = value;
        }
    }
    public bool IsInteger
    {
        get
        {
            return isInteger;
        }
        set
        {
            isInteger = value;
        }
    }
    public NumberLiteral(double val, bool integer)
    {
        kind = Direction2.Number;
        isInteger = integer;
        number = val;
    }

    public override Token Clone()
    {
        return new NumberLiteral(number,isInteger);
    }
}
internal abstract class Token
{
    protected Direction2 kind;

    public abstract Token Clone();
    public Direction2 Type
    {
        get
        {
            return kind;
        }
    }
}
internal class NameToken : Token
{
    private string name;
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }
    /// <summary>
    /// The name is stored as given; Parse creates these only for strings found in
    /// OperatorTable.OperatorNames.
    /// </summary>
    public NameToken(string Content)
    {
        kind = Direction2.Operator;
        name = Content;
    }
    public override Token Clone()
    {
        throw new CloneUnsupportedException("Can't clone operators.");
    }
}
internal class GroupToken : Token
{
    /// <summary>
    /// Child tokens in source order. The constructor keeps the list it is passed rather than a
    /// copy, so Parse can add to it after construction.
    /// </summary>
    private List<Token> items;
    public List<Token> Items
    {
        get
        {
            return items;
        }
        set
        {
            items = value;
        }
    }
    public GroupToken(List<Token> first)
    {
        kind = Direction2.Block;
        items = first;
    }
    public override Token Clone()
    {
        throw new CloneUnsupportedException("Can't clone blocks.");
    }
}
