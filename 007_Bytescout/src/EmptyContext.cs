/// <summary>
/// Declares no members, so its instances carry no data or behavior.
/// </summary>
internal class EmptyContext {
}
