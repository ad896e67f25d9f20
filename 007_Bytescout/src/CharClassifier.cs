    internal partial class CharClassifier : global::System.Object, ICharClassifier
    {

        static readonly ushort[] classTable;
        public int GetCharWidth(char b)
        {
            // The char indexes the shared table directly by its UTF-16 code unit, and the ushort
            // entry widens to int.
            return classTable[b];
        }
        public CharClassifier()
        {
        }
    }
