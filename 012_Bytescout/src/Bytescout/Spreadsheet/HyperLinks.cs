namespace Bytescout.Spreadsheet
{
	using System;
	using System.Collections;
	
	/// <summary>
	/// Represents a collection of Hyperlinks in the Worksheet.
	/// </summary>
	/// <see cref="Worksheet.HyperLinks"/>
	public class HyperLinks: Bytescout.Spreadsheet.COM.IHyperLinks
	{
		private Worksheet _Worksheet;
		private System.Collections.ArrayList _Collection = new System.Collections.ArrayList();

		internal HyperLinks(Worksheet worksheet)
		{
			this._Worksheet = worksheet;
		}

		#region PROPERTIES
		/// <summary>
		/// Gets a hyperlink by it's index.
		/// </summary>
		public HyperLink this[int index]
		{
			get
			{
				return (HyperLink)_Collection[index];
			}
			set
			{
				_Collection[index] = value;
			}
		}

		/// <summary>
		/// Gets number of hyperlinks in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return _Collection.Count;
			}
		}
		#endregion
		#region PUBLIC

		/// <summary>
		/// Adds a new hyperlink to the collection of hyperlinks.
		/// </summary>
		/// <param name="item">Hyperlink to add.
		/// </param>
		public void Add(HyperLink item)
		{
			int index = _Collection.Add(item);

			Range range = _Worksheet.Range(item.Range.FirstRow, item.Range.FirstColumn, item.Range.LastRow, item.Range.LastColumn);
			Cell cell = _Worksheet[item.Range.FirstRow, item.Range.FirstColumn];

			if (cell.Value == null)
			{
				range.FontUnderline = Constants.FontUnderlineStyle.Single;
				range.FontColor = System.Drawing.Color.Blue;

				if ((item.TextToDisplay != null) && (item.TextToDisplay != string.Empty))
					cell.Value = item.TextToDisplay;
				else if ((cell.Value == null) || ((cell.Value is string) && (cell.stringValue == string.Empty)))
					cell.Value = item.Address;
			}
		}

		/// <summary>
		/// Adds a new hyperlink to the collection of hyperlinks.
		/// </summary>
		/// <param name="Anchor">A cell or a range of cells where the hyperlink is anchored.</param>
		/// <param name="Address">The hyperlink address.</param>
		/// <param name="SubAddress">A named location within a Microsoft Excel file or within another file. If an address is not supplied, Subaddress contains just a named location, and the document for that location is the current Microsoft Excel file.</param>
		/// <param name="ScreenTip">The ScreenTip to be displayed.</param>
		/// <param name="TextToDisplay">The value of the hyperlink.</param>
		public void Add(Bytescout.Spreadsheet.Structures.CellsRange Anchor, string Address, string SubAddress, string ScreenTip, string TextToDisplay)
		{
			this.Add(new HyperLink(Anchor, Address, SubAddress, ScreenTip, TextToDisplay));
		}

		/// <summary>
		/// Removes hyperlink at specified index.
		/// </summary>
		public void RemoveAt(int index)
		{
			HyperLink link = this[index];

			Range range = this._Worksheet.Range(link.Range.FirstRow, link.Range.FirstColumn, link.Range.LastRow, link.Range.LastColumn);

			range.FontUnderline = Constants.FontUnderlineStyle.None;
			range.FontColor = System.Drawing.Color.Black;

			_Collection.RemoveAt(index);
		}
		#endregion
	}
}
