/*
 * Maps keys to CellFormat objects in a Hashtable and also holds a spacing value and an optional
 * backdrop brush. The internal constructor either uses a given table directly or takes only its
 * keys, giving each key a new default CellFormat. The public indexer never adds keys. Reading an
 * unknown key returns null, and writing to an unknown key does nothing.
 */
using System;

using System.Collections;

using System.Diagnostics;

class StyleCollection
{

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float spacing = 20f;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Hashtable entries = new Hashtable();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Brush2 backdrop = null;

    /// <summary>
    /// A missing key gives null rather than an exception, and the `as` cast also gives null when
    /// the stored value is not a CellFormat.
    /// </summary>
    public CellFormat this[string key]
    {
        get
        {
            bool flag = !this.entries.ContainsKey(key);
            if (flag)
            {
                return null;
            }
            return this.entries[key] as CellFormat;
        }
        set
        {
            bool flag = !this.entries.ContainsKey(key);
            // Only existing keys are replaced, so assigning to a new key is silently dropped and
            // Count stays the same.
            if (!flag)
            {
                this.entries[key] = value;
            }
        }
    }

    internal StyleCollection(Hashtable a, bool b)
    {
        // When b is false, the caller's table itself is kept, so later changes through either
        // reference show in both. When b is true, the values in a are ignored.
        bool flag = !b;
        if (flag)
        {
            this.entries = a;
        }
        else
        {
            foreach (object obj in a.Keys)
            {
                this.entries[obj] = new CellFormat();
            }
        }
    }

    public float Spacing
    {
        get
        {
            return this.spacing;
        }
        set
        {
            // For example, 0 or -5 throws ArgumentOutOfRangeException and leaves spacing
            // unchanged.
            bool flag = (double)value <= 0.0;
            if (flag)
            {
                throw new ArgumentOutOfRangeException();
            }
            this.spacing = value;
        }
    }

    public int Count
    {
        get
        {
            return this.entries.Count;
        }
    }

    public Brush2 Backdrop
    {
        get
        {
            return this.backdrop;
        }
        set
        {
            this.backdrop = value;
        }
    }

    /// <summary>
    /// Returns the live table rather than a copy.
    /// </summary>
    internal Hashtable Entries
    {
        get
        {
            return this.entries;
        }
    }
}
