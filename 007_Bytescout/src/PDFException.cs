/*
 * Exception type that carries only a message passed to Exception.
 */
using System;

public class PDFException : Exception
{
  public PDFException(string msg) : base(msg)
	{
	}
}
