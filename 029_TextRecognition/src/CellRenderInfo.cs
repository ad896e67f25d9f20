using System;
using System.Drawing;

/// <summary>
/// Holds the data needed to render one table cell
/// </summary>
class CellRenderInfo
{
	/// <summary>
	/// Content group for that cell if it is present
	/// </summary>
	public CellGroup Source;
	/// <summary>
	/// Region where the cell is rendered
	/// </summary>
	public Annotation RenderingCell;
	/// <summary>
	/// Template region of the cell
	/// </summary>
	public Annotation Template;
	/// <summary>
	/// Index of cell in parent line.
	/// </summary>
	public int CellIndexInLine = -1;

	/// <summary>
	/// Formats this cell to string
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		// A null Source gives an empty prefix, but RenderingCell is always dereferenced, so it
		// must be set before formatting.
		return string.Format((this.Source != null ? Source.ToString() : "")
			+ ", RenderingCell: " + this.RenderingCell.ToString());
	}

	/// <summary>
	/// Initializes cell with given parameters
	/// </summary>
	/// <param name="source">content group of the cell; a copy is stored</param>
	/// <param name="renderingCell">region where the cell is rendered</param>
	/// <param name="template">template region of the cell</param>
	public CellRenderInfo(CellGroup source, Annotation renderingCell, Annotation template)
	{
		this.RenderingCell = renderingCell;
		// Clone is called on source, so a null source throws here. After construction Source is
		// non-null unless the public field is later reassigned.
		this.Source = source.Clone();
		this.Template = template;
		// Stays -1 until a caller assigns the cell's position in its line.
		this.CellIndexInLine = -1;
	}
}
