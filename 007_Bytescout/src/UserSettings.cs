/// <summary>
/// Wraps a PDF dictionary and exposes some of its entries as typed properties, so each read or
/// write goes straight to the wrapped dictionary.
/// </summary>
internal class UserSettings {
    private readonly PdfDictionary2 store;
    internal IChainNode ActiveItem {
        get {
            return store[StringLookup.agku("/Bytescout.PDF/cdh.cs:12:24", 62676)];
        }
        set {
            store.Set(StringLookup.agku("/Bytescout.PDF/cdh.cs:15:26", 59149), value);
        }
    }
    internal bool AutoSave {
        get {
            // A missing entry, or one that is not a PdfBoolean, reads as false.
            return (store[StringLookup.agku("/Bytescout.PDF/cdh.cs:20:24", 63380)] as PdfBoolean)?.GetValue() ?? false;
        }
        set {
            // Each set stores a new PdfBoolean in place of any earlier value under that key.
            store.Set(StringLookup.agku("/Bytescout.PDF/cdh.cs:25:26", 63604), new PdfBoolean(value));
        }
    }
    internal bool ShowHints {
        get {
            return (store[StringLookup.agku("/Bytescout.PDF/cdh.cs:30:24", 61444)] as PdfBoolean)?.GetValue() ?? false;
        }
        set {
            store.Set(StringLookup.agku("/Bytescout.PDF/cdh.cs:35:26", 57345), new PdfBoolean(value));
        }
    }
    /// <summary>
    /// Starts from a new dictionary seeded with two name entries, before any property is set.
    /// </summary>
    public UserSettings() {
        store = new PdfDictionary2();
        store.Set(StringLookup.agku("/Bytescout.PDF/cdh.cs:41:26", 62203), new PdfName2(StringLookup.agku("/Bytescout.PDF/cdh.cs:41:70", 61421)));
        store.Set(StringLookup.agku("/Bytescout.PDF/cdh.cs:42:26", 60824), new PdfName2(StringLookup.agku("/Bytescout.PDF/cdh.cs:42:73", 62621)));
    }
    /// <summary>
    /// Keeps the caller's dictionary reference, so edits made here and by the caller land on the
    /// same object.
    /// </summary>
    public UserSettings(PdfDictionary2 dictionary) => store = dictionary;
    /// <summary>
    /// Returns the wrapped dictionary itself rather than a copy.
    /// </summary>
    internal PdfDictionary2 GetStore() {
        return store;
    }
}
