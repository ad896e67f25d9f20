using Bytescout.Spreadsheet.COM;
using Bytescout.Spreadsheet.Structures;
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Bytescout.Spreadsheet
{
	// Hyperlink
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HyperLink : COM.IHyperLink
	{
		// hyper link address
		private string address;

		// screen tip [helper Windows title] for hyperlink
		private string screenTip;

		// internal reference
		private string subAddress;

		// text to display
		private string textToDisplay;

		// cell or cells range hyperlink link to
		private CellsRange _Range=null;

		internal HyperLink(CellsRange Range)
		{ _Range=Range; }

		public HyperLink(CellsRange Range, string Address) : this(Range, Address, "", "", "")
		{ }

		public HyperLink(CellsRange Range, string Address, string SubAddress, string ScreenTip, string TextToDisplay)
		{
			// Validate address parameter
			if(Address==string.Empty)
			{
				throw new SpreadsheetException(Local.InvalidHyperLinkAddress);
			}

			_Range=Range;

			// parse Address parameter

			int posSubAddress=Address.IndexOf("#");
			if(posSubAddress>-1 && (SubAddress==null || SubAddress==string.Empty))
			{
				this.address=Address.Substring(0, posSubAddress);
				this.subAddress=Address.Substring(posSubAddress+1, Address.Length-posSubAddress-1);
			}
			else
			{
				this.address=Address;
			}

			// only not NULL and not EMPTY 
			if(SubAddress!=null && SubAddress!=String.Empty)
			{
				this.subAddress=SubAddress;
			}

			this.screenTip=ScreenTip;
			this.textToDisplay=TextToDisplay;
		}

		public string Address
		{
			get { return address; }
			set
			{
				address=value;

				if(TextToDisplay==string.Empty)
				{
					TextToDisplay=value;
				}
			}
		}

		public Bytescout.Spreadsheet.Structures.CellsRange Range
		{
			get { return _Range; }
		}

		public string ScreenTip
		{
			get { return screenTip; }
			set { screenTip=value; }
		}

		public string SubAddress
		{
			get { return subAddress; }
			set { subAddress=value; }
		}

		public string TextToDisplay
		{
			get { return textToDisplay; }
			set { textToDisplay=value; }
		}
	}

	// Hyperlinks collection
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HyperLinks : COM.IHyperLinks
	{
		Worksheet parent;

		internal HyperLinks(Worksheet parent)
		{ this.parent=parent; }

		// underlying array that stores all hyper links
		ArrayList hyperLinks=new ArrayList();

		// returns HyperLink specified by index
		public HyperLink this[int index]
		{
			get { return (HyperLink)hyperLinks[index]; }
			set { hyperLinks[index]=value; }
		}

		// return count of hyperlinks in collection
		public int Count
		{
			get { return hyperLinks.Count; }
		}

		// add hyperlink to hyperlinks collection
		public void Add(HyperLink item)
		{
			// add link to hyperlinks collection
			hyperLinks.Add(item);

			// create new range (cell) that will be associated with hyperlink
			Range linkedRange=parent.Range(item.Range.FirstRow,item.Range.FirstColumn,item.Range.LastRow,item.Range.LastColumn);

			// create new cell (first from new Range) that will be associated with hyperlink
			Cell linkedCell=parent[item.Range.FirstRow,item.Range.FirstColumn];

			// cells that already contain a value are left as they are
			if(linkedCell.Value!=null)
			{
				return;
			}

			// set font style for newly created cell
			linkedRange.FontUnderline=Constants.FontUnderlineStyle.Single;

			// set font color for newly created cell
			linkedRange.FontColor=System.Drawing.Color.Blue;

			// if we set TextToDisplay field then create new cell if need so and set cell value
			if(item.TextToDisplay!=null && item.TextToDisplay!=string.Empty)
			{

				linkedCell.Value=item.TextToDisplay;

				return;
			}

			// if TextToDisplay is not specified then display Address value in cell
			linkedCell.Value=item.Address;
		}

		// create new hyper link and add it to hyperlinks collection
		public void Add(CellsRange Anchor, string Address, string SubAddress, string ScreenTip, string TextToDisplay)
		{
			// add link to hyperlinks collection
			Add(new HyperLink(Anchor,Address,SubAddress,ScreenTip,TextToDisplay));
		}
	
		// remove hyperlink specified by index from hyperlinks collection
		public void RemoveAt(int index)
		{
			// get current hyperlink from hyperlinks collection
			HyperLink aHyperLink=this[index];

			// create new range (cell) that is associated with hyperlink
			Range linkedRange=parent.Range(aHyperLink.Range.FirstRow,aHyperLink.Range.FirstColumn,aHyperLink.Range.LastRow,aHyperLink.Range.LastColumn);

			// remove underlining
			linkedRange.FontUnderline=Constants.FontUnderlineStyle.None;

			// restore font color to default
			linkedRange.FontColor=System.Drawing.Color.Black;

			// remove link from collection
			hyperLinks.RemoveAt(index);
		}
	}
}
