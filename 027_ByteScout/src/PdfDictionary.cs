/*
 * Parses the text of a PDF dictionary into string keys and raw string values, and answers typed
 * questions about the entries. The constructor runs Parse once; each value is stored as its
 * unparsed source text, and nested dictionaries, arrays and strings are kept whole. Typed
 * properties read from the table on first use and cache the result in a field, with -1 or null
 * meaning "not read yet". The overridden Add clears every cache, so entries added later are seen
 * by those properties. DecodeParms uses ReadDictionary to split an array of dictionaries and
 * builds a new PDFDictionary from each piece.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PDFCore.Utils;

namespace PDFCore
{
/// <summary>
/// Keys and values are both strings; a value holds the raw PDF text of the entry, such as "5 0 R",
/// "/FlateDecode" or "&lt;&lt;/K -1&gt;&gt;".
/// </summary>
internal class PDFDictionary : Hashtable
{
    private int firstOffset;
    /// <summary>
    /// For the int-backed properties, -1 means "not read yet"; for the is* flags, -1 is unknown, 0
    /// false and 1 true.
    /// </summary>
    private int predictor = -1;
    private int bitsPerComponent = -1;
    private int colors = -1;
    private string name = null;
    private string alternateName = null;
    private PDFDictionary[] decodeParams = null;
    private string colorSpace = null;
    private int previous = -1;
    private int isTransparencyGroup = -1;
    private int isForm = -1;
    private int isImage = -1;
    private int isEmbeddedFile = -1;
    private int isCatalog = -1;
    private int isFileSpec = -1;
    private int earlyChange = -1;
    /// <summary>
    /// Gives a string-typed view of the table; casting the key to object reaches Hashtable's own
    /// indexer, which returns null for a missing key.
    /// </summary>
    public string this[string s]
    {
        get { return (string)this[(object)s]; }
        set { this[(object)s] = (object)value; }
    }
    public bool IsEncrypted
    {
        // Only the presence of /Encrypt is checked; its value is not read.
        get { return this["/Encrypt"] != null; }
    }
    /// <summary>
    /// Reads /First, or /F when /First is absent, and caches the parsed number; with neither key it
    /// returns -1 and caches nothing, so a later call checks again.
    /// </summary>
    public int First
    {
        get
        {
            if (firstOffset == -1)
            {
                string s = this["/First"] ?? this["/F"];
                if (s == null)
                    return -1;
                PDFUtils.TryIntParseFast(s, ref firstOffset);
            }
            return firstOffset;
        }
    }
    public string Name
    {
        get
        {
            if (name == null)
                name = this["/Name"];
            return name;
        }
    }
    public string AlternateName
    {
        get
        {
            if (alternateName == null)
            {
                string s = this["/Alternate"];
                if (s == null) s = this["/A"];
                alternateName = s;
            }
            return alternateName;
        }
    }
    /// <summary>
    /// Builds one PDFDictionary per decode-parameter set; when the key is absent it returns null
    /// without caching.
    /// </summary>
    public PDFDictionary[] DecodeParms
    {
        get
        {
            if (decodeParams == null)
            {
                List<PDFDictionary> list = new List<PDFDictionary>();
                string s = this["/DecodeParms"] ?? this["/DP"];
                if (s == null)
                    return null;
                if (PDFUtils.StartsWith(s, '['))
                {
                    // Removes the first and last characters, assumed to be the brackets, so "[null
                    // <</Predictor 12>>]" becomes "null <</Predictor 12>>".
                    s = s.Substring(1, s.Length - 2).Trim();
                    while (s.Length > 0)
                    {
                        int d;
                        // d comes back as the index where that dictionary ended, so for "null
                        // <</Predictor 12>>" the first call returns "<<>>" with d = 3, and the
                        // remainder " <</Predictor 12>>" is read next.
                        string text = ReadDictionary(s, out d);
                        list.Add(new PDFDictionary(text));
                        // Stops once the last dictionary ends at the final character, since
                        // Substring(d + 1) would leave nothing to read.
                        if (d >= s.Length - 1)
                            break;
                        s = s.Substring(d + 1);
                    }
                }
                else
                    list.Add(new PDFDictionary(s));
                decodeParams = list.ToArray();
            }
            return decodeParams;
        }
    }
    public int Predictor
    {
        get
        {
            if (predictor == -1)
            {
                string s = this["/Predictor"] ?? (this["/P"]);
                if (s == null)
                    return -1;
                PDFUtils.TryIntParseFast(s, ref predictor);
            }
            return predictor;
        }
    }
    /// <summary>
    /// An absent /BitsPerComponent or /BPC is cached as 8 rather than -1.
    /// </summary>
    public int BitsPerComponent
    {
        get
        {
            if (bitsPerComponent == -1)
            {
                string s = this["/BitsPerComponent"] ?? this["/BPC"];
                if (s == null)
                {
                    bitsPerComponent = 8;
                    return bitsPerComponent;
                }
                PDFUtils.TryIntParseFast(s, ref bitsPerComponent);
            }
            return bitsPerComponent;
        }
    }
    public int Colors
    {
        get
        {
            if (colors == -1)
            {
                string s = this["/Colors"] ?? this["/C"];
                if (s == null)
                    return -1;
                PDFUtils.TryIntParseFast(s, ref colors);
            }
            return colors;
        }
    }
    /// <summary>
    /// An entry under /MyAltColorSpace takes precedence over /ColorSpace and /CS; ToString and
    /// DumpEntries leave that key out.
    /// </summary>
    public string ColorSpace
    {
        get
        {
            if (colorSpace == null)
            {
                string s = this["/MyAltColorSpace"] ?? (this["/ColorSpace"] ?? this["/CS"]);
                colorSpace = s;
            }
            return colorSpace;
        }
    }
    public int Previous
    {
        get
        {
            if (previous == -1)
            {
                string s = this["/Prev"] ?? this["/Previous"];
                if (s == null)
                    return -1;
                PDFUtils.TryIntParseFast(s, ref previous);
            }
            return previous;
        }
    }
    /// <summary>
    /// Caches the result of an exact match of /Type against /Group and /Subtype against
    /// /Transparency as 0 or 1.
    /// </summary>
    public bool IsTransparencyGroup
    {
        get
        {
            if (isTransparencyGroup == -1)
                isTransparencyGroup = IsType("/Group") && IsSubtype("/Transparency") ? 1 : 0;
            return isTransparencyGroup == 1;
        }
    }
    public bool IsForm
    {
        get
        {
            if (isForm == -1)
                isForm = IsSubtype("/Form") ? 1 : 0;
            return isForm == 1;
        }
    }
    public bool IsImage
    {
        get
        {
            if (isImage == -1)
                isImage = IsSubtype("/Image") ? 1 : 0;
            return isImage == 1;
        }
    }
    public bool IsEmbeddedFile
    {
        get
        {
            if (isEmbeddedFile == -1)
                isEmbeddedFile = IsType("/EmbeddedFile") ? 1 : 0;
            return isEmbeddedFile == 1;
        }
    }
    public bool IsCatalog
    {
        get
        {
            if (isCatalog == -1)
                isCatalog = IsType("/Catalog") ? 1 : 0;
            return isCatalog == 1;
        }
    }
    public bool IsFileSpec
    {
        get
        {
            if (isFileSpec == -1)
                isFileSpec = IsType("/Filespec") ? 1 : 0;
            return isFileSpec == 1;
        }
    }
    /// <summary>
    /// Compares the whole /Type value, falling back to /T, so "/Catalog" matches but "/Catalog " or
    /// "Catalog" do not.
    /// </summary>
    public bool IsType(string a)
    {
        string s = this["/Type"] ?? this["/T"];
        if (s == null)
            return false;
        return s == a;
    }
    public bool IsSubtype(string a)
    {
        string s = this["/Subtype"] ?? this["/S"];
        if (s == null)
            return false;
        return s == a;
    }
    /// <summary>
    /// An absent /EarlyChange counts as true (cached as 1); otherwise only a parsed value of
    /// exactly 1 gives true.
    /// </summary>
    public bool EarlyChange
    {
        get
        {
            if (earlyChange == -1)
            {
                string s = (this["/EarlyChange"]);
                if (s == null)
                    earlyChange = 1;
                else
                    PDFUtils.TryIntParseFast(s, ref earlyChange);
            }
            return earlyChange == 1;
        }
    }
    public PDFDictionary(string a)
    {
        Parse(a);
    }
    public void Refresh()
    {
    }
    /// <summary>
    /// Rebuilds dictionary text from the entries in Hashtable enumeration order, which need not
    /// match the order in the source text.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<<");
        foreach (DictionaryEntry entry in this)
        {
            if ((string)entry.Key != "/MyAltColorSpace")
            {
                // A value that starts with a name follows its key directly, as "/Type/XObject";
                // any other value gets a separating space, as "/Length 12".
                if (PDFUtils.StartsWith((string)entry.Value, '/'))
                    sb.Append((string)entry.Key + (string)entry.Value);
                else
                    sb.Append((string)entry.Key + " " + (string)entry.Value);
            }
        }
        sb.Append(">>");
        return sb.ToString();
    }
    /// <summary>
    /// Writes one "key : value" line per entry, again in Hashtable order.
    /// </summary>
    public string DumpEntries()
    {
        StringBuilder sb = new StringBuilder();
        foreach (DictionaryEntry entry in this)
        {
            if ((string)entry.Key != "/MyAltColorSpace")
                sb.Append(entry.Key?.ToString() + " : " + entry.Value?.ToString() + "\r\n");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Resets every cached property to its unread state before storing, so later reads see the new
    /// entry.
    /// </summary>
    public override void Add(object key, object value)
    {
        firstOffset = -1;
        predictor = -1;
        bitsPerComponent = -1;
        colors = -1;
        name = null;
        alternateName = null;
        decodeParams = null;
        colorSpace = null;
        previous = -1;
        isTransparencyGroup = -1;
        isForm = -1;
        isImage = -1;
        isEmbeddedFile = -1;
        isCatalog = -1;
        isFileSpec = -1;
        earlyChange = -1;
        base.Add(key, value);
    }
    /// <summary>
    /// When the source text repeats a key, the first occurrence is kept and later ones are ignored.
    /// </summary>
    void AddIfMissing(string a, string b)
    {
        if (!ContainsKey((object)a))
            Add((object)a, (object)b);
    }
    /// <summary>
    /// Outside collects the characters of a key; Inside collects the characters of its value until
    /// the value's brackets balance.
    /// </summary>
    private enum ParseState
    {
        Outside,
        Inside,
    }
    /// <summary>
    /// Copies one "&lt;&lt;...&gt;&gt;" dictionary from the start of s, skipping text before the
    /// first '&lt;', and sets d to the index of its last '&gt;'. Literal strings inside are copied
    /// with their escaped parentheses and backslashes rewritten as octal.
    /// </summary>
    static string ReadDictionary(string s, out int d)
    {
        StringBuilder sb = new StringBuilder();
        int angleBracketCount = -1;
        bool pending_rab = false;
        bool pending_lab = false;
        char c = ' ';
        int roundBracketsCount = 0;
        string prefix = "";
        for (d = 0; d <= s.Length - 1; ++d)
        {
            char last_c = c;
            c = s[d];
            // Until the first '<' is seen, characters go to prefix; a prefix ending in "null"
            // means the array slot holds no dictionary, and an empty one is returned with d on the
            // final 'l'.
            if (angleBracketCount == -1)
            {
                if (c != '<')
                {
                    prefix += c;
                    if (PDFUtils.EndsWith(prefix, "null"))
                    {
                        return "<<>>";
                    }
                    continue;
                }
                angleBracketCount = 0;
            }
            // Only two '<' in a row raise the nesting depth, so a single '<' of a hex string does
            // not count; brackets inside a literal string are ignored here.
            if (c == '<' && roundBracketsCount == 0)
            {
                sb.Append(c);
                pending_rab = false;
                if (pending_lab)
                {
                    angleBracketCount++;
                    pending_lab = false;
                }
                else
                    pending_lab = true;
                continue;
            }
            else if (c == '>' && roundBracketsCount == 0)
            {
                sb.Append(c);
                pending_lab = false;
                // The second of two '>' in a row closes one level; on reaching depth 0 the loop
                // breaks, leaving d on that '>'.
                if (pending_rab)
                {
                    angleBracketCount--;
                    pending_rab = false;
                    if (angleBracketCount == 0)
                        break;
                }
                else
                    pending_rab = true;
                continue;
            }
            else
            {
                pending_lab = false;
                pending_rab = false;
                if (roundBracketsCount > 0)
                {
                    if (c == ')' && last_c != '\\')
                    {
                        roundBracketsCount--;
                        sb.Append(c);
                        continue;
                    }
                    if (c == ')' && last_c == '\\')
                    {
                        // The backslash before ')' was already copied as an ordinary character, so
                        // "\)" becomes "\051" and does not close the string.
                        sb.Append("051");
                        continue;
                    }
                    if (c == '(' && last_c == '\\')
                    {
                        sb.Append("050");
                        continue;
                    }
                    if (c == '\\' && last_c == '\\')
                    {
                        // Resetting c means the next character does not see a backslash before it,
                        // so after "\\" a following ')' still closes the string.
                        sb.Append("134");
                        c = ' ';
                        continue;
                    }
                    // Characters outside printable ASCII become a backslash and their octal code
                    // padded to three digits; a line feed (10, octal 12) becomes "\012".
                    if (c < ' ' || c > '~')
                    {
                        int b = (int)c;
                        sb.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString(b, 8))));
                        continue;
                    }
                    sb.Append(c);
                    continue;
                }
                // A '(' outside any string opens one; it is then copied by the Append below.
                if (c == '(')
                    roundBracketsCount++;
                // Outside strings, line breaks and tabs are turned into spaces so the dictionary
                // text stays on one line.
                if (c == '\r' || c == '\n' || c == '\t')
                {
                    sb.Append(' ');
                    continue;
                }
                sb.Append(c);
            }
        }
        return sb.ToString();
    }
    /// <summary>
    /// "First" follows Hashtable enumeration order, not the order of keys in the source; null is
    /// returned for an empty table or a value that is not a string.
    /// </summary>
    internal string GetFirstOrDefaultValue()
    {
        IEnumerator e = base.Values.GetEnumerator();
        if (!e.MoveNext())
            return null;
        return e.Current as string;
    }
    internal string GetFirstKey()
    {
        IEnumerator e = base.Keys.GetEnumerator();
        if (!e.MoveNext())
            return null;
        return e.Current as string;
    }
    /// <summary>
    /// Walks the text once, building a key in the Outside state and its value in the Inside state.
    /// Counters track open dictionaries, arrays, literal strings and hex strings, and a pair is
    /// stored only when all four are balanced. For "&lt;&lt;/Type/XObject/Length 12&gt;&gt;" this
    /// stores "/Type" = "/XObject" and "/Length" = "12".
    /// </summary>
    private void Parse(string a)
    {
        int dictionaryCount = 0;
        int arrayCount = 0;
        int roundBracketCount = 0;
        int angleBracketCount = 0;
        ParseState state = ParseState.Outside;
        StringBuilder key = new StringBuilder();
        StringBuilder value = new StringBuilder();
        for (int j = 0; j < a.Length; ++j)
        {
            if (state == ParseState.Outside)
            {
                // Whitespace and NUL before a key are skipped.
                if (((a[j] == ' ' || a[j] == '\r' || a[j] == '\n' || a[j] == 0) && key.Length == 0))
                    continue;
                // The opening "<<" of the whole dictionary is stepped over while no key has
                // started.
                if (a[j] == '<' && a[j + 1] == '<' && key.Length == 0)
                {
                    ++j;
                    continue;
                }
                else if (a[j] == '>' && (j == a.Length - 1 || (j < a.Length && a[j + 1] == '>')))
                {
                    // With no key pending, the closing ">>" of the whole dictionary is skipped.
                    if (key.Length == 0)
                    {
                        ++j;
                        continue;
                    }
                }
                else if (a[j] == '<' && a[j + 1] == '<')
                {
                    // A nested dictionary value starts right after its key, as in
                    // "/DecodeParms<<".
                    state = ParseState.Inside;
                    value.Length = 0;
                    value.Append("<<");
                    ++j;
                    dictionaryCount++;
                    continue;
                }
                else if ((a[j] == ' ' || a[j] == '\r' || a[j] == '\n') && key.Length > 0)
                {
                    // Whitespace after a key starts the value; the value's own first character is
                    // handled in the Inside state.
                    state = ParseState.Inside;
                    value.Length = 0;
                    continue;
                }
                else if (a[j] == '(' && !(j > 0 && a[j - 1] == '/'))
                {
                    // A '(' directly after '/' is kept as part of the key; any other '(' opens a
                    // literal string value.
                    state = ParseState.Inside;
                    roundBracketCount++;
                    value.Length = 0;
                    value.Append("(");
                    continue;
                }
                else if (a[j] == '<')
                {
                    state = ParseState.Inside;
                    ++angleBracketCount;
                    value.Length = 0;
                    value.Append("<");
                    continue;
                }
                else if (a[j] == '[')
                {
                    state = ParseState.Inside;
                    arrayCount++;
                    value.Length = 0;
                    value.Append("[");
                    continue;
                }
                else if (a[j] == '/' && key.Length > 0)
                {
                    // A '/' after a key starts a name value; a '/' with no key yet is the first
                    // character of a key.
                    state = ParseState.Inside;
                    value.Length = 0;
                    value.Append("/");
                    continue;
                }
                // Any other character, including the leading '/', extends the key.
                key.Append(a[j]);
                continue;
            }
            // Escaped parentheses inside a literal string become octal escapes so they do not
            // change roundBracketCount; an escaped backslash is copied as a pair, so the character
            // after it is not read as escaped. A backslash before a line break is a line
            // continuation and is dropped with the break.
            if (roundBracketCount > 0 && a[j] == '\\')
            {
                if (a[j + 1] == '\\')
                {
                    value.Append("\\\\");
                    ++j;
                    continue;
                }
                if (a[j + 1] == ')')
                {
                    value.Append("\\051");
                    ++j;
                    continue;
                }
                if (a[j + 1] == '(')
                {
                    value.Append("\\050");
                    ++j;
                    continue;
                }
                if (a[j + 1] == '\r' || a[j + 1] == '\n')
                {
                    ++j;
                    continue;
                }
            }
            // A single '>' closes a hex string; when nothing else is open, the value is stored and
            // parsing returns to keys.
            if (a[j] == '>' && (j == a.Length - 1 || (j < a.Length - 1 && a[j + 1] != '>')))
            {
                if (angleBracketCount > 0 && roundBracketCount == 0)
                {
                    angleBracketCount--;
                    if (roundBracketCount == 0 && arrayCount == 0 && angleBracketCount == 0 && dictionaryCount == 0)
                    {
                        value.Append(a[j]);
                        AddIfMissing(key.ToString(), value.ToString().Trim());
                        key.Length = 0;
                        value.Length = 0;
                        state = ParseState.Outside;
                        continue;
                    }
                }
            }
            // Outside literal strings, "<<" opens a nested dictionary inside the current value.
            if (a[j] == '<' && a[j + 1] == '<' && roundBracketCount == 0)
            {
                dictionaryCount++;
                ++j;
                value.Append("<<");
                continue;
            }
            else if (a[j] == '>' && (j == a.Length - 1 || (j < a.Length && a[j + 1] == '>')))
            {
                if (roundBracketCount == 0)
                {
                    if (angleBracketCount > 0)
                    {
                        // With a hex string open, count the '>' after this pair; an odd count
                        // means the first '>' closes the hex string. For "<AB>>>" the count is 1,
                        // giving ">" for the hex string and ">>" for the dictionary.
                        int count = 0;
                        for (; j + 2 + count < a.Length && a[j + 2 + count] == '>'; ++count) ;
                        if (count % 2 != 0)
                        {
                            value.Append(">");
                            angleBracketCount--;
                            ++j;
                        }
                    }
                    if (dictionaryCount > 0)
                    {
                        value.Append(">>");
                        dictionaryCount--;
                    }
                    // This also ends a plain value at the dictionary's closing ">>": for "/Length
                    // 12>>", "12" is stored.
                    if (dictionaryCount == 0 && arrayCount == 0)
                    {
                        AddIfMissing(key.ToString(), value.ToString().Trim());
                        key.Length = 0;
                        value.Length = 0;
                        state = ParseState.Outside;
                    }
                    ++j;
                    continue;
                }
            }
            // Nested '(' are counted too, so the value ends only at its matching ')'.
            if (a[j] == '(')
            {
                roundBracketCount++;
                value.Append(a[j]);
                continue;
            }
            if (a[j] == '<' && roundBracketCount == 0)
            {
                angleBracketCount++;
                value.Append(a[j]);
                continue;
            }
            if (a[j] == '[' && roundBracketCount == 0)
            {
                arrayCount++;
                value.Append(a[j]);
                continue;
            }
            // The closing ')' stores the value when it balances every counter; otherwise it stays
            // part of the value.
            if (a[j] == ')')
            {
                roundBracketCount--;
                if (roundBracketCount == 0 && arrayCount == 0 && angleBracketCount == 0 && dictionaryCount == 0)
                {
                    value.Append(a[j]);
                    AddIfMissing(key.ToString(), value.ToString().Trim());
                    key.Length = 0;
                    value.Length = 0;
                    state = ParseState.Outside;
                    continue;
                }
            }
            if (a[j] == ']' && roundBracketCount == 0)
            {
                arrayCount--;
                if (arrayCount == 0 && roundBracketCount == 0 && angleBracketCount == 0 && dictionaryCount == 0)
                {
                    value.Append(a[j]);
                    AddIfMissing(key.ToString(), value.ToString().Trim());
                    key.Length = 0;
                    value.Length = 0;
                    state = ParseState.Outside;
                    continue;
                }
            }
            // Leading whitespace of a value is skipped; once the value has started, spaces are
            // kept, so "5 0 R" stays whole.
            if ((a[j] == ' ' || a[j] == '\r' || a[j] == '\n')
                && (value.Length == 0 && arrayCount == 0 && roundBracketCount == 0 && angleBracketCount == 0 && dictionaryCount == 0))
                continue;
            // A '/' at top level ends the current value and starts the next key, so the key is
            // reset to "/" rather than emptied.
            if (a[j] == '/' && value.Length > 0 && arrayCount == 0 && roundBracketCount == 0 && angleBracketCount == 0 && dictionaryCount == 0)
            {
                // For /Subtype, a '/' after "/audio", "/video" or "/application" is kept in the
                // value, so a type such as "/video/mp4" is stored as one value.
                if (key.ToString() == "/Subtype")
                {
                    if (value.ToString() == "/audio" || value.ToString() == "/video" || value.ToString() == "/application")
                    {
                        value.Append(a[j]);
                        continue;
                    }
                }
                // Line breaks are removed from the stored value, and trailing spaces are trimmed,
                // as in "12 " becoming "12".
                AddIfMissing(key.ToString(), value.Replace("\r", "").Replace("\n", "").ToString().Trim());
                key.Length = 0;
                key.Append("/");
                value.Length = 0;
                state = ParseState.Outside;
                continue;
            }
            value.Append(a[j]);
        }
    }
}
}
