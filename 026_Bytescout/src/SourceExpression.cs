/*
 * Holds a source literal, options and an optional scope, built directly or from positional
 * arguments, and turns them into a compiled expression whose element list includes the scope only
 * when present.
 */
using System;

internal class SourceExpression : Element {
    private Literal source;
    private OptionSet options;
    private Operand scope;

    public SourceExpression(Literal source, OptionSet options, Operand scope) {
        this.source = source;
        this.options = options;
        this.scope = scope;
    }

    /// <summary>
    /// Argument 0 must be a Literal or the cast throws; with only two arguments scope stays null.
    /// </summary>
    public SourceExpression(ArgumentArray arguments) {
        source = (Literal)arguments[0];
        options = OptionSet.mtw(arguments[1]);

        if (arguments.Count > 2)
            scope = Operand.lhx((ArgumentValue)arguments[2], false);
    }

    public static SourceExpression FromObject(object obj) {
        // Null comes back as null and an existing instance is returned unchanged.
        if (obj == null || obj is SourceExpression) return (SourceExpression)obj;
        if (obj is ArgumentArray) return new SourceExpression((ArgumentArray)obj);
        throw new ArgumentException(StringTable.vtj(94306) + obj.GetType().Name);
    }

    public Literal Source {
        get { return source; }
    }

    public OptionSet Options {
        get { return options; }
    }

    public Operand Scope {
        get { return scope; }
    }

    public override Expression __n5af0acca57065538ce20fc86() {
        ExpressionList list = new ExpressionList(new Element[] { source, options });

        // Scope goes after source and options, matching argument order.
        if (scope != null)
            list.lhm(new ExpressionWrapper(false, 0, scope));

        return new CompiledExpression(list);
    }
}
