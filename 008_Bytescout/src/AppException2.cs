/*
 * Exception base whose constructors forward to Exception; an obsolete property returns
 * InnerException under another name.
 */
using System;

internal class AppException2 : Exception
{
	public AppException2()
	{
	}

	public AppException2(string message)
		: base(message)
	{
	}

	public AppException2(string message, Exception innerException)
		: base(message, innerException)
	{
	}

	[Obsolete("Use InnerException property")]
	public Exception LegacyInnerException
	{
		get
		{
            // Null when built with the parameterless or message-only constructor.
            return this.InnerException;
		}
	}
}
