/*
 * Takes a user name and a key through a single setup method.
 */
namespace Bytescout.Spreadsheet.COM
{
  public interface IXLSDocEngine
  {
    void SetParameters(string UserName, string Key);
  }
}
