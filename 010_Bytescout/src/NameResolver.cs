/*
 * Resolves string keys in a name tree. A child is entered when the two strings in its limits
 * bracket the key in ordinal order. A leaf's names array is scanned as alternating name and value
 * entries.
 */
using System;

internal class NameResolver : ResolverBase
{
    internal NameResolver() => this.namesKey = StringDecryptor.DecryptString("", 62719);

    internal NameResolver(PdfDictionary dictionary)
      : base(dictionary)
    {
        this.namesKey = StringDecryptor.DecryptString("", 57585);
    }

    protected override bool IsMatch(PdfArray limits, object key)
    {
        if (!(key is string str))
            throw new ArgumentException(StringDecryptor.DecryptString("", 59844));
        // Ordinal comparison, so case matters: with limits (apple, mango), banana matches but
        // Banana does not, since B sorts before a.
        return limits[0] is PdfString lower && limits[1] is PdfString upper && string.Compare(lower.DecodeText(), str, StringComparison.Ordinal) <= 0 && string.Compare(upper.DecodeText(), str, StringComparison.Ordinal) >= 0;
    }

    protected override PdfObject ResolveTarget(PdfArray names, object key)
    {
        if (names == null)
            return null;
        // The cast throws InvalidCastException for a non-string key.
        string text = (string)key;
        // Steps by two because names sit at even indices, each followed by its value.
        for (int index = 0; index < names.atya; index += 2)
        {
            if (names[index] is PdfString name && name.DecodeText() == text)
                return names[index + 1];
        }
        return null;
    }
}
