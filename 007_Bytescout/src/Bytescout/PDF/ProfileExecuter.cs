using System;
using System.Collections.Generic;

namespace Bytescout.PDF
{
    public class ProfileException : PDFException
    {
        /// <summary>
        /// Construct a new exception with given error message
        /// </summary>
        /// <param name="message">Error message</param>
        public ProfileException(string message)
            : base(message)
        { }

        /// <param name="message">Error message</param>
        /// <param name="innerException">Inner error</param>
        public ProfileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

internal class ProfileEntry
{
	/// <summary>
	/// Name of the command
	/// </summary>
	internal string Name{ get; set; } = null;

	internal List<KeyValuePair<string, string>> Values { get; set; } = new List<KeyValuePair<string, string>>();

	/// <summary>
	/// Is command  activated for processing
	/// </summary>
	internal bool IsActivated { get; set; } = false;

	/// <summary>
	/// Does the command hold a list of items?
	/// </summary>
	internal bool IsCollection { get; set; } = false;

	/// <summary>
	/// Items of a list command
	/// </summary>
	internal List<string> Items { get; set; } = new List<string>();
}
