/// <summary>
/// Builds a new dictionary from up to four entries of a source dictionary, cloning each one it
/// copies and leaving out every other entry. The first two are copied only when they hold a
/// PdfBoolean and the third only when it holds a PdfName2.
/// </summary>
internal class MapCloner {
    internal static PdfDictionary2 CloneSelected(PdfDictionary2 source) {
        PdfDictionary2 result = new PdfDictionary2();
        // An entry that is missing or of another type becomes null through the as cast and is
        // skipped.
        PdfBoolean firstFlag = (source[StringLookup.agku("/Bytescout.PDF/cdi.cs:15:28", 59036)] as PdfBoolean);
        if (firstFlag != null) result.Set(StringLookup.agku("/Bytescout.PDF/cdi.cs:16:27", 59036), firstFlag.Clone());
        PdfBoolean secondFlag = (source[StringLookup.agku("/Bytescout.PDF/cdi.cs:17:28", 62199)] as PdfBoolean);
        if (secondFlag != null) result.Set(StringLookup.agku("/Bytescout.PDF/cdi.cs:18:27", 62199), secondFlag.Clone());
        PdfName2 name = (source[StringLookup.agku("/Bytescout.PDF/cdi.cs:19:28", 62846)] as PdfName2);
        if (name != null) result.Set(StringLookup.agku("/Bytescout.PDF/cdi.cs:20:27", 62846), name.Clone());
        // This entry is copied whatever its node type, as long as it is present.
        IChainNode node = source[StringLookup.agku("/Bytescout.PDF/cdi.cs:21:28", 61272)];
        if (node != null) result.Set(StringLookup.agku("/Bytescout.PDF/cdi.cs:22:27", 61272), node.Clone());
        return result;
    }
}
