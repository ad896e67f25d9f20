internal sealed partial class ControlWordRegistry
{

    private System.Collections.Hashtable controlWordHandlers;

    /// <summary>
    /// Looks up a handler by control word; any exception, such as an unset table or a wrongly typed
    /// entry, returns null instead.
    /// </summary>
    public ControlWordHandler GetCtrlWordHandler(string ctrlWord)
    {
        try
        {
            if (controlWordHandlers.ContainsKey(ctrlWord)) return (ControlWordHandler)(controlWordHandlers[ctrlWord]);
            // Unknown words get the handler stored under a key from the string table, or null if
            // nothing is stored there.
            return (ControlWordHandler)(controlWordHandlers[StringTable3.GetString("", 57979)]);
        }
        catch { return null; }
    }

}
