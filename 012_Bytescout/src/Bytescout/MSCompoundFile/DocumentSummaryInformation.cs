/*
 * Holds document summary values as plain fields exposed through IDocumentSummaryInformation. Each
 * property only reads or writes its own backing field, with no validation, conversion or link to
 * any other member. Nothing here parses or serializes the values, so unset strings and arrays stay
 * null, counts stay 0 and flags stay false.
 */
using System;
using Bytescout.Spreadsheet.COM;

namespace Bytescout.MSCompoundFile
{
	public class DocumentSummaryInformation : IDocumentSummaryInformation
	{
		#region Declarations
		private short codepage;
		private string category;
		private string presformat;
		private int bytecount;
		private int linecount;
		private int paracount;
		private int slidecount;
		private int notecount;
		private int hiddencount;
		private int mmclipcount;
		private bool scale;
		/// <summary>
		/// Headingpair returns this array instance itself, so changing its elements changes what
		/// this object holds. The same holds for vtdocparts through Docparts.
		/// </summary>
		private VtHeadingPair[] vtheadingpair;
		private string[] vtdocparts;
		private string manager;
		private string company;
		private bool linksdirty;
		private int cchwithspaces;
		private bool shareddoc;
		private bool hyperlinkschanged;
		private int version;
		private string contenttype;
		private string contentstatus;
		private string language;
		private string docversion;
		#endregion

		/// <summary>
		/// Every field keeps its default until a property is set.
		/// </summary>
		public DocumentSummaryInformation()
		{
		}

		#region Properties
		public short Codepage
		{
			get { return codepage; }
			set { codepage = value;}
		}
		public string Category
		{
			get { return category; }
			set { category = value;}
		}
		public string Presformat
		{
			get { return presformat; }
			set { presformat = value;}
		}
		public int Bytecount
		{
			get { return bytecount; }
			set { bytecount = value;}
		}
		public int Linecount
		{
			get { return linecount; }
			set { linecount = value;}
		}
		public int Paracount
		{
			get { return paracount; }
			set { paracount = value;}
		}
		public int Slidecount
		{
			get { return slidecount; }
			set { slidecount = value;}
		}
		public int Notecount
		{
			get { return notecount; }
			set { notecount = value;}
		}
		public int Hiddencount
		{
			get { return hiddencount; }
			set { hiddencount = value;}
		}
		public int Mmclipcount
		{
			get { return mmclipcount; }
			set { mmclipcount = value;}
		}
		public bool Scale
		{
			get { return scale; }
			set { scale = value;}
		}
		/// <summary>
		/// Null is accepted on set and comes back unchanged on get.
		/// </summary>
		public VtHeadingPair[] Headingpair
		{
			get { return vtheadingpair; }
			set { vtheadingpair = value;}
		}
		public string[] Docparts
		{
			get { return vtdocparts; }
			set { vtdocparts = value;}
		}
		public string Manager
		{
			get { return manager; }
			set { manager = value;}
		}
		public string Company
		{
			get { return company; }
			set { company = value;}
		}
		public bool Linksdirty
		{
			get { return linksdirty; }
			set { linksdirty = value;}
		}
		public int Cchwithspaces
		{
			get { return cchwithspaces; }
			set { cchwithspaces = value;}
		}
		public bool Shareddoc
		{
			get { return shareddoc; }
			set { shareddoc = value;}
		}
		public bool Hyperlinkschanged
		{
			get { return hyperlinkschanged; }
			set { hyperlinkschanged = value;}
		}
		public int Version
		{
			get { return version; }
			set { version = value;}
		}
		public string Contenttype
		{
			get { return contenttype; }
			set { contenttype = value;}
		}
		public string Contentstatus
		{
			get { return contentstatus; }
			set { contentstatus = value;}
		}
		public string Language
		{
			get { return language; }
			set { language = value;}
		}
		public string Docversion
		{
			get { return docversion; }
			set { docversion = value;}
		}
		#endregion
	}
}
