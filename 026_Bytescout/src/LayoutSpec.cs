internal partial class LayoutSpec : ElementBase
{
    /// <summary>
    /// Returns the argument unchanged when it already is a LayoutSpec, wraps a Source in a new
    /// LayoutSpec, and throws ArgumentException for any other runtime type.
    /// </summary>
    public static LayoutSpec FromObject(object a)
    {
        LayoutSpec b = a as LayoutSpec;
        if (b != null)
        {
            return (LayoutSpec)a;
        }
        if (a is Source)
        {
            return new LayoutSpec((Source)a);
        }
        // The message joins a resource string with the full name of the argument's runtime type.
        throw new System.ArgumentException(
            string.Concat(StringResources.vtj(94087), a.GetType().FullName),
            StringResources.vtj(14339));
    }

    public KeyPart Key
    {
        get
        {
            return key;
        }
    }

    public Expression Label
    {
        get
        {
            return label;
        }
    }

    public RangeSpec Range
    {
        get
        {
            return range;
        }
    }

    public Expression Minimum
    {
        get
        {
            return minimum;
        }
    }

    public Expression Maximum
    {
        get
        {
            return maximum;
        }
    }

    public Expression DefaultValue
    {
        get
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Builds a Container whose list always begins with key, label and range in that order,
    /// followed by any bound terms and then the default value.
    /// </summary>
    public override Node __n5af0acca57065538ce20fc86()
    {
        ElementBase[] b = new ElementBase[3];
        b[0] = key;
        b[1] = label;
        b[2] = range;
        ElementList a = new ElementList(b);

        // A present minimum becomes a term tagged 0, and isAscending chooses AscendingTerm or
        // DescendingTerm.
        if (minimum != null)
        {
            if (isAscending)
            {
                a.lhm(new ElementBase[] { new AscendingTerm(false, 0, minimum) });
            }
            else
            {
                a.lhm(new ElementBase[] { new DescendingTerm(false, 0, minimum) });
            }
        }

        // A present maximum becomes a term tagged 1, but includeMaximum chooses its type, so
        // isAscending true with includeMaximum false gives an ascending minimum and a descending
        // maximum.
        if (maximum != null)
        {
            if (includeMaximum)
            {
                a.lhm(new ElementBase[] { new AscendingTerm(false, 1, maximum) });
            }
            else
            {
                a.lhm(new ElementBase[] { new DescendingTerm(false, 1, maximum) });
            }
        }

        // defaultValue is added with no null check after the bound terms, so it is always the last
        // entry.
        a.lhm(new ElementBase[] { defaultValue });

        return new Container(a);
    }
}
