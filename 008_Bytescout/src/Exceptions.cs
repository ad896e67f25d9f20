/*
 * Declares an exception hierarchy: a base failure type over Exception and two sibling subtypes,
 * each passing message and inner exception to its parent's constructors.
 */
using System;

internal class BaseFailureException : Exception {
	public BaseFailureException() { }
	public BaseFailureException(string message) : base(message) { }
	public BaseFailureException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// A catch for BaseFailureException also catches this type and ExtendedFailureException.
/// </summary>
internal class DerivedFailureException : BaseFailureException {
	public DerivedFailureException() { }
	public DerivedFailureException(string message) : base(message) { }
	public DerivedFailureException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// A sibling of DerivedFailureException, so a catch for either misses the other.
/// </summary>
internal class ExtendedFailureException : BaseFailureException {
	public ExtendedFailureException() { }
	public ExtendedFailureException(string message) : base(message) { }
	public ExtendedFailureException(string message, Exception innerException) : base(message, innerException) { }
}
