/*
 * Holds a head and two operands, set directly or read from an argument array, and turns them back
 * into an expression list where Part tags 0 and 2 mark the left and right operands.
 */
using System.Collections;
using System.Collections.Generic;

internal partial class ComparisonNode : Element
{
    public ComparisonNode(Head a, Operand b, Operand c)
    {
        rootItem = a;
        leftOperand = b;
        rightOperand = c;
    }

    public ComparisonNode(ArgumentArray a)
    {
        IEnumerator b = a.GetEnumerator();
        // The first element must be an ArgumentArray for the head, or the cast throws.
        b.MoveNext();
        rootItem = new Head((ArgumentArray)b.Current);

        while (b.MoveNext())
        {
            Part c = (Part)b.Current;
            // Parts with other tags are skipped, and a repeated tag overwrites the earlier
            // operand.
            if (c.xrz == 0)
            {
                leftOperand = (Operand)c.zpg();
            }
            else if (c.xrz == 2)
            {
                rightOperand = (Operand)c.zpg();
            }
        }
    }

    public Head Root => rootItem;

    public Operand Left => leftOperand;

    public Operand Right => rightOperand;
    public override Expression __n5af0acca57065538ce20fc86()
    {
        Element[] e = new Element[1];
        e[0] = rootItem;
        ExpressionList a = new ExpressionList(e);
        if (leftOperand != null)
        {
            a.lhm(new Element[] { new Part(0, (Element)leftOperand) });
        }

        // The right operand is added even when null.
        a.lhm(new Element[] { new Part(2, (Element)rightOperand) });

        return new Result(a);
    }
}
