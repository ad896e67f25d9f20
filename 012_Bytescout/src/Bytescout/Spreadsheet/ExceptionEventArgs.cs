/*
 * Carries an exception to event handlers; the constructor stores it, and the read-only Exception
 * property returns that same reference.
 */
using System;

namespace Bytescout.Spreadsheet
{
    public class ExceptionEventArgs : EventArgs
    {
        private Exception _objException;  // Holds the data.

        public ExceptionEventArgs(Exception exception)
            : base()
        {
            this._objException = exception;
        }

        public Exception Exception
        {
            get { return this._objException; }
        }
    }
}
