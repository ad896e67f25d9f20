/*
 * Turns brace-delimited source text into a tree of tokens. Tokenize pads each brace with spaces so
 * it becomes its own token, then splits the text on whitespace. Parse requires the whole list to
 * be one braced block and builds a GroupToken from it. It recurses for nested blocks and
 * classifies every other token as an operator name or a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal class ExpressionParser
{
    private const string LBR = "{";
    private const string RBR = "}";

    public static List<string> Tokenize(string str)
    {
        if (string.IsNullOrEmpty(str)) 
            return new List<string>();

        // Trailing NUL characters are dropped first; any left inside the text become spaces below.
        while (str.EndsWith('\0')) 
            str = str.TrimEnd(new char[] { '\0' });

        // Padding the braces lets "{1 2}" split into "{", "1", "2", "}".
        str = str.Replace(LBR, " " + LBR + " ").Replace(RBR, " " + RBR + " ");
        str = str.Replace('\0', ' ');
        str = str.Replace('\t', ' ');

        List<string> list = new List<string>(str.Split(new char[]
        {
            ' ',
            '\n',
            '\t',
            '\f',
            '\r'
        }, StringSplitOptions.RemoveEmptyEntries));

        return list;
    }
    public static GroupToken Parse(List<string> tokens)
    {
        GroupToken group = new GroupToken(new List<Token>());
        if (tokens.Count == 0)
        {
            return group;
        }
        // A list such as "{ 1 } { 2 }" passes this check, but the stray "}" left inside is
        // rejected by the loop.
        if (tokens[0] != "{" || tokens[tokens.Count - 1] != "}")
        {
            throw new SyntaxException("The block of function is not enclosed into curl brackets.");
        }
        // These removals empty the caller's list as parsing proceeds.
        tokens.RemoveAt(0);
        tokens.RemoveAt(tokens.Count - 1);
        while (tokens.Count != 0)
        {
            Token token = null;
            string text = tokens[0];
            tokens.RemoveAt(0);
            if (text == "}")
            {
                throw new SyntaxException("Unbalanced curl brackets.");
            }

            if (text == "{")
            {
                List<string> list = new List<string>();
                list.Add(text);
                // Depth counter that starts at 1 for the opening brace. The inner block ends when
                // the counter returns to 0, and its collected tokens, braces included, are parsed
                // recursively.
                int num = 1;
                while (num != 0)
                {
                    if (tokens.Count == 0)
                    {
                        throw new SyntaxException("Unbalanced curl brackets.");
                    }
                    text = tokens[0];
                    tokens.RemoveAt(0);
                    list.Add(text);
                    if (text == "}")
                    {
                        num--;
                    }
                    else if (text == "{")
                    {
                        num++;
                    }
                }
                token = Parse(list);
            }
            else if (OperatorTable.OperatorNames.Contains(text))
            {
                token = new NameToken(text);
            }
            else if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
            {
                token = new NumberLiteral(result, integer: true);
            }
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var result2))
            {
                token = new NumberLiteral(result2, integer: false);
            }
            else
            {
                throw new SyntaxException("Unexpected token " + text);
            }
            group.Items.Add(token);
        }
        return group;
    }
}
