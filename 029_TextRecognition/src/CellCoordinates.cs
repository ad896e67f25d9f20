/// <summary>
/// Contains a cell's position in the grid
/// </summary>
class CellCoordinates
{
	/// <summary>
	/// _x holds the row, _y the column and _height the layer. Map them through the properties, not
	/// by their names.
	/// </summary>
	private int _x, _y, _height;
	/// <summary>
	/// The constructor leaves this null until Cell is assigned.
	/// </summary>
	private Annotation _cell;

	/// <summary>
	/// Initializes coordinates with given parameters
	/// </summary>
	/// <param name="row">row index</param>
	/// <param name="column">column index</param>
	/// <param name="layer">layer index</param>
	public CellCoordinates(int row, int column, int layer)
	{
		_x = row;
		_y = column;
		_height = layer;
	}
	/// <summary>
	/// Gets or sets row
	/// </summary>
	public int Row { get { return _x; } set { _x = value; } }
	/// <summary>
	/// Gets or sets column
	/// </summary>
	public int Column { get { return _y; } set { _y = value; } }
	/// <summary>
	/// Gets or sets layer
	/// </summary>
	public int Layer { get { return _height; } set { _height = value; } }
	/// <summary>
	/// Gets or sets cell region
	/// </summary>
	public Annotation Cell { get { return _cell; } set { _cell = value; } }
}
