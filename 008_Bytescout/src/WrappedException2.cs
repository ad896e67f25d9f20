/*
 * Internal exception type whose three constructors pass their arguments unchanged to
 * BaseFailureException.
 */
using System;

internal class WrappedException2 : BaseFailureException
{
	public WrappedException2() : base()
	{}

	public WrappedException2(string message) : base(message)
	{}

	public WrappedException2(string message, Exception exception) : base(message, exception)
	{}
}
