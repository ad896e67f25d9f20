/*
 * Declares four exception types that only pass a message to their base: two derive from
 * IOException, one from ArgumentException, and a truncation type derives from
 * StreamFormatException.
 */
using System;
using System.IO;

internal class CorruptDataException : IOException
{
    public CorruptDataException(String message) : base(message)
    {
    }
}

internal class InvalidArgumentException : ArgumentException
{
    public InvalidArgumentException(String message) : base(message)
    {
    }
}

internal class StreamFormatException : IOException
{
    public StreamFormatException(String message) : base(message)
    {
    }
}

/// <summary>
/// Because this derives from StreamFormatException, handlers for that type also catch truncation.
/// </summary>
internal class TruncatedStreamException : StreamFormatException
{
    public TruncatedStreamException(String message) : base(message)
    {
    }
}
