/// <summary>
/// Holds one string, set at construction and read through Text.
/// </summary>
internal class TextHolder
{
	private readonly string text;

	internal string Text => text;

	internal TextHolder(string text)
	{
		this.text = text;
	}
}
