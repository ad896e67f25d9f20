using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

/// <summary>
/// Represents a collection of <see cref="T:PageLabel"/> objects.
/// Use this collection to import exising labels from PDF document or export labels into
/// PDF document.
/// </summary>
internal class PageLabelCollection : IEnumerable<PageLabel>
{
    private readonly RangeMap _PageLabelsData;

    /// <summary>
    /// Gets the number of labels in the label collection.
    /// </summary>
    public int Count
    {
        get
        { return _Pages.Count; }
    }

    readonly List<PageLabel> _Pages = new List<PageLabel>();

    /// <summary>
    /// Initializes a new instance of the PageLabelCollection class.
    /// </summary>
    internal PageLabelCollection()
    {
        _PageLabelsData = new RangeMap(new PdfDictionary());
    }
    internal PageLabelCollection(PdfDictionary d)
    {
        _PageLabelsData = new RangeMap(d);
        ReduceLabels();
    }

    /// <summary>
    /// Gets the item at the specified position within the label collection.
    /// </summary>
    public PageLabel this[int index]
    {
        get
        { return _Pages[index]; }
    }

    /// <summary>
    /// Add a new label at the end of the collection.
    /// </summary>
    /// <param name="pageLabel">The label to be added to the label collection.</param>
    /// <exception cref="T:System.ArgumentNullException">pageLabel == null</exception>
    public void Add(PageLabel pageLabel)
    {
        AddInternalLabel(Count, pageLabel);
    }

    /// <summary>
    /// Insert a label into specified position within the label collection.
    /// </summary>
    /// <param name="index">The position within the collection where the label should be inserted,</param>
    /// <param name="pageLabel">The label to be added to the collection.</param>
    /// <exception cref="T:System.ArgumentNullException">pageLabel == null</exception>
    public void Insert(int index, PageLabel pageLabel)
    {
        if (index < 0 || index > Count)
            throw new IndexOutOfRangeException();
        AddInternalLabel(index, pageLabel);
    }

    /// <summary>
    /// Removes a page label from the label collection at specified position.
    /// </summary>
    /// <param name="index">The position within the collection of the label to be removed.</param>
    public void RemoveAt(int index)
    {
        if (index < 0 || index >= Count)
            throw new IndexOutOfRangeException();

        if (Count == 1)
        {
            Clear();
            return;
        }

        _PageLabelsData.Remove(new PdfNumber(_Pages[index].PageIndex));
        _Pages.RemoveAt(index);
    }

    /// <summary>
    /// Removes all elements from the label collection.
    /// </summary>
    public void Clear()
    {
        _PageLabelsData.Commit();
        _Pages.Clear();
    }

    internal PdfDictionary GetTreeDictionary()
    {
        return _PageLabelsData.GetStore();
    }

    internal void EnsureLabel(int pageIndex)
    {
        // If there were no labels in the file
        if (_Pages.Count == 0)
            return;

        PageLabel label = null;
        bool hasFirstPage = false;
        for (int i = 0; i < Count; i++)
        {
            if (label == null)
                label = _Pages[i].Clone();

            if (pageIndex <= _Pages[i].PageIndex)
            {
                RemoveAt(i);
                --i;
            }
            else if (_Pages[i].PageIndex == 0)
            {
                hasFirstPage = true;
            }
        }

        if (hasFirstPage)
            return;

        // Exclude pages that had been just removed
        label.PageIndex = 0;
        Add(label);
    }

    private void AddInternalLabel(int index, PageLabel pageLabel)
    {
        if (pageLabel == null)
            throw new ArgumentNullException(StringDecryptor.DecryptString("", 61934));

        if (index < 0 || index > Count)
            throw new IndexOutOfRangeException();

        PageLabel clone = pageLabel.Clone();
        _PageLabelsData.AddMapping(new PdfNumber(clone.PageIndex), clone.GetDictionary());

        _Pages.Insert(index, clone);
    }

    private void ReduceLabels()
    {
        _PageLabelsData.CollectRanges(_Pages);
    }

    #region IEnumerable<PageLabel> Members

    /// <summary>
    /// Returns an enumerator that iterates through the page ranges in the label collection.
    /// </summary>
    /// <returns>An <see cref="T:System.Collections.IEnumerator`1"/> for the label collection.</returns>
    [ComVisible(false)]
    public IEnumerator<PageLabel> GetEnumerator()
    {
        return _Pages.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion
}
