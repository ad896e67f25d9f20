/*
 * Keeps a PDF document's page labels in two forms at once: a tree of PdfDictionary2 nodes whose
 * arrays hold page-index and label-dictionary pairs, and a List of PageLabel objects. LabelTree
 * reads, inserts and removes pairs by recursing from a node into its leaf array or its child
 * nodes, using inclusive limit arrays to pick the children to descend into. PageLabel wraps one
 * label dictionary (style, prefix, start number) plus a page index that is kept outside the
 * dictionary. PageLabelsCollection applies each Add, Insert, Remove and Clear to both the tree and
 * the list, and Normalize trims labels past the last page and makes sure some label starts at page
 * 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Both constructors set searchKey, the dictionary key under which a node holds its flat array of
/// key and value pairs; the other lookups use separately looked-up keys for the child array and the
/// limits array.
/// </summary>
internal class LabelTree : NameTreeBase
{
    internal LabelTree() : base()
    {
        searchKey = StringLookup.agku("", 58307);
    }

    internal LabelTree(PdfDictionary2 dictionary) : base(dictionary)
    {
        searchKey = StringLookup.agku("", 62580);
    }

    public void AddEntry(IChainNode key, IChainNode value)
    {
        AddToNode(dictionary, key, value);
    }

    internal void RemoveEntry(IChainNode key)
    {
        RemoveFromNode(dictionary, key);
    }

    internal void LoadLabels(List<Bytescout.PDF.PageLabel> labels)
    {
        CollectLabels(dictionary, labels);
    }

    /// <summary>
    /// The test is inclusive at both ends: with limits [2, 8], keys 2, 5 and 8 give true and 9
    /// gives false. A key that is not a PdfNumber throws ArgumentException, while a limit that is
    /// not a PdfNumber makes the method return false.
    /// </summary>
    protected override bool IsWithinLimits(PdfArray limits, object key)
    {
        if (!(key is PdfNumber))
            throw new ArgumentException(StringLookup.agku("", 59936));
        int number = (int)((PdfNumber)key).GetValue();
        PdfNumber lower = limits[0] as PdfNumber;
        PdfNumber upper = limits[1] as PdfNumber;
        if (lower == null || upper == null)
            return false;
        int lowerCompare = ((int)lower.GetValue()).CompareTo(number);
        int upperCompare = ((int)upper.GetValue()).CompareTo(number);
        return lowerCompare <= 0 && upperCompare >= 0;
    }

    /// <summary>
    /// Pairs are taken as sorted, and a key matches the pair whose number is at or below it and
    /// below the next pair's number. With [0, A, 5, B], key 3 returns A and key 7 falls through to
    /// the last pair and returns B. Key -1 matches nothing and returns null, as does a null array.
    /// </summary>
    protected override IChainNode FindValue(PdfArray numbers, object key)
    {
        if (numbers == null)
            return null;
        // The key is unboxed straight to int here, unlike the other methods, which read a
        // PdfNumber.
        int number = (int)key;
        for (int index = 0; index < numbers.Count; index += 2)
        {
            PdfNumber current = numbers[index] as PdfNumber;
            if (index + 2 < numbers.Count)
            {
                PdfNumber next = numbers[index + 2] as PdfNumber;
                if (current != null && next != null && (int)current.GetValue() <= number && number < (int)next.GetValue())
                    return numbers[index + 1];
            }
            else
            {
                if (current != null && !((int)current.GetValue() > number))
                    return numbers[index + 1];
            }
        }
        return null;
    }

    /// <summary>
    /// Appends this node's pairs in array order first, then recurses depth-first into each child
    /// dictionary, so the list follows the tree's stored order. Every even slot must hold a
    /// PdfNumber, because its value is read without a null check.
    /// </summary>
    private void CollectLabels(PdfDictionary2 node, List<Bytescout.PDF.PageLabel> labels)
    {
        PdfArray numbers = node[searchKey] as PdfArray;
        if (numbers != null)
        {
            for (int index = 0; index < numbers.Count; index += 2)
            {
                int firstPageIndex = (int)(numbers[index] as PdfNumber).GetValue();
                PdfDictionary2 labelDict = numbers[index + 1] as PdfDictionary2;
                labels.Add(new Bytescout.PDF.PageLabel(firstPageIndex, labelDict));
            }
        }
        // Child entries that are not dictionaries are skipped rather than rejected.
        PdfArray kids = node[StringLookup.agku("", 58853)] as PdfArray;
        if (kids == null)
        {
            return;
        }
        for (int index = 0; index < kids.Count; ++index)
        {
            if (kids[index] is PdfDictionary2)
                CollectLabels(kids[index] as PdfDictionary2, labels);
        }
    }

    /// <summary>
    /// A node that already has a pair array takes the entry directly, a node with children passes
    /// it down, and a node with neither gets a new one-pair array. Child arrays are never created
    /// here.
    /// </summary>
    private void AddToNode(PdfDictionary2 node, IChainNode key, IChainNode value)
    {
        PdfArray numbers = node[searchKey] as PdfArray;
        if (numbers != null)
        {
            InsertIntoNumbers(numbers, key, value);
            return;
        }
        PdfArray kids = node[StringLookup.agku("", 60971)] as PdfArray;
        if (kids != null)
        {
            AddToKids(kids, key, value);
            return;
        }
        CreateNumbers(node, key, value);
    }

    private void CreateNumbers(PdfDictionary2 node, IChainNode key, IChainNode value)
    {
        PdfArray numbers = new PdfArray();
        numbers.Add(key);
        numbers.Add(value);
        node.Set(searchKey, numbers);
    }

    /// <summary>
    /// Walks the pairs two slots at a time. A key that falls between pair i and pair i+1 is
    /// inserted right after pair i. Once the last pair is reached, a key not below it is appended,
    /// and any other key goes in front of that last pair. An empty array is left unchanged, because
    /// the loop body never runs.
    /// </summary>
    private void InsertIntoNumbers(PdfArray numbers, IChainNode key, IChainNode value)
    {
        if (numbers == null)
        {
            return;
        }
        int number = (int)(key as PdfNumber).GetValue();
        for (int index = 0; index < numbers.Count; index += 2)
        {
            PdfNumber current = numbers[index] as PdfNumber;
            if (index + 2 < numbers.Count)
            {
                PdfNumber next = numbers[index + 2] as PdfNumber;
                if (current != null && next != null && (int)current.GetValue() <= number && number < (int)next.GetValue())
                {
                    // The key goes in first so that the value, inserted one slot later, ends up
                    // directly after it.
                    numbers.Insert(index + 2, key);
                    numbers.Insert(index + 3, value);
                    return;
                }
                continue;
            }
            if (current != null && !((int)current.GetValue() > number))
            {
                numbers.Add(key);
                numbers.Add(value);
                return;
            }
            numbers.Insert(index, key);
            numbers.Insert(index + 1, value);
            return;
        }
    }

    /// <summary>
    /// Every child whose limits contain the key receives the entry, so children with overlapping
    /// limits would each get a copy. Children without a limits array are skipped.
    /// </summary>
    private void AddToKids(PdfArray kids, IChainNode key, IChainNode value)
    {
        for (int index = 0; index < kids.Count; ++index)
        {
            PdfDictionary2 kid = kids[index] as PdfDictionary2;
            if (kid != null)
            {
                PdfArray limits = kid[StringLookup.agku("", 60200)] as PdfArray;
                if (limits != null)
                {
                    if (IsWithinLimits(limits, key))
                        AddToNode(kid, key, value);
                }
            }
        }
    }

    /// <summary>
    /// Follows the same leaf-or-children choice as AddToNode, but a node with neither array is left
    /// alone.
    /// </summary>
    private void RemoveFromNode(PdfDictionary2 node, IChainNode key)
    {
        PdfArray numbers = node[searchKey] as PdfArray;
        if (numbers != null)
        {
            RemoveFromNumbers(numbers, key);
            return;
        }
        PdfArray kids = node[StringLookup.agku("", 63394)] as PdfArray;
        if (kids == null)
        {
            return;
        }
        RemoveFromKids(kids, key);
    }

    /// <summary>
    /// Only the first pair whose number equals the key is removed, and a missing key changes
    /// nothing.
    /// </summary>
    private void RemoveFromNumbers(PdfArray numbers, IChainNode key)
    {
        if (numbers == null)
        {
            return;
        }
        int number = (int)(key as PdfNumber).GetValue();
        for (int index = 0; index < numbers.Count; index += 2)
        {
            PdfNumber current = numbers[index] as PdfNumber;
            if (current != null && (int)current.GetValue() == number)
            {
                // The value slot is removed before the key slot so that index still points at the
                // key when the second RemoveAt runs.
                numbers.RemoveAt(index + 1);
                numbers.RemoveAt(index);
                return;
            }
        }
    }

    /// <summary>
    /// Like AddToKids, the removal goes into every child whose inclusive limits contain the key.
    /// </summary>
    private void RemoveFromKids(PdfArray kids, IChainNode key)
    {
        for (int index = 0; index < kids.Count; ++index)
        {
            PdfDictionary2 kid = kids[index] as PdfDictionary2;
            if (kid != null)
            {
                PdfArray limits = kid[StringLookup.agku("", 58994)] as PdfArray;
                if (limits != null)
                {
                    if (IsWithinLimits(limits, key))
                        RemoveFromNode(kid, key);
                }
            }
        }
    }
}
namespace Bytescout.PDF
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PageLabel
    {
        /// <summary>
        /// The dictionary holds the style, prefix and start number, and the property setters write
        /// straight into it. The page index lives in its own field and is never stored in the
        /// dictionary.
        /// </summary>
        private readonly PdfDictionary2 labelDictionary;
        private int firstPageIndex;
        /// <summary>
        /// An absent or non-name entry is passed to the mapper as null, and the style returned for
        /// that case depends on the mapper.
        /// </summary>
        public PageNumberingStyle Style
        {
            get
            {
                PdfName2 styleName = labelDictionary[StringLookup.agku("", 62594)] as PdfName2;
                return PdfEnumMapper.PdfNameToPageNumberingStyle(styleName);
            }
            set
            {
                labelDictionary.Set(StringLookup.agku("", 59131), PdfEnumMapper.PageNumberingStyleToPdfName(value));
            }
        }
        public string Prefix
        {
            get
            {
                PdfString prefix = labelDictionary[StringLookup.agku("", 62661)] as PdfString;
                if (prefix == null)
                    return "";
                return prefix.GetText();
            }
            set
            {
                // A null prefix is stored as an empty string rather than leaving the entry out.
                if ((object)value == null)
                    value = "";
                labelDictionary.Set(StringLookup.agku("", 62428), new PdfString(value, false));
            }
        }
        /// <summary>
        /// Returns 1 when the entry is absent. The setter clamps values below 1 up to 1, whereas
        /// the constructors that take a start number throw on such values.
        /// </summary>
        public int StartPortion
        {
            get
            {
                PdfNumber startPortion = labelDictionary[StringLookup.agku("", 60877)] as PdfNumber;
                if (startPortion == null)
                    return 1;
                return (int)startPortion.GetValue();
            }
            set
            {
                if (value < 1)
                    value = 1;
                labelDictionary.Set(StringLookup.agku("", 61238), new PdfNumber(value));
            }
        }
        public int FirstPageIndex
        {
            get
            {
                return firstPageIndex;
            }
            // Negative values are clamped to 0 here, whereas every constructor throws
            // IndexOutOfRangeException for a negative index.
            set
            {
                if (value < 0)
                    value = 0;
                firstPageIndex = value;
            }
        }
        public PageLabel(int firstPageIndex, PageNumberingStyle style)
        {
            if (firstPageIndex < 0)
                throw new IndexOutOfRangeException();
            this.firstPageIndex = firstPageIndex;
            labelDictionary = new PdfDictionary2();
            labelDictionary.Set(StringLookup.agku("", 63011), PdfEnumMapper.PageNumberingStyleToPdfName(style));
        }
        public PageLabel(int firstPageIndex, PageNumberingStyle style, int startPortion)
        {
            if (firstPageIndex < 0)
                throw new IndexOutOfRangeException();
            if (startPortion < 1)
                throw new ArgumentOutOfRangeException(StringLookup.agku("", 63668));
            this.firstPageIndex = firstPageIndex;
            labelDictionary = new PdfDictionary2();
            labelDictionary.Set(StringLookup.agku("", 63339), PdfEnumMapper.PageNumberingStyleToPdfName(style));
            labelDictionary.Set(StringLookup.agku("", 57522), new PdfNumber(startPortion));
        }
        public PageLabel(int firstPageIndex, string prefix)
        {
            if (firstPageIndex < 0)
                throw new IndexOutOfRangeException();
            if ((object)prefix == null)
                prefix = string.Empty;
            this.firstPageIndex = firstPageIndex;
            labelDictionary = new PdfDictionary2();
            labelDictionary.Set(StringLookup.agku("", 60282), new PdfString(prefix, false));
        }
        public PageLabel(int firstPageIndex, PageNumberingStyle style, string prefix)
        {
            if (firstPageIndex < 0)
                throw new IndexOutOfRangeException();
            if ((object)prefix == null)
                prefix = string.Empty;
            this.firstPageIndex = firstPageIndex;
            labelDictionary = new PdfDictionary2();
            labelDictionary.Set(StringLookup.agku("", 60114), PdfEnumMapper.PageNumberingStyleToPdfName(style));
            labelDictionary.Set(StringLookup.agku("", 59732), new PdfString(prefix, false));
        }
        public PageLabel(int firstPageIndex, PageNumberingStyle style, string prefix, int startPortion)
        {
            if (firstPageIndex < 0)
                throw new IndexOutOfRangeException();
            if ((object)prefix == null)
                prefix = string.Empty;
            if (startPortion < 1)
                throw new ArgumentOutOfRangeException(StringLookup.agku("", 60312));
            this.firstPageIndex = firstPageIndex;
            labelDictionary = new PdfDictionary2();
            labelDictionary.Set(StringLookup.agku("", 63486), PdfEnumMapper.PageNumberingStyleToPdfName(style));
            labelDictionary.Set(StringLookup.agku("", 58407), new PdfString(prefix, false));
            labelDictionary.Set(StringLookup.agku("", 61477), new PdfNumber(startPortion));
        }
        /// <summary>
        /// Stores the caller's dictionary by reference, so later changes to the label or the
        /// dictionary are seen by both.
        /// </summary>
        internal PageLabel(int firstPageIndex, PdfDictionary2 pageLabelDict)
        {
            if (firstPageIndex < 0)
                throw new IndexOutOfRangeException();
            this.firstPageIndex = firstPageIndex;
            labelDictionary = pageLabelDict;
        }
        /// <summary>
        /// Builds a new dictionary holding clones of only four entries, each copied when present
        /// with the expected PDF type. Any other entry, or one of these with an unexpected type, is
        /// left out of the copy.
        /// </summary>
        internal static PdfDictionary2 CloneLabelProperties(PdfDictionary2 pageLabelDict)
        {
            PdfDictionary2 result = new PdfDictionary2();
            PdfName2 typeName = pageLabelDict[StringLookup.agku("", 57669)] as PdfName2;
            if (null != typeName)
                result.Set(StringLookup.agku("", 57669), typeName.Clone());
            PdfName2 styleName = pageLabelDict[StringLookup.agku("", 60127)] as PdfName2;
            if (null != styleName)
                result.Set(StringLookup.agku("", 60127), styleName.Clone());
            PdfString prefix = pageLabelDict[StringLookup.agku("", 59369)] as PdfString;
            if (null != prefix)
                result.Set(StringLookup.agku("", 59369), prefix.Clone());
            PdfNumber startPortion = pageLabelDict[StringLookup.agku("", 58926)] as PdfNumber;
            if (null != startPortion)
                result.Set(StringLookup.agku("", 58926), startPortion.Clone());
            return result;
        }
        internal PdfDictionary2 GetLabelDictionary()
        {
            return labelDictionary;
        }
        /// <summary>
        /// Copies the dictionary through CloneLabelProperties, so changes to the copy do not reach
        /// this label's dictionary.
        /// </summary>
        internal PageLabel Copy()
        {
            PageLabel result = new PageLabel(firstPageIndex, CloneLabelProperties(GetLabelDictionary()));
            return result;
        }
    }
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [DebuggerDisplay("Count = {Count}")]
    public class PageLabelsCollection : IEnumerable<PageLabel>, IEnumerable
    {
        /// <summary>
        /// The tree and the labels list must be kept in step, so every mutating method below
        /// updates both.
        /// </summary>
        private readonly LabelTree labelTree;
        public int Count
        {
            get
            {
                return labels.Count;
            }
        }
        private readonly List<PageLabel> labels = new List<PageLabel>();
        internal PageLabelsCollection()
        {
            labelTree = new LabelTree(new PdfDictionary2());
        }
        /// <summary>
        /// Wraps the existing dictionary as the tree root and fills the list from it in tree order.
        /// </summary>
        internal PageLabelsCollection(PdfDictionary2 pageLabelNumbersDict)
        {
            labelTree = new LabelTree(pageLabelNumbersDict);
            LoadLabels();
        }
        public PageLabel this[int index]
        {
            get
            {
                return labels[index];
            }
        }
        /// <summary>
        /// Add appends to the end of the list, but the tree places the entry by its page index, so
        /// the list order and the tree order can differ.
        /// </summary>
        public void Add(PageLabel pageLabel)
        {
            InsertLabel(Count, pageLabel);
        }
        public void Insert(int index, PageLabel pageLabel)
        {
            if (index < 0 || index > Count)
                throw new IndexOutOfRangeException();
            InsertLabel(index, pageLabel);
        }
        public void Remove(int index)
        {
            if (index < 0 || index >= Count)
                throw new IndexOutOfRangeException();
            // Removing the only label clears the whole collection instead of removing a single
            // tree entry.
            if (Count == 1)
            {
                Clear();
                return;
            }
            // The tree entry is found by the label's current FirstPageIndex, so the tree and the
            // list stay matched only while that value equals the key used when the label was
            // added.
            labelTree.RemoveEntry(new PdfNumber(labels[index].FirstPageIndex));
            labels.RemoveAt(index);
        }
        public void Clear()
        {
            labelTree.Flush();
            labels.Clear();
        }
        internal PdfDictionary2 GetRootDictionary()
        {
            return labelTree.GetDictionary();
        }
        /// <summary>
        /// Removes every label whose first page is at or after lastPageIndex. If no remaining label
        /// starts at page 0, it appends a copy of the original first list entry moved to page 0.
        /// For example, with lastPageIndex 10 and labels at 3 and 12, the label at 12 is removed
        /// and a copy of the label at 3 is added with index 0.
        /// </summary>
        internal void Normalize(int lastPageIndex)
        {
            if (labels.Count == 0)
                return;
            PageLabel firstLabel = null;
            bool hasFirstPageLabel = false;
            for (int index = 0; index < Count; ++index)
            {
                // The copy is taken from list entry 0 before any removal, so it still exists when
                // every label is removed.
                if (null == firstLabel)
                    firstLabel = labels[index].Copy();
                if (lastPageIndex <= labels[index].FirstPageIndex)
                {
                    Remove(index);
                    // Stepping back compensates for the shift after RemoveAt, so the entry that
                    // moved into this slot is still checked.
                    --index;
                }
                else if (0 == labels[index].FirstPageIndex)
                {
                    hasFirstPageLabel = true;
                }
            }
            if (hasFirstPageLabel)
            {
                return;
            }
            firstLabel.FirstPageIndex = 0;
            Add(firstLabel);
        }
        /// <summary>
        /// Stores a copy of the label, so later changes to the caller's object do not reach the
        /// stored dictionary. The tree entry is added before the list insert, so a failure in the
        /// tree leaves the list unchanged.
        /// </summary>
        private void InsertLabel(int index, PageLabel pageLabel)
        {
            if (pageLabel == null)
                throw new ArgumentNullException(StringLookup.agku("", 61003));
            if (index < 0 || index > Count)
                throw new IndexOutOfRangeException();
            PageLabel labelCopy = pageLabel.Copy();
            labelTree.AddEntry(new PdfNumber(labelCopy.FirstPageIndex), labelCopy.GetLabelDictionary());
            labels.Insert(index, labelCopy);
        }
        private void LoadLabels()
        {
            labelTree.LoadLabels(labels);
        }
        /// <summary>
        /// Enumerates the list directly, so changing the collection during enumeration makes the
        /// List enumerator throw.
        /// </summary>
        [ComVisible(false)]
        public IEnumerator<PageLabel> GetEnumerator()
        {
            return labels.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
