using System.Collections.Generic;
using System.Diagnostics;

internal class EntryGroup
{
    public EntryGroup()
    {
        this.Items = new List<EntryItem>();
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<EntryItem> items;

    public List<EntryItem> Items
    {
        get
        {
            return this.items;
        }
        set
        {
            this.items = value;
        }
    }
}
