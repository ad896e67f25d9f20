/*
 * Holds summary values as fields behind ISummaryInformation, and the plain properties read and
 * write them unchecked. The four time properties keep each 64-bit file time split across a
 * GridPoint, with the high 32 bits in Row and the low 32 bits in Column. They convert to and from
 * DateTime in UTC through FromFileTimeUtc and ToFileTimeUtc.
 */
using System;
using Bytescout.Spreadsheet.COM;

namespace Bytescout.MSCompoundFile
{
	public class SummaryInformation : ISummaryInformation 
	{
		#region Declarations
		private short codepage;
		private string title;
		private string subject;
		private string author;
		private string keywords;
		private string comments;
		private string template;
		private string lastauthor;
		private string revisionnumber;
		private int pagecount;
		private int wordcount;
		private int charcount;
		private string applicationname;
		private int security;

		/// <summary>
		/// Row holds the high half of the file time and Column the low half; the three stamps below
		/// use the same layout.
		/// </summary>
		internal GridPoint EditTimeStamp;
		internal GridPoint LastPrintedStamp;
		internal GridPoint CreateDateTimeStamp;
		internal GridPoint LastSavedDateTimeStamp;
		#endregion


		public SummaryInformation()
		{}

		#region Properties
		public short Codepage
		{
			get { return codepage; }
			set { codepage = value;}
		}

		public string Title
		{
			get { return title; }
			set { title = value;}
		}	

		public string Subject
		{
			get { return subject; }
			set { subject = value;}
		}

		public string Author
		{
			get { return author; }
			set { author = value;}
		}

		public string Keywords
		{
			get { return keywords; }
			set { keywords = value;}
		}

		public string Comments
		{
			get { return comments; }
			set { comments = value;}
		}
		public string Template
		{
			get { return template; }
			set { template = value;}
		}
		public string LastAuthor
		{
			get { return lastauthor; }
			set { lastauthor = value;}
		}
		public string RevisionNumber
		{
			get { return revisionnumber; }
			set { revisionnumber = value;}
		}
		public int PageCount
		{
			get { return pagecount; }
			set { pagecount = value;}
		}
		public int WordCount
		{
			get { return wordcount; }
			set { wordcount = value;}
		}
		public int CharCount
		{
			get { return charcount; }
			set { charcount = value;}
		}
		public string ApplicationName
		{
			get { return applicationname; }
			set { applicationname = value;}
		}
		public int Security
		{
			get { return security; }
			set { security = value;}
		}
		public System.DateTime EditTime
		{
			get 
			{
				// Column is cast to uint so a low half with its top bit set is not sign-extended.
				// Row 1 and Column -2147483648 give 4294967296 + 2147483648 = 6442450944. A
				// negative Row gives a negative time, which FromFileTimeUtc rejects with an
				// exception.
				long time = (((long)EditTimeStamp.Row) << 32) + (uint)EditTimeStamp.Column;
				return System.DateTime.FromFileTimeUtc(time);
			}
			set 
			{
				long time = value.ToFileTimeUtc();
				// A low half with its top bit set wraps into a negative int, and the getter's uint
				// cast undoes that. ToFileTimeUtc throws for times before the file-time epoch.
				EditTimeStamp.Column = (int) (time & 0xFFFFFFFF);
				EditTimeStamp.Row = (int) (time >>32);
			}
		}
		public System.DateTime LastPrinted
		{
			get 
			{
				// Recombined the same way as EditTime.
				long time = (((long)LastPrintedStamp.Row) << 32) + (uint)LastPrintedStamp.Column;
				return System.DateTime.FromFileTimeUtc(time);
			}
			set 
			{
				long time = value.ToFileTimeUtc();
				LastPrintedStamp.Column = (int) (time & 0xFFFFFFFF);
				LastPrintedStamp.Row = (int) (time >>32);
			}
		}
		public System.DateTime CreateDateTime
		{
			get 
			{
				long time = (((long)CreateDateTimeStamp.Row) << 32) + (uint)CreateDateTimeStamp.Column;
				return System.DateTime.FromFileTimeUtc(time);
			}
			set 
			{
				long time = value.ToFileTimeUtc();
				CreateDateTimeStamp.Column = (int) (time & 0xFFFFFFFF);
				CreateDateTimeStamp.Row = (int) (time >>32);
			}
		}
		public System.DateTime LastSavedDateTime
		{
			get 
			{
				long time = (((long)LastSavedDateTimeStamp.Row) << 32) + (uint)LastSavedDateTimeStamp.Column;
				return System.DateTime.FromFileTimeUtc(time);
			}
			set 
			{
				long time = value.ToFileTimeUtc();
				LastSavedDateTimeStamp.Column = (int) (time & 0xFFFFFFFF);
				LastSavedDateTimeStamp.Row = (int) (time >>32);
			}
		}
		#endregion
	}
}
