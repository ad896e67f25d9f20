/// <summary>
/// Subtype of AppException2 that adds no state; each constructor passes its arguments unchanged to
/// the base.
/// </summary>
internal class AppDerivedException : AppException2
{
  public AppDerivedException() { }
  public AppDerivedException(string message) : base(message) { }
  public AppDerivedException(string message, System.Exception innerException) : base(message, innerException) { }
}
