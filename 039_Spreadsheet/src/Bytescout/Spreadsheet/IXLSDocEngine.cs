using System;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Takes license registration, with the user name and key passed together in one call.
    /// </summary>
    public interface IXLSDocEngine
    {
        /// <summary>
        /// Set parameters.
        /// </summary>
        /// <param name="UserName">UserName</param>
        /// <param name="Key">Key code string</param>
        void SetParameters(String UserName, String Key);
    }
}
