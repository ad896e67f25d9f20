using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Represents a collection of FoundLine objects.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FoundLinesCollection : IFoundLinesCollection, IEnumerable
    {
        readonly List<FoundLine> m_lines = new List<FoundLine>();

        ///<summary>
        ///Returns FoundLine object by its index.
        ///</summary>
        ///<param name="index">An index of FoundLine object in collection (zero-based).</param>
        ///<exception cref="ArgumentOutOfRangeException">index is out of bounds.</exception>
        public FoundLine this[int index]
        {
            get { return m_lines[index]; }
        }
        public int Count
        {
            get { return m_lines.Count; }
        }

        internal List<FoundLine> GetLineList()
        {
            return m_lines;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_lines.GetEnumerator();
        }
    }
}
