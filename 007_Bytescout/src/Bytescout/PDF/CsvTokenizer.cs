/*
 * Splits a comma-separated string into trimmed tokens, one per ReadNext call, with support for
 * double-quoted sections and backslash escapes outside quotes. Callers loop while HasMore is true.
 * index holds the position of the last consumed comma, or text.Length once the end is reached.
 */
using System;
using System.Text;

namespace Bytescout.PDF
{
    class CsvTokenizer
    {
        string text;
        /// <summary>
        /// Starts at -1 so the first token begins at position 0. An empty string still yields one
        /// empty token.
        /// </summary>
        int index; 
        StringBuilder buffer = new StringBuilder();

        public CsvTokenizer(string cols)
        {
            this.text = cols;
            this.index = -1;
        }

        public bool HasMore()
        {
            return index != text.Length; 
        }

        public string ReadNext()
        {
            if (index == text.Length)
                return null;

            int s = index + 1; 
            int i;
            bool quote = false;
            bool escaped = false;
            buffer.Length = 0; 

            // Example: a\,b, "x,y" gives "a,b" and then "x,y". Inside quotes a backslash is
            // appended literally, because the quote branch is checked before the escape branch.
            for (i = s; i != text.Length; i++)
            {
                char ch = text[i];
                if (ch == '"')
                {
                    if (!escaped)
                        quote = !quote;
                    else
                        buffer.Append(ch);
                    escaped = false;
                    continue;
                }
                else if (escaped || quote)
                {
                    buffer.Append(ch);
                    escaped = false;
                    continue;
                }
                else if (ch == '\\')
                {
                    escaped = true;
                    continue;
                }
                else if (ch == ',')
                {
                    break;
                }
                else
                    buffer.Append(ch);
            }

            // A trailing comma leaves index short of the end, so one more empty token follows.
            index = i;
            return buffer.ToString().Trim();
        }
    }
}
