/*
 * Holds search settings: the search string, case sensitivity, regex use and direction.
 */
namespace Bytescout.Spreadsheet.COM
{
  public interface ISearchOptions
  {
    bool CaseSensitiveSearch { get; set;}
    
    bool RegexSearch { get; set;}
    
    bool SearchBackwards { get; set;}
    
    string SearchString { get; set;}

  }
}
