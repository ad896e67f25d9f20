/*
 * Exception subclass adding no members; each constructor passes its arguments unchanged to
 * System.Exception.
 */
using System;

class AppException : System.Exception
{
    public AppException() : base()
    {
    }
    public AppException(string mess) : base(mess)
    {
    }
    public AppException(string mess, System.Exception exc) : base(mess, exc)
    {
    }
}
