#if !COM
using Microsoft.Win32;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.COM;
#else
using Microsoft.Win32;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.COM;
#endif

namespace Bytescout.Spreadsheet
{
	public class SearchOptions : ISearchOptions
	{
		public SearchOptions()
		{
		}


		#region Properties
		public string SearchString
		{
			get
			{
				return m_SearchString;
			}
			set
			{
				m_SearchString = value;
			}
		}
		public bool CaseSensitiveSearch
		{
			get 
			{
				return m_CaseSensitive;
			}
			set 
			{
				m_CaseSensitive = value;
			}
		}
		public bool RegexSearch
		{
			get 
			{
				return m_RegexSearch;
			}
			set 
			{
				m_RegexSearch = value;
			}
		}

		public bool SearchBackwards
		{
			get 
			{
				return m_SearchBackwards;
			}
			set 
			{
				m_SearchBackwards = value;
			}
		}
		#endregion 
		
		#region Attributes
		private bool m_CaseSensitive = false;
		private bool m_RegexSearch = false;
		private string m_SearchString = string.Empty;
		private bool m_SearchBackwards = false;
		#endregion 
			

	}
}
