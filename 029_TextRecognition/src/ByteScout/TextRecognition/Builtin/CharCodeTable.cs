/*
 * Maps a character to a code by indexing a shared static table with its UTF-16 value.
 */
using ByteScout.TextRecognition.Builtin;

namespace ByteScout.TextRecognition.Builtin
{
    internal partial class CharCodeTable : CharLookupBase
    {
        private static readonly ushort[] codes;

        public int GetCode(char c)
        {
            // A char past the table's end throws IndexOutOfRangeException.
            return (int)codes[(int)c];
        }

        public CharCodeTable()
        {
        }
    }
}
