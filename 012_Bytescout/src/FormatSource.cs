/// <summary>
/// Holds Validation objects in an ArrayList alongside a flag and two unsigned numbers that are
/// stored and returned as set. Nothing here ties the flag or the numbers to the list: Add does not
/// touch them, and they keep their values whatever the list holds.
/// </summary>
class FormatSource
{ // Class ice.ValidationCollection
    // Fields
    private System.Collections.ArrayList validations = new System.Collections.ArrayList();
    /// <summary>
    /// Starts false and changes only through the Enabled setter.
    /// </summary>
    private bool enabled;
    /// <summary>
    /// Both numbers start at 0; no range or order between them is enforced, so FirstValue may
    /// exceed LastValue.
    /// </summary>
    private uint firstValue;
    private uint lastValue;

    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public Bytescout.Spreadsheet.Validation this[int index]
    { // ice.ValidationsCollection.Item
        // Throws ArgumentOutOfRangeException for an index below 0 or at or past Count.
        get { return (Bytescout.Spreadsheet.Validation)validations[index]; }
    } // ice.ValidationsCollection.Item

    // Properties
    public int Count
    { // ice.ValidationsCollection.Count
        get { return validations.Count; }
    } // ice.ValidationsCollection.Count

    // Methods
    public int Add(Bytescout.Spreadsheet.Validation validation)
    { // ice.ValidationsCollection.Add
        // Returns the position the new item took, which is Count minus one after the call.
        return validations.Add(validation);
    } // ice.ValidationsCollection.Add
    internal bool Enabled
    { // ice.ValidationsCollection.IsChanged
        get
        { // ice.ValidationsCollection.get_IsChanged
            return enabled;
        } // ice.ValidationsCollection.get_IsChanged
        set
        { // ice.ValidationsCollection.set_IsChanged
            enabled = value;
        } // ice.ValidationsCollection.set_IsChanged
    } // ice.ValidationsCollection.IsChanged
    internal uint FirstValue
    { // ice.ValidationsCollection.GuiX
        get
        { // ice.ValidationsCollection.get_GuiX
            return firstValue;
        } // ice.ValidationsCollection.get_GuiX
        set
        { // ice.ValidationsCollection.set_GuiX
            firstValue = value;
        } // ice.ValidationsCollection.set_GuiX
    } // ice.ValidationsCollection.GuiX
    internal uint LastValue
    { // ice.ValidationsCollection.GuiY
        get
        { // ice.ValidationsCollection.get_GuiY
            return lastValue;
        } // ice.ValidationsCollection.get_GuiY
        set
        { // ice.ValidationsCollection.set_GuiY
            lastValue = value;
        } // ice.ValidationsCollection.set_GuiY
    } // ice.ValidationsCollection.GuiY
} // Class ice.ValidationCollection
