namespace Bytescout.Spreadsheet.Generic
{
	using System;
	using Bytescout.Spreadsheet.Structures;

	/// <summary>
	///  Represents collection of vertical page breaks in the worksheet. 
	/// </summary>
	/// <remarks>Use Worksheet.VPageBreaks to acccess GenericVPageBreaks object inside of Bytescout.Spreadsheet.Generic.CSFExportTarget.</remarks>
	/// <see cref="Worksheet.VPageBreaks"/>
	public class VPageBreaks: PageBreaks
	{
		#region CONSTRUCTORS
		internal VPageBreaks()
		{}

		internal VPageBreaks(int p)
			: base(p)
		{
		}			
		#endregion
		#region PUBLIC
		/// <summary>
		/// Gets VPageBreak at specified index.
		/// </summary>
		/// <param name="index">Index of VPageBreak to get.</param>
		/// <returns>VPageBreak at specified index.</returns>
		public new Bytescout.Spreadsheet.Structures.VPageBreak this[int index]
		{
			get
			{
				return (Bytescout.Spreadsheet.Structures.VPageBreak)base[index];
			}
		}

		#region Add
		/// <summary>
		/// Adds a new Vertical PageBreak to the worksheet.
		/// </summary>
		/// <param name="range">Range to add page break at.</param>
		/// <returns>Instance of Bytescout.Spreadsheet.Structures.VPageBreak</returns>
		public Bytescout.Spreadsheet.Structures.VPageBreak Add(Range range)
		{
			Bytescout.Spreadsheet.Structures.VPageBreak pagebreak = new Bytescout.Spreadsheet.Structures.VPageBreak((ushort)range.LeftColumnIndex, 0, 65535);
			this.Append(pagebreak);
			return pagebreak;
		}
		/// <summary>
		/// Adds a new Vertical PageBreak to the worksheet.
		/// </summary>
		/// <param name="range">Range to add page break at.</param>
		/// <returns>Instance of Bytescout.Spreadsheet.Structures.VPageBreak</returns>
		public Bytescout.Spreadsheet.Structures.VPageBreak Add(Bytescout.Spreadsheet.Structures.CellsRange range)
		{
			Bytescout.Spreadsheet.Structures.VPageBreak pagebreak = new Bytescout.Spreadsheet.Structures.VPageBreak((ushort)range.FirstColumn, 0, 65535);
			this.Append(pagebreak);
			return pagebreak;
		}
		#endregion
		#endregion
	}
}
