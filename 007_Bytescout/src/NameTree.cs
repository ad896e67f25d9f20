/*
 * Specializes the name-tree search for string keys: leaf pairs are read from "Names" arrays, keys
 * are compared ordinally against a kid's Limits, and each value sits right after its key.
 */
using System;

internal class NameTree : NameTreeBase
{
    internal NameTree()
    {
        searchKey = "Names";
    }

    internal NameTree(PdfDictionary2 dictionary)
        : base(dictionary)
    {
        searchKey = "Names";
    }

    /// <summary>
    /// The range is inclusive at both ends, so with Limits ("a", "m") the key "m" matches; a
    /// non-string key throws ArgumentException, and non-string bounds return false.
    /// </summary>
    protected override bool IsWithinLimits(PdfArray limits, object key)
    {
        string text = key as string;
        if (text == null)
        {
            throw new ArgumentException();
        }

        PdfString lower = limits[0] as PdfString;
        PdfString upper = limits[1] as PdfString;
        if (lower != null && upper != null && string.Compare(lower.GetText(), text, StringComparison.Ordinal) <= 0 && string.Compare(upper.GetText(), text, StringComparison.Ordinal) >= 0)
        {
            return true;
        }

        return false;
    }

    protected override IChainNode FindValue(PdfArray names, object key)
    {
        if (names == null)
        {
            return null;
        }

        string text = (string)key;
        int index = 0;
        // Steps by two so only even positions are treated as keys; matching is exact and
        // case-sensitive.
        while (index < names.Count)
        {
            PdfString name = names[index] as PdfString;
            if (name != null && name.GetText() == text)
            {
                return names[index + 1];
            }

            index += 2;
        }

        return null;
    }
}
