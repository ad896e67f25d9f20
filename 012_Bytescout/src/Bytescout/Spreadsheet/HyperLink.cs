namespace Bytescout.Spreadsheet
{
	using System;

	/// <summary>
	/// Represents a hyperlink in the specified range. 
	/// </summary>
	/// <see cref="Worksheet.HyperLinks"/>
	public class HyperLink: COM.IHyperLink
	{
		#region VARIABLES
		private string _Address;
		private string _ScreenTip;
		private string _SubAddress;
		private string _TextToDisplay;
		private Structures.CellsRange _Range;

		#endregion
		#region CONSTRUCTORS
		internal HyperLink(Structures.CellsRange Range)
		{
			this._Range = Range;
		}

		/// <summary>
		/// Initializes a new instance of GenericHyperLink class.
		/// </summary>
		/// <param name="Range">A cell or a range of cells where the hyperlink is anchored.</param>
		/// <param name="Address">The hyperlink address.</param>
		public HyperLink(Structures.CellsRange Range, string Address): this(Range, Address, "", "", "")
		{
		}

		/// <summary>
		/// Initializes a new instance of GenericHyperLink class.
		/// </summary>
		/// <exception cref="SpreadsheetException">Upon creation will hand if Address parameter is not set.</exception>	
		/// <param name="Range">A cell or a range of cells where the hyperlink is anchored.</param>
		/// <param name="Address">The hyperlink address.</param>
		/// <param name="ScreenTip">The ScreenTip to be displayed.</param>
		/// <param name="SubAddress">A named location within a Microsoft Excel file or within another file. If an address is not supplied, Subaddress contains just a named location, and the document for that location is the current Microsoft Excel file.</param>
		/// <param name="TextToDisplay">The value of the hyperlink.</param>
		public HyperLink(Structures.CellsRange Range, string Address, string SubAddress, string ScreenTip, string TextToDisplay)
		{
			// process Address, so the user may use: 'address?SubAddressValue'
			if(Address == string.Empty)
				throw new SpreadsheetException(ErrorMessages.HyperLinkAddressNotSet);

			// get prefixed address if available
			int quest_mark = Address.IndexOf("?");

			if(quest_mark > -1)
			{
				if(SubAddress == string.Empty || SubAddress == null)
				{
					this._Address = Address.Substring(0, quest_mark); 
					this._SubAddress = Address.Substring(quest_mark+1);
				}
				else
					this._Address = Address;
			}
			else
				this._Address = Address;

			if((SubAddress != null) && (SubAddress != string.Empty))
				this._SubAddress = SubAddress;

			this._Range = Range;
			this._ScreenTip = ScreenTip;
			this._TextToDisplay = TextToDisplay;
		}
		#endregion
		#region PUBLIC
		/// <summary>
		/// Gets or sets the address of the hyperlink. Clear the Address property to delete the hyperlink.
		/// </summary>
		/// <remarks>If the TextToDisplay property is not defined, it is set to the Address property.</remarks>
		public string Address
		{
			get
			{
				return this._Address;
			}
			set
			{
				this._Address = value;
				if(this.TextToDisplay == string.Empty)
					TextToDisplay = value;
			}
		}

		/// <summary>
		/// Gets Range object representing the cell or cells where the hyperlink is anchored.
		/// </summary>
		public Bytescout.Spreadsheet.Structures.CellsRange Range
		{
			get
			{
				return this._Range;
			}
		}

		/// <summary>
		/// Gets or sets the ScreenTip text to be displayed when the mouse pointer is paused over the hyperlink.
		/// </summary>
		public string ScreenTip
		{
			get
			{
				return this._ScreenTip;
			}
			set
			{
				this._ScreenTip = value;
			}
		}

		/// <summary>
		/// Gets or sets the subaddress of the hyperlink. Subaddress refers to a named location within the file.
		/// </summary>
		public string SubAddress
		{
			get
			{
				return this._SubAddress;
			}
			set
			{
				this._SubAddress = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the hyperlink.
		/// </summary>
		public string TextToDisplay
		{
			get
			{
				return this._TextToDisplay;
			}
			set
			{
				this._TextToDisplay = value;
			}
		}
		#endregion
	}
}
