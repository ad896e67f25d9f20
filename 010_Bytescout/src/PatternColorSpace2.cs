/// <summary>
/// Base class for patterns.
/// A pattern describes how to fill any area of a page with a "color".
/// </summary>
abstract class PatternColorSpace2 : Colorspace
{
	public abstract PatternKind PatternType { get; }

	public override string Name
	{
		get { return StringDecryptor.DecryptString("", 57590); }
	}
}
