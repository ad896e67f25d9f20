/*
 * Declares how a worksheet is displayed: panes, splits, grid lines, headers, zero values,
 * formulas, direction and zoom.
 */
namespace Bytescout.Spreadsheet.COM
{
    using Bytescout.Spreadsheet.Structures;
    using System.Drawing;

    public interface IViewOptions
    {
        PaneTypes ActivePane { get; set; }

        bool FrozenNoSplit { get; set; }

        System.Drawing.Color GridLineColor { get; set; }

        bool GridLinesColorEnabled { get; set; }

        bool PageBreakPreview { get; set; }

        bool Paged { get; set; }

        bool PanesFrozen { get; set; }

        bool RightToLeft { get; set; }

        bool Selected { get; set; }

        bool ShowFormulas { get; set; }

        bool ShowGridLines { get; set; }

        bool ShowGuts { get; set; }

        bool ShowSheetHeaders { get; set; }

        bool ShowZeroValues { get; set; }

        /// <summary>
        /// Splits use two value types: SplitColumn and SplitRow are int, while SplitHorizontal and
        /// SplitVertical are double.
        /// </summary>
        int SplitColumn { get; set; }

        double SplitHorizontal { get; set; }

        int SplitRow { get; set; }

        double SplitVertical { get; set; }

        /// <summary>
        /// Zoom is a uint, so a negative zoom cannot be passed through this interface.
        /// </summary>
        uint Zoom { get; set; }
    }
}
