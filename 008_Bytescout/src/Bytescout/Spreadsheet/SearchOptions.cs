using System;
using System.Runtime.InteropServices;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Represents options of a search.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SearchOptions : Bytescout.Spreadsheet.COM.ISearchOptions
	{
        /// <summary>
        /// The search string starts as an empty string rather than null.
        /// </summary>
        private string m_searchString = String.Empty;
        /// <summary>
        /// Each flag defaults to false, so a new instance describes a forward, case-insensitive
        /// plain-text search.
        /// </summary>
        private bool m_caseSensitiveSearch;
        private bool m_regexSearch;
        private bool m_searchBackwards;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchOptions"/> class.
        /// </summary>
        public SearchOptions()
		{
		}

        /// <summary>
        /// Gets or sets the string to search.
        /// </summary>
        /// <value>String to search.</value>
        public string SearchString
        {
            // No check is made on the value, so null can be stored and is returned as given.
            get { return m_searchString; }
            set { m_searchString = value; }
        }

        /// <summary>
        /// Gets or sets value whether a search must be case sensitive.
        /// </summary>
        /// <value><c>true</c> if case sensitive search; otherwise, <c>false</c>.</value>
        public bool CaseSensitiveSearch
        {
            get { return m_caseSensitiveSearch; }
            set { m_caseSensitiveSearch = value; }
        }

        /// <summary>
        /// Gets or sets value whether a search must be performed using regular
        /// expressions.
        /// </summary>
        /// <value><c>true</c> if regular expressions are used; otherwise, <c>false</c>.</value>
        public bool RegexSearch
        {
            get { return m_regexSearch; }
            set { m_regexSearch = value; }
        }

        /// <summary>
        /// Gets or sets value whether the search must be performed backwards
        /// (from last cell to first).
        /// </summary>
        /// <value>
        /// 	<c>true</c> if a search performs from the last cell to the first; otherwise, <c>false</c>.
        /// </value>
        public bool SearchBackwards
        {
            get { return m_searchBackwards; }
            set { m_searchBackwards = value; }
        }
	}
}
