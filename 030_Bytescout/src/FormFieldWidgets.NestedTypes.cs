/*
 * Nested types and static helpers of FormFieldWidgets. They include a layout struct whose pair
 * list CollectMaxIndices scans and whose index list it fills, a cell type, a list of cells with a
 * sort flag, and an annotation record. A comparison orders content pairs by two keys, and a cursor
 * tests values against a stored reference. ComparerCache keeps one static instance, created in its
 * static constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

internal partial class FormFieldWidgets : IDisposable
{
    /// <summary>
    /// Finds the position of the largest Value in Pairs from first to last inclusive, keeping the
    /// earliest on ties because the test is strict. It then appends that position to Indices once
    /// for every slot in the range. Example: values 2, 7, 7 at positions 0 to 2 give maxIndex 1,
    /// and Indices gains 1, 1, 1. If first exceeds last, nothing is added.
    /// </summary>
    private static void CollectMaxIndices(int first, int last, ref GroupLayout layout)
    {
        int maxValue = int.MinValue;
        int maxIndex = first;
        for (int i = first; i <= last; i++)
        {
            KeyValuePair<int, int> pair = layout.Pairs[i];
            if (pair.Value > maxValue)
            {
                maxIndex = i;
                pair = layout.Pairs[i];
                maxValue = pair.Value;
            }
        }
        for (int x = first; x <= last; x++)
        {
            layout.Indices.Add(maxIndex);
        }
    }

    /// <summary>
    /// Because cancel is passed by ref, a value the handler assigns to it is seen by the code that
    /// invoked the delegate.
    /// </summary>
    public delegate void ProgressCallback2(double progress, ref bool cancel);

    internal struct AnnotationEntry
    {
        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public string Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
            }
        }
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }
        public RectangleF Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string type;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string category;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string label;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RectangleF bounds;
    }

    /// <summary>
    /// Returns the positions, not the Index values, of cells whose Index is not -1. Example: Index
    /// values -1, 4, -1, 0 give positions 1 and 3.
    /// </summary>
    static internal List<int> SelectValidIndices(List<FormFieldWidgets.Cell> cells)
    {
        List<int> result = new List<int>();
        for (int i = 0; i < cells.Count; i++)
        {
            bool isEmpty = cells[i].Index == -1;
            if (!isEmpty)
            {
                result.Add(i);
            }
        }
        return result;
    }

    internal class Cell
    {
        internal int Index;

        public Cell(int index, FormFieldWidgets owner)
        {
            Index = index;
        }
    }

    internal class CellRow : System.Collections.Generic.List<FormFieldWidgets.Cell>
    {
        internal bool IsSorted;

        public CellRow()
        {
        }

        public CellRow(int capacity) : base(capacity)
        {
        }

        public CellRow(IEnumerable<FormFieldWidgets.Cell> cells) : base(cells)
        {
        }
    }

    [Serializable]
    private sealed class ComparerCache
    {
        public static readonly ComparerCache Instance;

        public static Comparison<KeyValuePair<ContentItem, int>> Comparison;

        static ComparerCache()
        {
            Instance = new ComparerCache();
        }

        public ComparerCache()
        {
        }

        /// <summary>
        /// Orders pairs by their keys' allq.alki first and allq.alkh second, each compared through
        /// PdfUtil.fye with argument 1. When neither step yields Greater or Less, the result is 0.
        /// The int half of each pair is never consulted.
        /// </summary>
        internal int Compare(KeyValuePair<ContentItem, int> x, KeyValuePair<ContentItem, int> y)
        {
            ComparisonResult result = PdfUtil.fye(x.Key.allq.alki, y.Key.allq.alki, 1d);
            if (result == ComparisonResult.Greater)
            {
                return 1;
            }

            if (result == ComparisonResult.Less)
            {
                return -1;
            }

            result = PdfUtil.fye(x.Key.allq.alkh, y.Key.allq.alkh, 1d);
            if (result == ComparisonResult.Greater)
            {
                return 1;
            }

            bool isLess = result == ComparisonResult.Less;
            if (isLess)
            {
                return -1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Auto layout lets the runtime arrange the two fields. The struct only holds references to the
    /// lists, so anything added to them is visible through every copy.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct GroupLayout
    {
        public List<KeyValuePair<int, int>> Pairs;

        public List<int> Indices;
    }

    private sealed class BoundaryCursor
    {
        public double Reference;

        public BoundaryCursor()
        {
        }

        /// <summary>
        /// True only when PdfUtil.fye reports Equal for Reference and value with argument 5.
        /// Reference is 0 until assigned.
        /// </summary>
        internal bool Matches(double value)
        {
            return PdfUtil.fye(Reference, value, 5d) == ComparisonResult.Equal;
        }
    }
}
