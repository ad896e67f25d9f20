/*
 * A SpreadsheetException subtype with the usual empty, message, and message-plus-inner-exception
 * constructors, each passing its arguments straight to the base class.
 */
using System;

namespace Bytescout.Spreadsheet
{
    public class OpenXMLParserException : SpreadsheetException
    {
        public OpenXMLParserException()
        {
        }

        public OpenXMLParserException(String message) : base(message)
        {
        }

        public OpenXMLParserException(String message, Exception inner) : base(message, inner)
        {
        }
    }
}
