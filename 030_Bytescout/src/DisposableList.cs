/*
 * Wraps a list of disposable items so that reading an element through the indexer marks it as
 * selected. When the list owns its items, that read also disposes the previously selected item and
 * clears its slot. DisposeAt reads through the same indexer, so it moves the selection too.
 */
using System;
using System.Collections.Generic;

internal class DisposableList<T> : List<T> where T : IDisposable
{
    #region Variables

    /// <summary>
    /// -1 means no element has been read yet.
    /// </summary>
    int selectedIndex;

    bool ownsItems;

    #endregion

    #region Properties

    public int SelectedIndex
    {
        get { return this.selectedIndex; }

        private set { this.selectedIndex = value; }
    }

    public bool OwnsItems
    {
        get { return this.ownsItems; }
        set { this.ownsItems = value; }
    }

    #endregion

    #region Constructors and Destructors

    public DisposableList(IEnumerable<T> items)
        : this(items, false)
    {
    }

    public DisposableList(IEnumerable<T> items, bool ownsItems)
    {
        this.SelectedIndex = -1;

        this.OwnsItems = ownsItems;

        this.AddRange(items);
    }

    #endregion

    #region Indexers

    public new T this[int index]
    {
        get
        {
            // Example: with owned items and item 2 selected, reading index 5 disposes item 2
            // first, while rereading index 2 disposes nothing.
            bool disposePrevious = this.OwnsItems
                && this.SelectedIndex != -1
                && this.SelectedIndex != index;

            if (disposePrevious)
            {
                this.DisposeAt(this.SelectedIndex);
            }

            if (this.SelectedIndex != index)
            {
                this.SelectedIndex = index;
            }

            return base[index];
        }

        set { base[index] = value; }
    }

    #endregion

    #region Methods

    public void DisposeAt(int index)
    {
        // Reading through the indexer here selects index, and an already cleared slot throws.
        if (this[index] == null)
        {
            throw new Exception("");
        }

        if (this[index] != null)
        {
            T item = this[index];
            item.Dispose();
        }

        this[index] = default(T);
    }

    #endregion
}
