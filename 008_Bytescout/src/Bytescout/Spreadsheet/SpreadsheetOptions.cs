using System;
using System.ComponentModel;
using Bytescout.Spreadsheet.COM;
using System.Runtime.InteropServices;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// SpreadsheetOptions contains a set of general settings applicable to
	/// SpreadsheetDocument. 
	/// </summary>
	[
		ClassInterface(ClassInterfaceType.AutoDual),
		TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))
	]
	public class SpreadsheetOptions : ISpreadsheetOptions
	{
		/// <summary>
		/// Maximum number of rows in a sheet in the Excel 2003 standard.
		/// </summary>
		internal const uint Excel2003_MaxRowCountAllowed = UInt16.MaxValue + 1;

		/// <summary>
		/// Maximum number of rows in a sheet in the Excel 2007 standard.
		/// </summary>
		internal const uint Excel2007_MaxRowCountAllowed = 1048576;

		/// <summary>
		/// Maximum number of rows in a sheet in the Excel 2003 standard.
		/// </summary>
		internal const uint Excel_MaxRowCountAllowed = UInt16.MaxValue + 1;

		/// <summary>
		/// Maximum number of columns in a sheet in the Excel 2003 standard.
		/// </summary>
		internal const uint Excel2003_MaxColumnCountAllowed = 256;

		/// <summary>
		/// Maximum number of columns in a sheet in the Excel 2007 standard.
		/// </summary>
		internal const uint Excel2007_MaxColumnCountAllowed = 16384;

		/// <summary>
		/// Maximum length of text in one sheet cell in the Excel 2007 standard.
		/// </summary>
		internal const uint Excel2007_MaxStringLengthAllowedPerCell = 1024;

		/// <summary>
		/// Maximum length of text in one sheet cell in the Excel 2003-2007 standard.
		/// </summary>
		internal const uint Excel_MaxStringLengthAllowedPerCell = 32767;

		/// <summary>
		/// Maximum length of text in one sheet cell in the OpenOffice 3 standard.
		/// </summary>
		internal const uint OpenOffice3_MaxStringLengthAllowedPerCell = 60000;

		/// <summary>
		/// Initializes a new instance of the <see cref="SpreadsheetOptions"></see> class.
		/// </summary>
		public SpreadsheetOptions()
		{
		}

		private bool throwFormatIncompatibilities;

        private bool throwFormatLimits;

		private uint maxRowCountAllowed = Excel2003_MaxRowCountAllowed;

		private uint maxColumnCountAllowed = Excel2003_MaxColumnCountAllowed;

		private uint maxStringLengthAllowedPerCell = Excel_MaxStringLengthAllowedPerCell;

		private bool throwExceptionsOnUnsupportedFormula = true;

		/// <summary>
		/// Throw exception if data can be corrupted while saving to the file or stream.
		/// </summary>
		[Description("Throw exception if data can be corrupted while saving to the file or stream.")]
		public bool ThrowExceptionsOnFormatIncompatibilities {
			get {
				return throwFormatIncompatibilities;
			}
			set {
				throwFormatIncompatibilities = value;
			}
		}

		/// <summary>
		/// Throw exception if a cell containing too many characters or a sheet containing too
		/// many rows or columns will be saved.
		/// </summary>
		public bool ThrowExceptionsOnFormatLimits
		{
			get { return throwFormatLimits; }
			set { throwFormatLimits = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to throw exception when you
		/// specify a formula containing unsupported functions.
		/// </summary>
		/// <remarks>
		/// Since Excel includes too many functions, only the part of them are supported by default.
		/// </remarks>
		public bool ThrowExceptionOnUnsupportedFormula
		{
			get { return throwExceptionsOnUnsupportedFormula; }
			set { throwExceptionsOnUnsupportedFormula = value; }
		}

		/// <summary>
		/// The maximum number of rows in each spreadsheet allowed in the chosen file format.
		/// </summary>
		public uint MaxRowCountAllowed { get { return maxRowCountAllowed; } }

		/// <summary>
		/// The maximum number of columns in each spreadsheet allowed in the chosen file format.
		/// </summary>
		public uint MaxColumnCountAllowed { get { return maxColumnCountAllowed; } }

		/// <summary>
		/// Maximum number of characters per cell in the chosen file format.
		/// </summary>
		public uint MaxStringLengthAllowedPerCell
		{
			get { return maxStringLengthAllowedPerCell; }
		}

		/// <summary>
		/// Set limits to Excel 2003 standard.
		/// </summary>
		public void SetExcel2003Limits()
		{
			maxRowCountAllowed = Excel2003_MaxRowCountAllowed;
			maxColumnCountAllowed = Excel2003_MaxColumnCountAllowed;
			maxStringLengthAllowedPerCell = Excel_MaxStringLengthAllowedPerCell;
		}

		/// <summary>
		/// Set limits to Excel 2007 standard.
		/// </summary>
		public void SetExcel2007Limits()
		{
			maxRowCountAllowed = Excel2007_MaxRowCountAllowed;
			maxColumnCountAllowed = Excel2007_MaxColumnCountAllowed;
			maxStringLengthAllowedPerCell = Excel_MaxStringLengthAllowedPerCell;
		}

		/// <summary>
		/// Set limits to OpenOffice 3 standard.
		/// </summary>
		public void SetOpenOffice3Limits()
		{
			maxRowCountAllowed = Excel2003_MaxRowCountAllowed;
			maxColumnCountAllowed = Excel2007_MaxStringLengthAllowedPerCell;
			maxStringLengthAllowedPerCell = OpenOffice3_MaxStringLengthAllowedPerCell;
		}
	}
}
