/// <summary>
/// A callback with no parameters that returns a string.
/// </summary>
internal delegate string StringGetter();
