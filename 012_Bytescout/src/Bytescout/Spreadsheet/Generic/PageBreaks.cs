using System.Collections;
using Bytescout.Spreadsheet.Structures;
using System.Collections.Generic;

namespace Bytescout.Spreadsheet.Generic
{
    /// <summary>
    /// Contains all the page breaks for <see cref="Worksheet"/>.
    /// </summary>
    public class PageBreaks
    {
        #region Fields

        ArrayList pageBreaks = new ArrayList();
        #endregion

        #region Ctor
        internal PageBreaks()
        {
            pageBreaks = new ArrayList();
        }

        internal PageBreaks(int capacity)
        {
            pageBreaks = new ArrayList(capacity);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets an underlaying page break by its 0-based position.
        /// </summary>
        /// <param name="index">0-based position</param>
        /// <returns>Instance of <see cref="M:Bytescout.Spreadsheet.Structures.PageBreak"/> object.</returns>
        internal PageBreak this[int index]
        {
            get
            {
                return (PageBreak)pageBreaks[index];
            }
            set
            {
                pageBreaks[index] = value;
            }
        }

        #endregion

        #region Internal
        internal void Append(PageBreak pageBreak)
        {
            pageBreaks.Add(pageBreak);
        }

        internal void AppendRange(PageBreaks pageBreaks)
        {
            this.pageBreaks.AddRange( pageBreaks.pageBreaks);
        }
        #endregion

        #region Public properties
       
        /// <summary>
        /// Number of page breaks.
        /// </summary>
        public int Count
        {
            get
            {
                return pageBreaks.Count;
            }
        }
        #endregion
    }
}
