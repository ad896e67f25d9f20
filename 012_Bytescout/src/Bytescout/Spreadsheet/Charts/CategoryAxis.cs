/*
 * Adds category-specific label options to the shared axis settings. The axis starts at the bottom
 * position with a label offset of 100. Flat-text labels are stored as the inverse of a multi-level
 * flag.
 */
using System;
namespace Bytescout.Spreadsheet.Charts
{
    public class CategoryAxis : ChartAxis
    {
        private LabelAlignment labelAlignment;
        private bool automaticCategory = true;
        private int labelOffset = 100;
        private bool multiLevelLabels = true;
        internal CategoryAxis(Spreadsheet spreadsheet) : base(spreadsheet)
        {
            Position = AxisPosition.Bottom;
        }

        public bool AutomaticCategory
        {
            get
            {
                return automaticCategory;
            }
            set
            {
                automaticCategory = value;
            }
        }

        public LabelAlignment LabelAlignment
        {
            get
            {
                return labelAlignment;
            }
            set
            {
                labelAlignment = value;
            }
        }

        public int LabelOffset
        {
            get
            {
                return labelOffset;
            }
            set
            {
                // Both bounds are inclusive, so 0 and 1000 are accepted. A value such as -1 or
                // 1001 throws ArgumentOutOfRangeException and leaves the stored offset unchanged.
                if (value < 0 || value > 1000)
                {
                    throw new ArgumentOutOfRangeException();
                }
                labelOffset = value;
            }
        }

        /// <summary>
        /// Stored inverted through multiLevelLabels, which starts true, so this reads false until
        /// it is set. Setting it to true clears the multi-level flag.
        /// </summary>
        public bool ShowLabelAsFlatText
        {
            get
            {
                return !multiLevelLabels;
            }
            set
            {
                multiLevelLabels = !value;
            }
        }
    }
}
