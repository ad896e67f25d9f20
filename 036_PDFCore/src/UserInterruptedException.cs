/*
 * Exception derived from AppException to signal that the user interrupted an operation.
 */
using System;

internal class UserInterruptedException : AppException
{
    /// <summary>
    /// Parameterless form passes the fixed text "Interrupted by user." to the base.
    /// </summary>
    public UserInterruptedException()
        : base("Interrupted by user.")
    {
    }

    public UserInterruptedException(string message)
        : base(message)
    {
    }

    public UserInterruptedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
