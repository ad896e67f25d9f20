/*
 * Abstract base requiring each subclass to report its ElementKind through Type.
 */
using System;

internal abstract class FormElement
{
    public abstract ElementKind Type { get; }
}
