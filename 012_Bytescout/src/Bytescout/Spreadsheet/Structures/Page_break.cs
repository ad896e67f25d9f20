/*
 * Page breaks are stored as a position plus start and end values, a kind code and a manual flag,
 * all held by the shared PageBreak base class. HPageBreak and VPageBreak add only a Location
 * property, which turns the position into a cell range and back. HPageBreak reads the position
 * from a range's first row, and VPageBreak reads it from the first column.
 */
namespace Bytescout.Spreadsheet.Structures 
{ 
 public class HPageBreak : PageBreak 
 { 
  internal HPageBreak(uint position, uint start, uint end): base(position, start, end) 
  { 
  } 
  internal HPageBreak(uint position, uint start, uint end, short kind, bool isManual): base(position, start, end, kind, isManual) 
  { 
  } 
  /// <summary>
  /// The getter puts Position in the first two CellsRange arguments and zero in the last two. The
  /// setter reads only FirstRow, so every other field of the assigned range is dropped.
  /// </summary>
  public CellsRange Location 
  { 
    get 
    { 
     return new CellsRange((int)Position, (int)Position, 0, 0); 
    } 
    set 
    { 
     Position = (uint)value.FirstRow; 
    } 
  } 
 } 
 public class PageBreak 
 { 
  private uint position; 
  private uint start; 
  private uint end; 
  private short kind; 
  private bool isManual; 
  /// <summary>
  /// The short form sets kind to 1 and marks the break as not manual.
  /// </summary>
  internal PageBreak(uint position, uint start, uint end): this(position, start, end, 1, false) 
  { 
  } 
  internal PageBreak(uint position, uint start, uint end, short kind, bool isManual) 
  { 
   this.position = position; 
   this.start = start; 
   this.end = end; 
   this.kind = kind; 
   this.isManual = isManual; 
  } 
  internal uint Position 
  { 
    get 
    { 
     return position; 
    } 
    set 
    { 
     position = value; 
    } 
  } 
  internal uint Start 
  { 
    get 
    { 
     return start; 
    } 
    set 
    { 
     start = value; 
    } 
  } 
  internal uint End 
  { 
    get 
    { 
     return end; 
    } 
    set 
    { 
     end = value; 
    } 
  } 
  internal short Kind 
  { 
    get 
    { 
     return kind; 
    } 
    set 
    { 
     kind = value; 
    } 
  } 
  public bool IsManual 
  { 
    get 
    { 
     return isManual; 
    } 
    set 
    { 
     isManual = value; 
    } 
  } 
 } 
 public class VPageBreak : PageBreak 
 { 
  internal VPageBreak(uint position, uint start, uint end): base(position, start, end) 
  { 
  } 
  internal VPageBreak(uint position, uint start, uint end, short kind, bool isManual): base(position, start, end, kind, isManual) 
  { 
  } 
  /// <summary>
  /// This mirrors HPageBreak. Position goes in the last two CellsRange arguments, and the setter
  /// keeps only FirstColumn.
  /// </summary>
  public CellsRange Location 
  { 
    get 
    { 
     return new CellsRange(0, 0, (int)Position, (int)Position); 
    } 
    set 
    { 
     Position = (uint)value.FirstColumn; 
    } 
  } 
 } 
} 
