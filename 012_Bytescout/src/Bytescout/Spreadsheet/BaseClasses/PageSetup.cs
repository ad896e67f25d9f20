using System;
using System.Text;
using System.Text.RegularExpressions;

using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet.BaseClasses
{
	/// <summary>
	/// Page setup and print options of a worksheet.
	/// </summary>
	public class PageSetup : SettingsBase
	{
		private Bytescout.Spreadsheet.Constants.PaperSize m_printPaperSize;
		private ushort m_printZoom;
		private short m_firstPageNumber;
		private ushort m_fitToPagesWide;
		private ushort m_fitToPagesTall;
		private Bytescout.Spreadsheet.Constants.PageOrder m_printOrder;
		private Bytescout.Spreadsheet.Constants.PageOrientation m_printOrientation;
		private PrinterSettingsBlob m_printOrientation_complex;
		private bool m_isBlackAndWhite;
		private bool m_isDraft;
		private bool m_printNotes;
		private bool m_useFirstPageNumber;
		private bool m_printNotesAtEnd;
		private Bytescout.Spreadsheet.Constants.PrintErrors m_printErrors = PrintErrors.Displayed;	// Print errors mode
		private ushort m_printQualityHorizontal;
		private ushort m_printQualityVertical;
		private double m_printVerticalMargin;
		private double m_printHorizontalMargin;
		private ushort m_printCopies;
		private double m_printBottomMargin;
		private double m_printLeftMargin;
		private double m_printRightMargin;
		private double m_printTopMargin;
		private bool m_centerHorizontally;
		private bool m_centerVertically;
		private string m_headerLeftString;
		private string m_headerCenterString;
		private string m_headerRightString;
		private string m_footerLeftString;
		private string m_footerCenterString;
		private string m_footerRightString;
		private bool m_printNotSaved = true;

		/// <summary>
		/// Ctor
		/// </summary>
		public PageSetup()
		{
			m_printLeftMargin = 50.4;
			m_printRightMargin = 50.4;
			m_printTopMargin = 54;
			m_printBottomMargin = 54;

			m_printVerticalMargin = 21.6; //0.3 inches
			m_printHorizontalMargin = 21.6; //0.3 inches

			m_printQualityHorizontal = 300;
			m_printQualityVertical = 300;

			m_printOrder = PageOrder.DownThenOver;
			m_printOrientation = PageOrientation.Portrait;
			m_printPaperSize = PaperSize.PaperA4;
			m_printZoom = 100;
			m_printErrors = PrintErrors.Displayed;
		}

		#region Public properties

		/// <summary>
		/// Gets or sets paper size
		/// </summary>
		public Bytescout.Spreadsheet.Constants.PaperSize PaperSize
		{
			get { return m_printPaperSize; }
			set { m_printPaperSize = value; }
		}

		/// <summary>
		/// Gets or sets zoom percentage of the page
		/// </summary>
		public ushort Zoom
		{
			get { return m_printZoom; }
			set	{ m_printZoom = value; }
		}

		/// <summary>
		/// Gets or sets first page number
		/// </summary>
		public short FirstPageNumber
		{
			get { return m_firstPageNumber; }
			set { m_firstPageNumber = value; }
		}

		/// <summary>
		/// Gets or sets flag indicating if first page number should be used
		/// </summary>
		public bool UseFirstPageNumber
		{
			get { return m_useFirstPageNumber; }
			set { m_useFirstPageNumber = value; }
		}

		/// <summary>
		/// Gets or sets a fit-to-page zoom for horizontal pages
		/// </summary>
		public ushort FitToPagesWide
		{
			get { return m_fitToPagesWide; }
			set { m_fitToPagesWide = value; }
		}

		/// <summary>
		/// Gets or sets a fit-to-page zoom for vertical pages
		/// </summary>
		public ushort FitToPagesTall
		{
			get { return m_fitToPagesTall; }
			set { m_fitToPagesTall = value; }
		}

		/// <summary>
		/// Gets or sets a order to print pages
		/// </summary>
		public Bytescout.Spreadsheet.Constants.PageOrder Order
		{
			get { return m_printOrder; }
			set { m_printOrder = value; }
		}

		/// <summary>
		/// Gets or sets a page orientation style
		/// </summary>
		public Bytescout.Spreadsheet.Constants.PageOrientation Orientation
		{
			get { return m_printOrientation; }

			set 
			{ 
				if (value == PageOrientation.Landscape)
				{
					if (Layout == null)
					{
						Layout = new PrinterSettingsBlob();
					}
				}
				m_printOrientation = value;
				
				if (Layout != null)
				{
					Layout.Orientation = (short)(value == PageOrientation.Portrait ? 1 : 2);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if print a page in black and white fashion
		/// </summary>
		public bool BlackAndWhite
		{
			get { return m_isBlackAndWhite; }
			set { m_isBlackAndWhite = value; }
		}

		/// <summary>
		/// Gets or sets a flag indicating if a page is in draft mode
		/// </summary>
		public bool Draft
		{
			get { return m_isDraft; }
			set { m_isDraft = value; }
		}

		/// <summary>
		/// Gets or sets where comments are printed
		/// </summary>
		public Bytescout.Spreadsheet.Constants.PrintLocation PrintComments
		{
			get 
			{
				if (!m_printNotes)
				{
					return Bytescout.Spreadsheet.Constants.PrintLocation.PrintNoComments;
				}

				if (m_printNotesAtEnd)
				{
					return Bytescout.Spreadsheet.Constants.PrintLocation.PrintSheetEnd;
				}
				else
				{
					return Bytescout.Spreadsheet.Constants.PrintLocation.PrintInPlace;
				}
			}

			set 
			{ 
				switch(value)
				{
					case Bytescout.Spreadsheet.Constants.PrintLocation.PrintNoComments:
						m_printNotes = false;
						m_printNotesAtEnd = false;
						break;
					
					case Bytescout.Spreadsheet.Constants.PrintLocation.PrintInPlace:
						m_printNotes = true;
						m_printNotesAtEnd = false;
						break;
					
					case Bytescout.Spreadsheet.Constants.PrintLocation.PrintSheetEnd:
						m_printNotes = true;
						m_printNotesAtEnd = true;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the print notes flag
		/// </summary>
		public bool PrintNotes
		{
			get { return m_printNotes; }
			set { m_printNotes = value; }
		}

		internal bool PrintSheetEndFlag
		{
			get { return m_printNotesAtEnd; }
			set { m_printNotesAtEnd = value; }
		}

		/// <summary>
		/// Gets or sets a mode of how printer should react on errors
		/// </summary>
		public Bytescout.Spreadsheet.Constants.PrintErrors PrintErrors
		{
			get { return m_printErrors; }
			set { m_printErrors = value; }
		}

		/// <summary>
		/// Gets or sets a quality of horizontal option of a page
		/// </summary>
		public ushort PrintQualityHorizontal
		{
			get { return m_printQualityHorizontal; }
			set	{ m_printQualityHorizontal = value;	}
		}

		/// <summary>
		/// Gets or sets a quality of vertical option of a page
		/// </summary>
		public ushort PrintQualityVertical
		{
			get { return m_printQualityVertical; }
			set	{ m_printQualityVertical = value; }
		}

		/// <summary>
		/// Gets or sets a header margin option
		/// </summary>
		public double HeaderMargin
		{
			get { return m_printVerticalMargin; }
			set	{ m_printVerticalMargin = value; }
		}

		/// <summary>
		/// Gets or sets a footer margin option
		/// </summary>
		public double FooterMargin
		{
			get { return m_printHorizontalMargin; }
			set	{ m_printHorizontalMargin = value; }
		}

		/// <summary>
		/// Gets or sets a number of copies to print
		/// </summary>
		public ushort Copies
		{
			get { return m_printCopies; }
			set { m_printCopies = value; }
		}

		internal bool PrintEnabled
		  { set { m_printNotSaved = value; }
			get { return m_printNotSaved; }
		}
		internal ushort PrintFlags
		{
			get
			{
				ushort uiTemp = (ushort)((ushort)m_printOrder | (m_printOrientation == PageOrientation.Portrait ? 2 : 0));
				if (Layout == null || Layout.Data.Length == 0)
				{
					uiTemp |= 4;
				}
				if (m_isBlackAndWhite)
				{
					uiTemp |= 8;
				}
				if (m_isDraft)
				{
					uiTemp |= 16;
				}
				if (m_printNotes)
				{
					uiTemp |= 32;
				}
				if (m_useFirstPageNumber)
				{
					uiTemp |= 128;
				}
				if (m_printNotesAtEnd)
				{
					uiTemp |= 512;
				}
				uiTemp = (ushort)(uiTemp | ((ushort)m_printErrors << 10));
				return uiTemp;
			}
		}
		public double BottomMargin
		{
			get { return m_printBottomMargin; }
			set { m_printBottomMargin = value; }
		}
		public double LeftMargin
		{
			get { return m_printLeftMargin; }
			set	{ m_printLeftMargin = value; }
		}
		public double RightMargin
		{
			get { return m_printRightMargin; }
			set	{ m_printRightMargin = value; }
		}
		public double TopMargin
		{
			get { return m_printTopMargin; }
			set	{ m_printTopMargin = value; }
		}
		public bool CenterHorizontally
		{
			get { return m_centerHorizontally; }
			set { m_centerHorizontally = value; }
		}
		public bool CenterVertically
		{
			get { return m_centerVertically; }
			set { m_centerVertically = value; }
		}
		internal PrinterSettingsBlob Layout
		{
			get { return m_printOrientation_complex; }
			set { m_printOrientation_complex = value; }
		}
		public string LeftHeader
		{
			get	{ return m_headerLeftString; }
			set	{ m_headerLeftString = value; }
		}
		public string CenterHeader
		{
			get { return m_headerCenterString; }
			set	{ m_headerCenterString = value; }
		}
		public string RightHeader
		{
			get { return m_headerRightString; }
			set	{ m_headerRightString = value; }
		}
		public string LeftFooter
		{
			get { return m_footerLeftString; }
			set	{ m_footerLeftString = value; }
		}
		public string CenterFooter
		{
			get	{ return m_footerCenterString; }
			set { m_footerCenterString = value; }
		}
		public string RightFooter
		{
			get { return m_footerRightString; }
			set	{ m_footerRightString = value; }
		}

		internal string Header 
		{ 
			get 
			{
				return SerializeHeaderFooter(LeftHeader, CenterHeader, RightHeader);
			}
			set 
			{
				DeSerializeHeaderFooter(
					value, out m_headerLeftString, 
					out m_headerCenterString, out m_headerRightString);
			}
		}

		internal string Footer 
		{ 
			get 
			{
				return SerializeHeaderFooter(LeftFooter, CenterFooter, RightFooter);
			}
			set 
			{
				DeSerializeHeaderFooter(
					value, out m_footerLeftString, 
					out m_footerCenterString, out m_footerRightString);
			}
		}

		// return serialized page header or footer
		private	string SerializeHeaderFooter(string left, string center, string right)
		{
			StringBuilder sb = new StringBuilder();
			if (left != null && left != string.Empty)
			{
				sb.Append("&L");
				sb.Append(left);
			}

			if (center != null && center != string.Empty)
			{
				sb.Append("&C");
				sb.Append(center);
			}

			if (right != null && right != string.Empty)
			{
				sb.Append("&R");
				sb.Append(right);
			}

			if (sb.Length > 0)
			{
				return sb.ToString();
			}

			return string.Empty;
		}

		// Split serialized page header or footer into parts
		private	void DeSerializeHeaderFooter(string r, out string left, out string center, out string right)
		{
			left = String.Empty;
			center = String.Empty;
			right = String.Empty;

			if (r == null || r == String.Empty)
			{
				return;
			}

			int leftIndex = -1;
			int centerIndex = -1;
			int rightIndex = -1;
			
			Match matchLeft = Regex.Match(r, @"&[Ll]");
			if (matchLeft.Success)
			{
				leftIndex = matchLeft.Index;
			}

			Match matchCenter = Regex.Match(r, @"&[Cc]");
			if (matchCenter.Success)
			{
				centerIndex = matchCenter.Index;
			}
			else
			{
				matchCenter = Regex.Match(r, @"&[LlRr]");
				if (matchCenter.Success)
				{
					centerIndex = matchCenter.Index + 1;
				}
			}

			Match matchRight = Regex.Match(r, @"&[Rr]");
			if (matchRight.Success)
			{
				rightIndex = matchRight.Index;
			}
			else
			{
				matchRight = Regex.Match(r, @"&[LlCc]");
				if (matchRight.Success)
				{
					rightIndex = matchRight.Index + 1;
				}
			}

			if (leftIndex > -1)
			{
				int indexOfNext = centerIndex > -1 ? centerIndex : rightIndex > -1 ? rightIndex : r.Length;
				left = r.Substring(leftIndex + 2, indexOfNext - leftIndex - 2);
			}

			if (centerIndex > -1)
			{
				int indexOfNext = rightIndex > -1 ? rightIndex : r.Length;
				center = r.Substring(centerIndex + 2, indexOfNext - centerIndex - 2);
			}

			if (rightIndex > -1)
			{
				right = r.Substring(rightIndex + 2, r.Length - rightIndex - 2);
			}
		}
		#endregion
	}
}
