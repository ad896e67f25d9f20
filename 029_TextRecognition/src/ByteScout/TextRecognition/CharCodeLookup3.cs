/*
 * Looks up a character's code in a static table indexed by its UTF-16 value.
 */
namespace ByteScout.TextRecognition
{
    internal partial class CharCodeLookup3 : CharLookupBase
    {
        private static readonly ushort[] charCodes;

        public int GetCharCode(char a)
        {
            // The ushort entry widens to int; a character past the table's end throws.
            return charCodes[(int)a];
        }
    }
}
