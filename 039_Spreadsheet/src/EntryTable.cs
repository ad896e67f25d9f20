/// <summary>
/// Keeps cell entries in insertion order, with a hashtable from a string key to the position of the
/// first entry stored under that key. GetOrAddIndex builds an entry from its inputs and appends it
/// only when the key is new, so equal keys share one index.
/// </summary>
internal class EntryTable
    {
    #region Class constructor
        public EntryTable() {}
    #endregion
        public CellEntry this[int index]
        {
            get { return (CellEntry) entries[index]; }
        }

        public int Count { get { return entries.Count; } }

        public void Add(CellEntry item)
        {
            int index = entries.Add(item);

            string key = item.audp + item.aucl.ToString();
            // The entry has already been appended, so a duplicate key still raises Count while
            // lookups keep pointing at the earlier entry.
            if (keyIndex.ContainsKey(key))
            {
                
                return;
            }
            
            keyIndex.Add(key, entries.Count - 1);
        }

        private int FindIndex(string key)
        {
            if (keyIndex.ContainsKey(key))
            {
                return (int) keyIndex[key];
            }

            return -1;
        }

        public int GetOrAddIndex(Bytescout.Spreadsheet.ExtendedFormat format, ushort b, ColorPalette palette)
        {
            CellEntry entry = new CellEntry(format, b, palette);

            // The key is audp followed by the decimal text of b, and a miss returns -1.
            int found = FindIndex(entry.audp + b.ToString());

            int result;
            if (found == -1)
            {
                Add(entry);
                result = (ushort) (entries.Count - 1);
            }
            else
            {
                result =  found;
            }

            return (ushort) result;
        }

        #region Variables
            protected System.Collections.ArrayList  entries = new System.Collections.ArrayList();
            protected System.Collections.Hashtable keyIndex = new System.Collections.Hashtable();
        #endregion
    }
