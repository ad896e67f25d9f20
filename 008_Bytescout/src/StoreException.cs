/*
 * Exception whose constructors pass an optional message and cause straight to the
 * WrappedException3 base.
 */
using System;
using System.Diagnostics.CodeAnalysis;

internal class StoreException : WrappedException3 {
  public StoreException() {
  }

  public StoreException(string message) : base(message) {
  }

  public StoreException(string message, Exception cause) : base(message, cause) {
  }
}
