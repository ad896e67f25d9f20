/// <summary>
/// Gives each distinct ExtendedFormat a stable position: a list holds the formats in order and a
/// hashtable maps each format back to its position. The format's own hash and equality methods
/// decide which formats count as distinct.
/// </summary>
internal class FormatTable
    {
    #region Class constructor
        public FormatTable() {}
    #endregion
        public Bytescout.Spreadsheet.ExtendedFormat this[int index]
        {
            get { return (Bytescout.Spreadsheet.ExtendedFormat) Items[index]; }
        }

        public int Count { get { return Items.Count; } }

        public int Add(Bytescout.Spreadsheet.ExtendedFormat item)
        {
            int index;

            // Adding an equal format again stores nothing and returns the position it got the
            // first time.
            if (!IndexMap.ContainsKey(item))
            {
                index = Items.Add(item);
                IndexMap.Add(item, index);
            }
            else
            {
                return (int) IndexMap[item];
            }

            return index;
        }

        public virtual int IndexOf(Bytescout.Spreadsheet.ExtendedFormat format)
        {
            int index = -1;
            if (IndexMap.ContainsKey(format)) { index = (int) IndexMap[format]; } return index;
        }

        public  void Clear() {
                // Both collections are cleared together so that no mapped index points past the
                // list.
                Items.Clear(); IndexMap.Clear();
            }
    #region Variables
        protected System.Collections.ArrayList Items = new System.Collections.ArrayList();
        protected System.Collections.Hashtable  IndexMap = new System.Collections.Hashtable();
    #endregion
    }
