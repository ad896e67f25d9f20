using System.Collections.Generic;

namespace Bytescout.PDFExtractor
{
	public partial class TextExtractor
	{
		/// <summary>
		/// All matches of the regular expression on the page, in order.
		/// </summary>
		public ISearchResult[] FindAll(int pageIndex, string regex, bool caseSensitive)
		{
			List<ISearchResult> found = new List<ISearchResult>();
			bool regexSearch = RegexSearch;
			RegexSearch = true;
			try
			{
				for (bool more = Find(pageIndex, regex, caseSensitive); more; more = FindNext())
				{
					SearchResult result = (SearchResult)FoundText;
					SearchResult copy = new SearchResult(result.Text, result.Left, result.Top, result.Width, result.Height) { PageIndex = pageIndex };
					copy.Elements.AddRange(result.Elements);
					found.Add(copy);
				}
			}
			finally
			{
				RegexSearch = regexSearch;
			}
			return found.ToArray();
		}
	}
}
