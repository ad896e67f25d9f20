/*
 * Tests whether a text contains any or all of a list of search words and reports the earliest
 * position found. Each trimmed word is searched as a regular expression when it matches a pattern
 * from Messages.beri. Otherwise it is searched as a plain substring with invariant-culture
 * comparison, and case sensitivity follows the constructor flag.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

internal class PatternMatcher
{
    internal PatternMatcher(MatchMode aSearchWordFlags, IEnumerable<string> aWords, bool aMatchCase)
    {
        FSearchWordFlags = aSearchWordFlags;
        FWords.AddRange(aWords);
        FMatchCase = aMatchCase;
    }

    internal bool TryMatch(string aText, out int aWordIndex)
    {
        int lMatchCount = 0;
        int lMinWordIndex = int.MaxValue;
        aWordIndex = -1;
        foreach (string lWordItem in FWords)
        {
            string lWord = lWordItem.Trim();
            int lWordIndex = Regex.IsMatch(lWord, Messages.beri("", 58318)) ? MatchRegex(lWord, aText) : IndexOfWord(lWord, aText);
            if (lWordIndex > -1)
            {
                ++lMatchCount;
                lMinWordIndex = Math.Min(lWordIndex, lMinWordIndex);
            }
            // In All mode the loop stops at the first miss. In Any mode it stops at a miss once
            // some word has matched, and later words are never searched. So with words b, zz, a in
            // the text "ab", the result is 1 rather than 0.
            if (lWordIndex == -1)
            {
                if (FSearchWordFlags == MatchMode.All)
                    break;
                if (FSearchWordFlags == MatchMode.Any && lMatchCount > 0)
                    break;
            }
        }

        if (FSearchWordFlags == MatchMode.All && lMatchCount == FWords.Count || FSearchWordFlags == MatchMode.Any && lMatchCount > 0)
        {
            aWordIndex = lMinWordIndex;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Everything from the last occurrence of a closing marker is read as modifier letters that add
    /// Multiline, IgnoreCase or Singleline. IgnoreCase is also set whenever case matching is off.
    /// The text between the first character and that marker becomes the pattern.
    /// </summary>
    private int MatchRegex(string aValue, string aText)
    {
        int lIndex = aValue.LastIndexOf(Messages.beri("", 63023), StringComparison.Ordinal);
        string lModifier = aValue.Substring(lIndex);
        RegexOptions lRegexOptions = RegexOptions.None;
        if (lModifier.IndexOf(Messages.beri("", 58920), StringComparison.Ordinal) != -1)
        {
            lRegexOptions |= RegexOptions.Multiline;
        }
        if (lModifier.IndexOf(Messages.beri("", 61518), StringComparison.Ordinal) != -1 || !FMatchCase)
        {
            lRegexOptions |= RegexOptions.IgnoreCase;
        }
        int lSinglelineModifierIndex = lModifier.IndexOf(Messages.beri("", 60602), StringComparison.Ordinal);
        if (lSinglelineModifierIndex != -1)
        {
            lRegexOptions |= RegexOptions.Singleline;
        }
        aValue = aValue.Substring(1, lIndex - 1);
        Match lMatch = Regex.Match(aText, aValue, lRegexOptions);
        return lMatch.Success ? lMatch.Index : -1;
    }

    private int IndexOfWord(string aValue, string aText)
    {
        return aText.IndexOf(aValue.Trim(), FMatchCase ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase);
    }

    private readonly MatchMode FSearchWordFlags;
    private readonly List<string> FWords = new List<string>();
    private readonly bool FMatchCase;
}
