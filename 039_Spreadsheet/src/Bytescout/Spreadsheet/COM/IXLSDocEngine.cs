/*
 * Declares a single method that passes a user name and a key string to the engine together.
 */
namespace Bytescout.Spreadsheet.COM
{
    using Bytescout.Spreadsheet.BaseClasses;
    using Bytescout.Spreadsheet.Constants;
    using Bytescout.Spreadsheet.Implementation.Biff;
    using Bytescout.Spreadsheet.Implementation.Ooxml.Xml;

    public interface IXLSDocEngine
    {
        void SetParameters(string UserName, string Key);
    }
}
