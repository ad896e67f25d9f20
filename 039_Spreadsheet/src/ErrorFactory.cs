/*
 * Holds a nested error value type whose base ErrorInfo is built from a single numeric code.
 */
#nullable disable


internal class ErrorFactory
{
  private class ErrorValue : ErrorInfo
  {
    internal ErrorValue(int code)
      : base(ErrorInfo.ague(code), ErrorInfo.myk(code))
    {
    }
  }
}
