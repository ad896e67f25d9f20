/*
 * Collects per-sheet display settings: the active pane, freezing and splitting of panes, gridline
 * visibility and color, headers, outline symbols, formulas, zero values, page-break and paged
 * views, right-to-left order, selection and zoom.
 */
using System.Drawing;
using Bytescout.Spreadsheet.Structures;



namespace Bytescout.Spreadsheet.COM
{
  public interface IViewOptions
  {
    PaneTypes ActivePane
    {
      get; set;
    }
    
    bool FrozenNoSplit
    {
      get; set;
    }

    Color GridLineColor
    {
      get; set;
    }

    bool GridLinesColorEnabled
    {
      get; set;
    }

    bool PageBreakPreview
    {
      get; set;
    }

    bool Paged
    {
      get; set;
    }
    ///<summary>Whether panes are frozen in the active window.</summary>
    bool PanesFrozen
    {
      get; set;
    }
    ///<summary>(True if the active window is displayed from right to left)</summary>
    bool RightToLeft
    {
      get; set;
    }

    bool Selected
    {
      get; set;
    }

    bool ShowFormulas
    {
      get; set;
    }

    bool ShowGridLines
    {
      get; set;
    }
    ///<summary>Whether to show outline symbols.</summary>
    bool ShowGuts
    {
      get; set;
    }

    bool ShowSheetHeaders
    {
      get; set;
    }

    bool ShowZeroValues
    {
      get; set;
    }

    /// <summary>
    /// The split is described twice: as an int row and column pair, and as double horizontal and
    /// vertical offsets.
    /// </summary>
    int SplitColumn
    {
      get; set;
    }

    double SplitHorizontal
    {
      get; set;
    }

    int SplitRow
    {
      get; set;
    }

    double SplitVertical
    {
      get; set;
    }

    /// <summary>
    /// Zoom is unsigned, so it cannot hold a negative value.
    /// </summary>
    uint Zoom
    {
      get; set;
    }
  }

}
