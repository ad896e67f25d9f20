/*
 * Holds one heading pair, a heading string and an int count of parts, exposed through
 * IVtHeadingPair and set without validation.
 */
using Bytescout.Spreadsheet.COM;

namespace Bytescout.MSCompoundFile
{
	public class VtHeadingPair : IVtHeadingPair
	{
		#region Declarations
		private string vt_headingstring;
		private int structure;
		#endregion

		public VtHeadingPair()
		{}

		#region Properties
		public string headingString
		{
			get { return vt_headingstring; }
			set { vt_headingstring = value;}
		}
	
		public int headerParts
		{
			get { return structure; }
			set { structure = value;}
		}
		#endregion
	}
}
