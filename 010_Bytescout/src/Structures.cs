using System;
using System.Diagnostics;

/// <summary>
/// Each TextMember struct carries one string plus a Type that never changes for that struct.
/// Because these are value types, assignment, passing by value and returning from a method all copy
/// the struct. Setting Text on a copy leaves the original untouched, so an instance read out of a
/// collection or a readonly field must be written back after it is changed. Storing one in an
/// IDescribable variable boxes it into a separate copy on the heap, and later changes to the
/// unboxed original do not reach it.
/// </summary>
internal struct TextMember14 : IDescribable
{
    /// <summary>
    /// Never hides the backing field in the debugger's variable windows, so an instance shows its
    /// string once, through Text, instead of twice.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    /// <summary>
    /// The setter stores the value exactly as given, with no check. Null and empty strings are both
    /// kept. default(TextMember14), and any new array of these structs, starts with Text null.
    /// </summary>
    public string Text { get => text; set => text = value; }
    /// <summary>
    /// Type is a constant per struct and does not read Text. It is therefore valid on a default
    /// instance and costs nothing to call repeatedly.
    /// </summary>
    public Status Type => Status.TextMember14;
}

internal struct TextMember15 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember15;
}

internal struct TextMember16 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember16;
}

internal struct TextMember17 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember17;
}

internal struct TextMember18 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember18;
}

internal struct TextMember19 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember19;
}

internal struct TextMember20 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember20;
}

internal struct TextMember21 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember21;
}

internal struct TextMember22 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember22;
}

internal struct TextMember23 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember23;
}

internal struct TextMember24 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember24;
}

internal struct TextMember25 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember25;
}

internal struct TextMember26 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember26;
}

internal struct TextMember27 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember27;
}

internal struct TextMember28 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember28;
}

internal struct TextMember29 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember29;
}

internal struct TextMember30 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember30;
}

internal struct TextMember31 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember31;
}

internal struct TextMember32 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember32;
}

internal struct TextMember33 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember33;
}

internal struct TextMember34 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember34;
}

internal struct TextMember35 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember35;
}

internal struct TextMember36 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember36;
}

internal struct TextMember37 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember37;
}

internal struct TextMember38 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember38;
}

internal struct TextMember39 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember39;
}

internal struct TextMember40 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember40;
}

internal struct TextMember41 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember41;
}

internal struct TextMember42 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember42;
}

/// <summary>
/// TextMember43 is a class, unlike every other entry here, so it has reference semantics. Two
/// variables can point at one instance, and setting Text through either is seen by both. An
/// unassigned field or array slot of this type is null rather than an object with null Text, so it
/// must be created with new before Type or Text is read. Turning it back into a struct would change
/// what callers see after a copy.
/// </summary>
internal class TextMember43 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    /// <summary>
    /// Text starts null on a new TextMember43 as well. The setter accepts null and empty strings
    /// unchanged, the same as in the structs.
    /// </summary>
    public string Text
    {
        get => text; set => text = value;
    }
    /// <summary>
    /// Type does not depend on Text, so it is the same for every TextMember43 instance.
    /// </summary>
    public Status Type => Status.TextMember43;
}

internal struct TextMember44 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember44;
}

internal struct TextMember45 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember45;
}

internal struct TextMember46 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember46;
}

internal struct TextMember47 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember47;
}

internal struct TextMember48 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember48;
}

internal struct TextMember51 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember51;
}

internal struct TextMember52 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember52;
}

internal struct TextMember53 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember53;
}

internal struct TextMember54 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember54;
}

internal struct TextMember55 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember55;
}

internal struct TextMember56 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember56;
}

internal struct TextMember57 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember57;
}

internal struct TextMember58 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember58;
}

internal struct TextMember59 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember59;
}

internal struct TextMember60 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember60;
}

internal struct TextMember61 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember61;
}

internal struct TextMember62 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember62;
}

internal struct TextMember63 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember63;
}

internal struct TextMember64 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember64;
}

internal struct TextMember65 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember65;
}

internal struct TextMember66 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember66;
}

internal struct TextMember67 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember67;
}

internal struct TextMember68 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember68;
}

internal struct TextMember69 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember69;
}

internal struct TextMember70 : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember70;
}

/// <summary>
/// Type returns Status.TextMember69, the same value TextMember69 reports. Code that branches on
/// Type treats the two alike. Only a type test such as "is TextMember69Alt" tells them apart.
/// </summary>
internal struct TextMember69Alt : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember69;
}

/// <summary>
/// Type returns Status.TextMember70, shared with TextMember70. As with TextMember69Alt, only the
/// CLR type distinguishes the pair.
/// </summary>
internal struct TextMember70Alt : IDescribable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Text { get => text; set => text = value; }
    public Status Type => Status.TextMember70;
}
