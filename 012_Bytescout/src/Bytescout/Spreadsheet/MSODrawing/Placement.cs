namespace Bytescout.Spreadsheet.MSODrawing
{
	/// <summary>
	/// Shape placement by cells.
	/// </summary>
	public enum Placement : byte
	{
		/// <summary>
		/// Move and size with cells.
		/// </summary>
		MoveAndSize = 1, 

		/// <summary>
		/// Move but dont' resize with cells 
		/// </summary>
		Move = 2,

		/// <summary>
		/// Free floating
		/// </summary>
		FreeFloating = 3
	}
}
