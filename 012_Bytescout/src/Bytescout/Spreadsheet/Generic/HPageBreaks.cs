using System;
using Bytescout.Spreadsheet.Structures;

namespace Bytescout.Spreadsheet.Generic
{
    /// <summary>
    /// Contains all the horizontal page breaks for <see cref="Worksheet"/>.
    /// </summary>
    public class HPageBreaks : PageBreaks
    {
        #region Ctor
        internal HPageBreaks()
            : base()
        {
        }

        internal HPageBreaks(int capacity)
            : base(capacity)
        {
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets an underlaying horizontal page break by its 0-based position.
        /// </summary>
        /// <param name="index">0-based position</param>
        /// <returns>Instance of <see cref="M:Bytescout.Spreadsheet.Structures.HPageBreak"/> object.</returns>
        public new HPageBreak this[int index]
        {
            get
            {
                return (HPageBreak)base[index];
            }
        }

        /// <summary>
        /// Inserts a new horizontal page break.
        /// </summary>
        /// <param name="range">Range for the page break.</param>
        /// <returns>Instance of <see cref="M:Bytescout.Spreadsheet.Structures.HPageBreak"/> object.</returns>
        public HPageBreak Add(Range range)
        {
            HPageBreak horPB = new HPageBreak((ushort)range.TopRowIndex, 0, 255);
            Append(horPB);
            return horPB;
        }

        /// <summary>
        /// Inserts a new horizontal page break.
        /// </summary>
        /// <param name="range"><see cref="M:Bytescout.Spreadsheet.Structures.CellsRange"/> for the page break.</param>
        /// <returns>Instance of <see cref="M:Bytescout.Spreadsheet.Structures.HPageBreak"/> object.</returns>
        public HPageBreak Add(CellsRange range)
        {
            HPageBreak horPB = new HPageBreak((ushort)range.FirstRow, 0, 255);
            Append(horPB);
            return horPB;
        }
        #endregion
    }
}
