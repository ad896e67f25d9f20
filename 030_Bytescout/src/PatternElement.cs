/*
 * Form element of kind Pattern holding a regular expression source, an optional replacement and
 * case and global switches. Matcher starts as null.
 */
using System;
using System.Text.RegularExpressions;

internal class PatternElement : FormElement
{
    internal Regex Matcher = null;
    public string Pattern;
    public string Replacement;
    public bool IgnoreCase;
    public bool IsGlobal;

    public override ElementKind Type
    {
        get
        {
            return ElementKind.Pattern;
        }
    }

    public PatternElement()
    {
    }

    public PatternElement(string pattern, bool ignoreCase, bool isGlobal)
    {
        Pattern = pattern;
        // This form sets Replacement to null explicitly, and the parameterless form leaves it null
        // by default. Only the four-argument form supplies a value.
        Replacement = null;
        IgnoreCase = ignoreCase;
        IsGlobal = isGlobal;
    }

    public PatternElement(string pattern, string replacement, bool ignoreCase, bool isGlobal)
    {
        Pattern = pattern;
        Replacement = replacement;
        IgnoreCase = ignoreCase;
        IsGlobal = isGlobal;
    }
}
